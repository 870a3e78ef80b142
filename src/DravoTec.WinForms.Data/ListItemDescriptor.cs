/*
 * Exposes one column list as a field whose value for an int row index is that list's entry, or
 * null when the column is shorter than the row, so short columns pad out to the longest one.
 */
using System;
using System.Collections;
using DravoTec.WinForms.Internal;
namespace DravoTec.WinForms.DataProviders
{
	internal sealed class ListItemDescriptor : TypedDescriptor
	{
		private IList values;

		public ListItemDescriptor(string name, Type type, IList values) : base(name, type)
		{
			this.values = values;
		}

		public override object GetValue(object instance)
		{
			int row = (int)instance;
			if (row >= this.values.Count)
			{
				return null;
			}
			return this.values[row];
		}
	}
}
