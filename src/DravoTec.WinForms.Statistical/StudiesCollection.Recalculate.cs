namespace DravoTec.WinForms.Statistical
{
	public sealed partial class StudiesCollection
	{
		/// <summary>
		/// Recomputes every study against the current calculators (after the data, the
		/// calculators, the confidence or the axis changed).
		/// </summary>
		internal void Recalculate()
		{
			foreach (Study s in this.List)
			{
				s.UpdateChart();
			}
		}
	}
}
