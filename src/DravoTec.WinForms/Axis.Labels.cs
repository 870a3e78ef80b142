namespace DravoTec.WinForms
{
	public abstract partial class Axis
	{
		/// <summary>
		/// Puts another label collection in place of the axis labels and returns the one it
		/// replaces; null has the axis make a new, empty one when next read. The chart's second
		/// data store (IDualData.DualData) has labels of its own this way.
		/// </summary>
		internal Internal.ILabelCollection ExchangeLabels(Internal.ILabelCollection labels)
		{
			Internal.ILabelCollection previous = labelItems;
			labelItems = labels;
			return previous;
		}
	}
}
