namespace DravoTec.WinForms
{
	using DravoTec.WinForms.Internal;
	using System;
	using System.ComponentModel;

	/// <summary>
	/// Holds the sections of one axis (Axis.Sections); each added section is bound to that axis.
	/// </summary>
	public sealed class AxisSectionCollection : LabelAwareCollection, IRequiresAmbient
	{
		private Axis m_axis;

		// construction
		public AxisSectionCollection() : this(null, null)
		{
		}
		internal AxisSectionCollection(IAmbient ambient, Axis axis) : base(ambient, true, RepaintFlags.Axes | RepaintFlags.Data)
		{
			this.m_axis = axis;
		}
		// base overrides
		protected override object NewItem()
		{
			return new AxisSection();
		}
		// IRequiresAmbient
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			base.SetAmbient(ambient);
		}
		protected override void PrepareItemBeforeAdding(object item, int index)
		{
			base.PrepareItemBeforeAdding(item, index);
			((AxisSection)item).Axis = this.m_axis;
		}
		// public properties
		public AxisSection this[Int32 index]
		{
			get { return (AxisSection)base[index]; }
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public Axis Axis
		{
			get { return this.m_axis; }
			// Setting the axis rebinds every section already in the collection.
			internal set
			{
				this.m_axis = value;
				foreach (AxisSection section in this)
					section.Axis = value;
			}
		}
		// public methods
		public void AddRange(AxisSection[] items)
		{
			base.AddRange(items);
		}
		public void Add(AxisSection section)
		{
			base.Add(section);
		}
		public void CopyTo(AxisSection[] items, Int32 index)
		{
			base.CopyTo(items, index);
		}
		public void Remove(AxisSection item)
		{
			base.Remove(item);
		}
	}
}
