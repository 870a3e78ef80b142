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
	}
}
