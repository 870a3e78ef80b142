/*
 * A range test applied to one data element of a chart point. From and To are inclusive bounds
 * unless FromOpen or ToOpen makes them exclusive; Inverse flips the result, and Active gates
 * EvaluateData. Each property setter reports the change to the owner through
 * IConditionOwner.OnConditionChanged. EvaluateData reads the value from the Y, X or YFrom array;
 * when the X array has no data, it tests the point's 1-based index instead.
 */
using DravoTec.WinForms.Internal;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace DravoTec.WinForms;

[TypeConverter(typeof(ExpandableObjectConverter))]
public class Condition : MarshalByRefObject, IPersistable
{
	private double from;

	private double to;

	private bool fromOpen;

	private bool toOpen;

	private bool inverse;

	private bool active;

	private DataElement dataElement;

	internal IConditionOwner owner;

	/// <summary>
	/// Default range is the closed interval [-inf, +inf], so every number passes and only NaN
	/// fails.
	/// </summary>
	public Condition()
		: this(double.NegativeInfinity, double.PositiveInfinity)
	{
	}

	/// <summary>
	/// The owner stays null here, so setters notify no one until an owner is assigned.
	/// </summary>
	internal Condition(double initialFrom, double initialTo)
	{
		from = initialFrom;
		to = initialTo;
		active = true;
		dataElement = DataElement.YValue;
	}

	internal Condition(IConditionOwner parent)
		: this()
	{
		owner = parent;
	}

	void IPersistable.Serialize(bool ps, IPersistBase ar)
	{
		// The default arguments match the values the constructors set.
		ar.Serialize("From", ref from, double.NegativeInfinity);
		ar.Serialize("To", ref to, double.PositiveInfinity);
		ar.Serialize("FromOpen", ref fromOpen, false);
		ar.Serialize("ToOpen", ref toOpen, false);
		ar.Serialize("Inverse", ref inverse, false);
		ar.Serialize("Active", ref active, true);
		// DataElement goes through the object overload and is cast back, rather than passed by
		// ref.
		dataElement = (DataElement)(object)ar.Serialize("DataElement", dataElement, DataElement.YValue);
	}

	public override string ToString()
	{
		return "Condition";
	}

	[EldevexDescription("Condition.From")]
	[DefaultValue(double.NegativeInfinity)]
	[NotifyParentProperty(true)]
	public double From
	{
		get
		{
			return from;
		}
		set
		{
			from = value;
			ChangedProperty();
		}
	}

	[EldevexDescription("Condition.FromOpen")]
	[DefaultValue(false)]
	[NotifyParentProperty(true)]
	public bool FromOpen
	{
		get
		{
			return fromOpen;
		}
		set
		{
			fromOpen = value;
			ChangedProperty();
		}
	}

	[DefaultValue(double.PositiveInfinity)]
	[NotifyParentProperty(true)]
	[EldevexDescription("Condition.To")]
	public double To
	{
		get
		{
			return to;
		}
		set
		{
			to = value;
			ChangedProperty();
		}
	}

	[EldevexDescription("Condition.ToOpen")]
	[NotifyParentProperty(true)]
	[DefaultValue(false)]
	public bool ToOpen
	{
		get
		{
			return toOpen;
		}
		set
		{
			toOpen = value;
			ChangedProperty();
		}
	}

	[EldevexDescription("Condition.Inverse")]
	[NotifyParentProperty(true)]
	[DefaultValue(false)]
	public bool Inverse
	{
		get
		{
			return inverse;
		}
		set
		{
			inverse = value;
			ChangedProperty();
		}
	}

	[DefaultValue(true)]
	[EldevexDescription("Condition.Active")]
	[NotifyParentProperty(true)]
	public bool Active
	{
		get
		{
			return active;
		}
		set
		{
			active = value;
			ChangedProperty();
		}
	}

	[EldevexDescription("Condition.DataElement")]
	[DefaultValue(DataElement.YValue)]
	[NotifyParentProperty(true)]
	public DataElement DataElement
	{
		get
		{
			return dataElement;
		}
		set
		{
			dataElement = value;
			ChangedProperty();
		}
	}

	/// <summary>
	/// Example: From 0, To 10, FromOpen true: 0 fails, 0.5 and 10 pass. With Inverse the result is
	/// the complement: 0 and 11 pass, 10 fails. NaN fails both comparisons, so it is false normally
	/// and true when inverted.
	/// </summary>
	public bool Evaluate(double value)
	{
		bool flag;
		if (FromOpen)
		{
			flag = value > from;
		}
		else
		{
			flag = value >= from;
		}
		bool flag2;
		if (ToOpen)
		{
			flag2 = value < to;
		}
		else
		{
			flag2 = value <= to;
		}
		if (Inverse)
		{
			if (!flag)
			{
				return true;
			}
			return !flag2;
		}
		if (!flag)
		{
			return false;
		}
		return flag2;
	}

	private void ChangedProperty()
	{
		if (owner != null)
		{
			owner.OnConditionChanged();
		}
	}

	internal bool EvaluateData(IData data, int series, int point)
	{
		// An inactive condition matches nothing, even when Inverse is set.
		if (!active)
		{
			return false;
		}
		double value = double.NaN;
		IDataArray dataArray;
		switch (dataElement)
		{
		case DataElement.YValue:
			dataArray = data.Y;
			break;
		case DataElement.XValue:
			dataArray = data.X;
			// Fallback used only when the X array has no data: point index 2 is tested as 3.
			value = point + 1;
			break;
		// Any element other than Y or X reads the YFrom array.
		default:
			dataArray = data.YFrom;
			break;
		}
		if (dataArray.HasData)
		{
			return Evaluate(dataArray[series, point]);
		}
		// Y or YFrom without data has no fallback, so the point does not match.
		if (double.IsNaN(value))
		{
			return false;
		}
		return Evaluate(value);
	}
}
