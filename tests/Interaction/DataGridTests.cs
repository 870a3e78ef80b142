using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Tests.Core;
using Xunit;

namespace DravoTec.WinForms.Tests.Interaction
{
	/// <summary>
	/// Editing values in the data grid: the grid shown by its command, a cell double-clicked, a
	/// value typed into the editor and Return pressed; the chart's data follows.
	/// </summary>
	public class DataGridTests
	{
		private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		/// <summary>Where the grid's window shows the cell of a series and point (found as the grid's own hit test finds it).</summary>
		private static Point Cell(DataGrid grid, int series, int point)
		{
			Control window = User.Window(grid);
			MethodInfo hit = typeof(DataGrid).GetMethod("HitTestCell", Any);
			MethodInfo range = typeof(DataGrid).GetMethod("ComputeCellRange", Any);
			for (int y = 2; y < window.Height; y += 3)
				for (int x = 2; x < window.Width; x += 5)
				{
					object[] cell = { x, y, 0, 0 };
					if (!(bool)hit.Invoke(grid, cell))
						continue;
					object[] found = { cell[2], cell[3], 0, 0 };
					range.Invoke(grid, found);
					if ((int)found[2] == series && (int)found[3] == point)
						return new Point(x + 2, y + 2);
				}
			throw new InvalidOperationException("no cell for series " + series + " point " + point);
		}

		private static TextBox Editor(DataGrid grid)
		{
			foreach (Control c in User.Window(grid).Controls)
				if (c is TextBox && c.Visible)
					return (TextBox)c;
			return null;
		}

		[Fact]
		public void ADoubleClickedCellTakesATypedValue()
		{
			using (CoreChartHost host = new CoreChartHost(true, 500, 400))
			{
				Chart chart = host.Chart;
				host.SetData(new double[] { 10, 20, 40 }, new double[] { 5, 15, 25 });
				User.Execute(chart, CommandId.DataGrid);
				Assert.True(chart.DataGrid.Visible);
				Control window = User.Window(chart.DataGrid);
				Assert.True(window.Visible && window.Height > 20);

				Point cell = Cell(chart.DataGrid, 1, 2);
				User.Mouse(window, "OnMouseDown", MouseButtons.Left, cell, 2);
				User.Mouse(window, "OnMouseUp", MouseButtons.Left, cell, 2);
				TextBox editor = Editor(chart.DataGrid);
				Assert.Null(editor);

				// Editing is the program's choice: the grid starts read-only.
				chart.DataGrid.ReadOnly = false;
				User.Mouse(window, "OnMouseDown", MouseButtons.Left, cell, 2);
				User.Mouse(window, "OnMouseUp", MouseButtons.Left, cell, 2);
				editor = Editor(chart.DataGrid);
				Assert.NotNull(editor);
				Assert.Equal("25", editor.Text);
				editor.Text = "32";
				User.Key(editor, Keys.Return);
				Assert.Equal(32, chart.Data[1, 2]);
				Assert.Null(Editor(chart.DataGrid));
			}
		}

		[Fact]
		public void AValueTypedAboveTheScaleRedrawsTheChartOnTheNewScale()
		{
			// As a program sets up its chart: data, point labels and editable grid before the form
			// is shown (no later layout then measures the scale again by chance).
			LicensedChart.Enter();
			Cursor.Position = Point.Empty;
			Form form = new Form();
			form.ClientSize = new Size(640, 480);
			Chart chart = new Chart();
			chart.Dock = DockStyle.Fill;
			chart.Data.Series = 2;
			chart.Data.Points = 4;
			double[] values = { 12, 19, 15, 24, 8, 11, 17, 13 };
			for (int i = 0; i < values.Length; i++)
			{
				chart.Data[i / 4, i % 4] = values[i];
				chart.Data.Labels[i % 4] = "Q" + (i % 4 + 1);
			}
			chart.DataGrid.Visible = true;
			chart.DataGrid.ReadOnly = false;
			form.Controls.Add(chart);
			try
			{
				form.Show();
				User.Settle();
				Control window = User.Window(chart.DataGrid);
				Point cell = Cell(chart.DataGrid, 0, 0);
				User.Mouse(window, "OnMouseDown", MouseButtons.Left, cell, 2);
				User.Mouse(window, "OnMouseUp", MouseButtons.Left, cell, 2);
				User.Settle();
				TextBox editor = Editor(chart.DataGrid);
				editor.Text = "30";
				User.Key(editor, Keys.Return);
				Assert.Equal(30, chart.AxisY.Max);
				// The plot is drawn on the widened scale: the point typed is inside it.
				Point typed = chart.MarkerToPixel(0, 0);
				Bitmap screen = User.Screen(User.Surface(chart));
				Assert.True(Pixels.Count(screen, chart.Series[0].Color, new Rectangle(typed.X - 4, typed.Y - 4, 9, 9), 40) > 0);
			}
			finally
			{
				form.Close();
				form.Dispose();
				Application.DoEvents();
				LicensedChart.Leave();
			}
		}
	}
}
