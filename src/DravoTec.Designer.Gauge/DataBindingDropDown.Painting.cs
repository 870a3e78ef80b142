/*
 * Adds painting helpers, the fixed list of data adapter types and the accessor for the chosen
 * binding to DataBindingDropDown. Both Paint handlers draw a separator line along the top of their
 * panels. The legend handler also fills its panel and writes the current hint text.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

internal partial class DataBindingDropDown : UserControl
{
    
    #region Methods (4) 

    public DesignBindingWrapper GetSelectedBinding()
    {
        // Null until the picker has closed with a selection.
        return _result;
    }

    private void DrawTopSeparator(Control ctrl, Graphics g)
    {
        using (Pen p = new Pen(Color.DarkGray, 1.0F))
        {
            g.DrawLine(p, new Point(4,4), new Point(ctrl.ClientSize.Width - 4, 4));
        }
    }

    private void panelAddDataSource_Paint(object sender, PaintEventArgs e)
    {
        DrawTopSeparator((Control)sender, e.Graphics);
    }

    /// <summary>
    /// Returns the SqlClient, OleDb, Odbc and OracleClient adapters in that order, which is also
    /// the order in which the constructor stacks their DataAdapterItem rows.
    /// </summary>
    private static Type[] GetDataAdapters()
    {
        System.Collections.ArrayList dataAdapterTypes = new System.Collections.ArrayList();
        dataAdapterTypes.AddRange( new Type[] {
                                                  typeof(System.Data.SqlClient.SqlDataAdapter),
                                                  typeof(System.Data.OleDb.OleDbDataAdapter),
                                                  typeof(System.Data.Odbc.OdbcDataAdapter),
                                              } );
        dataAdapterTypes.Add(typeof(System.Data.OracleClient.OracleDataAdapter));
        return (Type[])dataAdapterTypes.ToArray(typeof(Type));
    }

    private void panelLegend_Paint(Object sender, PaintEventArgs e)
    {
        Control control = (Control)sender;
        // The top 4 pixels stay unfilled, and the separator is drawn last, on top of the fill at y
        // 4.
        using (Brush b = new SolidBrush(COLOR))
            e.Graphics.FillRectangle(b , new Rectangle(new Point(0,4), new Size(control.ClientSize.Width, control.ClientSize.Height - 4)));
        Brush brush = new SolidBrush(Color.Black);
        try
        {
            e.Graphics.DrawString(_labelString, panelLegend.Font, brush, new Rectangle(new Point(0, 4), new Size(panelLegend.ClientSize.Width, panelLegend.ClientSize.Height - 4)));
        } finally
        {
            if (brush != null)
                brush.Dispose();
        }
        DrawTopSeparator(control, e.Graphics);
    }

    #endregion Methods 
}
