using System.IO;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public partial class Chart
	{
		/// <summary>
		/// The chart's licence (the designer's About box shows its serial, message and trial days).
		/// </summary>
		ILicense IContainerX.License
		{
			get { return licenseChecker; }
		}

		/// <summary>
		/// Writes the whole chart to the stream in the binary format (the chart designer and the
		/// wizard keep their working copies so).
		/// </summary>
		public void Export(Stream stream)
		{
			ExportToStream(FileFormat.Binary, stream);
		}

		/// <summary>
		/// Reads the whole chart back from a stream written by Export(Stream).
		/// </summary>
		public void Import(Stream stream)
		{
			Import(FileFormat.Binary, stream);
		}

		/// <summary>
		/// Reads the whole chart through a reader made by IContainerX.CreateBinaryReader, whose
		/// CreateObjectDelegate the caller may have set to resolve extension types.
		/// </summary>
		public void Import(IPersistBase reader)
		{
			ImportFrom(reader, defaultContents);
			Dirty = false;
		}
	}
}
