using System.IO;
using DravoTec.WinForms.Statistical;
using Xunit;

namespace DravoTec.WinForms.Tests.Statistical
{
	/// <summary>SaveState/LoadState keep the calculators (frozen) across charts.</summary>
	public class StateTests
	{
		[Fact]
		public void SavedCalculatorsComeBackFrozen()
		{
			MemoryStream stream = new MemoryStream();
			using (StatisticsHost host = new StatisticsHost(new double[] { 2, 4, 4, 4, 5, 5, 7, 9 }))
				host.Statistics.SaveState(stream);
			stream.Position = 0;
			using (StatisticsHost other = new StatisticsHost(new double[] { 100, 200 }))
			{
				Assert.Equal(150.0, other.Statistics.Calculators[0].Get(Analysis.Mean), 10);
				other.Statistics.LoadState(stream);
				Assert.True(other.Statistics.Freeze);
				Assert.Equal(8, other.Statistics.Calculators[0].N);
				Assert.Equal(5.0, other.Statistics.Calculators[0].Get(Analysis.Mean), 10);
				Assert.Equal(4.5, other.Statistics.Calculators[0].Get(Analysis.Median), 10);
			}
		}

		/// <summary>A chart with the extension and two studies saves and opens again, binary and XML (its command and studies are in both files).</summary>
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void AChartWithStatisticsSavesAndOpensAgain(bool values)
		{
			// Without values the shown chart paints sample data, which is saved as its counts alone.
			using (StatisticsHost host = values ? new StatisticsHost(new double[] { 2, 4, 4, 4, 5, 5, 7, 9 }) : new StatisticsHost())
			{
				host.Chart.Refresh();
				host.Chart.ToolBar.Visible = true;
				host.Statistics.Studies.Add(Analysis.Mean);
				host.Statistics.Studies.Add(Analysis.Median).Decimals = 2;
				foreach (FileFormat format in new FileFormat[] { FileFormat.Binary, FileFormat.Xml })
				{
					MemoryStream stream = new MemoryStream();
					host.Chart.Export(format, stream);
					stream.Position = 0;
					Chart opened = new Chart();
					opened.Import(format, stream);
					Statistics statistics = null;
					foreach (object extension in opened.Extensions)
						statistics = extension as Statistics ?? statistics;
					Assert.True(statistics != null, format + " file opens with the extension");
					// The studies come back with their kinds and settings.
					Assert.Equal(2, statistics.Studies.Count);
					Assert.Equal(host.Statistics.Studies[1].ID, statistics.Studies[1].ID);
					Assert.IsType<StudyConstant>(statistics.Studies[1]);
					Assert.Equal(2, statistics.Studies[1].Decimals);
				}
			}
		}
	}
}
