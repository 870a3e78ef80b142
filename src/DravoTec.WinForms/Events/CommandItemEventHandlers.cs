using System;

namespace DravoTec.WinForms.Internal
{
	public delegate void DrawItemCmdEventHandler(object sender, DrawItemCmdEventArgs e);

	public delegate void MeasureItemCmdEventHandler(object sender, MeasureItemCmdEventArgs e);

	public delegate void RenderItemCmdEventHandler(object sender, RenderItemCmdEventArgs e);

	public delegate void DataChangedEventHandler(object sender, DataChangedEventArgs e);
}
