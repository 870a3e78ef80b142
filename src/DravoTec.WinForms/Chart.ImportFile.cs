using System.IO;

namespace DravoTec.WinForms
{
	// The Chart member that ValnoVo's Out-Chart uses (it reads My Documents\DefaultChart.pgt).
	public partial class Chart
	{
		/// <summary>
		/// Loads the chart from the file named by path in the given format; the file is open only
		/// while it is read.
		/// </summary>
		public void Import(FileFormat format, string path)
		{
			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				Import(format, stream);
			}
		}
	}
}
