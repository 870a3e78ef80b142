/*
 * A set of point attributes that applies to points whose data satisfy its Condition, optionally
 * limited to one series (-1 means all series). It registers itself as the owner of its Condition,
 * so an edit to the condition triggers a data-area repaint, and in design mode also a
 * recalculation of the parent collection. The parent collection is bound through
 * ICollectionBinding, and the item's position through IRequiresIndex; both are used to send Text
 * changes back to the collection.
 */
using System.ComponentModel;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms;

[TypeConverter(typeof(InstanceDescriptorConverter))]
public class ConditionalAttributes : PointAttributes, IPersistable, IConditionOwner, ILegendItem, IRequiresIndex, ICollectionBinding
{
	private ConditionalAttributesCollection2 parentCollection;

	private int series;

	private Condition condition;

	private int index;

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[EldevexDescription("ConditionalAttributes.Condition")]
	public Condition Condition
	{
		get
		{
			// Created on first access and owned by this item. EvaluateData reads the field, so an
			// item whose Condition was never touched matches no point.
			if (condition == null)
			{
				condition = new Condition(this);
			}
			return condition;
		}
	}

	[EldevexDescription("ConditionalAttributes.Series")]
	[NotifyParentProperty(true)]
	[DefaultValue(-1)]
	[TypeConverter(typeof(SeriesIndexConverter))]
	public int Series
	{
		get
		{
			return series;
		}
		set
		{
			series = value;
			// Kept both here and in the base attributes.
			base.Series = value;
			ChangedProperty();
		}
	}

	public ConditionalAttributes()
	{
		series = -1;
	}

	public ConditionalAttributes(double from, double to, System.Drawing.Color color)
		: this()
	{
		condition = new Condition(from, to);
		condition.owner = this;
		Color = color;
	}

	void IPersistable.Serialize(bool ps, IPersistBase ar)
	{
		SerializeAttributes(ps, ar);
		ar.Serialize("Series", ref series, -1);
		condition = (Condition)ar.Serialize("Condition", condition, "Condition", ObjFlags.Null);
		// After loading, the deserialized Condition has no owner, so the link is rebuilt here;
		// otherwise its edits would not reach this item.
		if (!ps && condition != null)
		{
			condition.owner = this;
		}
	}

	void ICollectionBinding.SetLabelsItemsCollection(ConditionalAttributesCollection2 parentCollection)
	{
		this.parentCollection = parentCollection;
	}

	void IConditionOwner.OnConditionChanged()
	{
		if (Ambient != null && Ambient.DesignMode)
		{
			ChangedProperty();
		}
		// The repaint happens on every change; the collection recalculation happens only in design
		// mode.
		base.Repaint(RepaintFlags.RecalculateDataArea);
	}

	PointAttributes ILegendItem.Attributes => this;

	void IRequiresIndex.SetIndex(int index)
	{
		this.index = index;
	}

	private void ChangedProperty()
	{
		if (parentCollection != null)
		{
			((ConditionalAttributesCollection)parentCollection).Recalculate();
		}
	}

	protected internal override bool SetAttribute(AttributeCode attributeCode, object attributeValue)
	{
		if (attributeCode == AttributeCode.Text && parentCollection != null)
		{
			// Text is also written to the parent collection at this item's index before the base
			// stores it.
			parentCollection.AssignTo(index, (string)attributeValue);
		}
		return base.SetAttribute(attributeCode, attributeValue);
	}

	internal bool EvaluateData(IData arr, int series, int point)
	{
		// A stored series of -1 matches every series. Example: with series 2 stored, a point from
		// series 1 fails without the condition being evaluated.
		if (condition != null && (this.series == -1 || this.series == series) && condition.EvaluateData(arr, series, point))
		{
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		// Lists and designers show the item's Text.
		return Text;
	}
}
