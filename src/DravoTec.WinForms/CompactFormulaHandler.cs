namespace DravoTec.WinForms
{
	/// <summary>
	/// Computes the value that stands for the points start..finish (inclusive) of one series when
	/// data is compacted; see CompactFormulas for the built-in formulas.
	/// </summary>
	public delegate double CompactFormulaHandler(IDataArray data, int series, int start, int finish);
}
