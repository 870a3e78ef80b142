namespace DravoTec.WinForms.Statistical
{
	/// <summary>
	/// Lifecycle members StudiesCollection calls on every study (the collection's form of the
	/// study API; Attach(Statistics) and UpdateChart() are in Study.cs).
	/// </summary>
	public partial class Study
	{
		/// <summary>
		/// Invoked when the study leaves its statistics object (removed from the collection, or
		/// the extension detached); studies that add elements to the chart take them off here.
		/// The study stays inert until it is attached again (StudiesCollection.SetStatistics on
		/// the extension's next attach).
		/// </summary>
		internal virtual void Detach()
		{
			Repaint();
			_stat = null;
		}

		/// <summary>
		/// Whether the study belongs to a statistics object; a study that does not is written by
		/// the designer with the ID -1, which StudiesCollection.Add skips.
		/// </summary>
		internal bool HasData()
		{
			return _stat != null;
		}
	}
}
