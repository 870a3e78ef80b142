/*
 * Edits a table of tickmark labels. The constructor copies a Hashtable of value-to-text pairs into
 * a two-column DataTable and binds that table to a sortable grid, and GetCustomLabels later reads the
 * edited rows back into a new Hashtable. The OK and Cancel buttons only set DialogResult, so the
 * caller decides from that result whether to call GetCustomLabels.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// CustomLabelsDialog
/// </summary>
internal class CustomLabelsForm : Form
{
    private Button buttonOK;
    private Button buttonCancel;
    private DataTable _dataTable;
    private SortableDataGrid _control;
    private Panel panelMain;
    private Panel panelButtons;
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="labels">All labels in a Hashtable</param>
    public CustomLabelsForm(Hashtable labels)
    {
        //
        // Required for Windows Form Designer support
        //
        InitializeComponent();

        //
        // To create a new instance of a DataTable, you will need to create 
        // the table columns first, by instantiating new DataColumns,setting
        // their properties and adding these columns to the DataTable.
        //
        _dataTable = new DataTable("CustomLabels");

        //
        // Create the key column
        //
        DataColumn column;
        // The key column holds the tick value. Because it is a non-null, unique Double, two rows
        // can't share a value, and a new row starts at 0.
        column = new DataColumn("Key");            
        column.Caption = "Value";
        column.DefaultValue = 0;
        column.AllowDBNull = false;
        column.Unique = true;
        column.DataType = typeof(Double);

        //
        // Create the value column
        //
        DataColumn column2;            
        // The text column has no null guard, so a row can be left with an empty cell; GetCustomLabels
        // drops such rows.
        column2 = new DataColumn("Value");
        column2.Caption = "Text to display at Value";
        column2.DefaultValue = null;
        column2.DataType = typeof(String);

        //
        // Add the two columns to the table
        //
        _dataTable.Columns.AddRange(new DataColumn[] { column, column2 });

        //
        // Add the values of the main hashtable to the table
        //
        foreach (DictionaryEntry de in labels)
            _dataTable.Rows.Add(new object[]{de.Key, de.Value});

        // The grid is created only after the table is filled, and it is docked to fill panelMain
        // above the button strip.
        _control = new SortableDataGrid();
        _control.Dock = DockStyle.Fill;
        panelMain.Controls.Add(_control);
        _control.BindTable(_dataTable);
    }

    /// <summary>
    /// All labels in a Hashtable. Given in the Ctor. The user may have modified
    /// the labels, which are returned by this method.
    /// </summary>
    public Hashtable GetCustomLabels()
    {
        Hashtable labels = new Hashtable();
        for (int i = 0; i < _dataTable.Rows.Count; i++)
        {
            // ItemArray[0] is the Double stored by the typed column, so keys come back normalized:
            // an int key 5 passed to the constructor is returned as the double 5.0.
            object key   = _dataTable.Rows[i].ItemArray[0];
            String value = _dataTable.Rows[i].ItemArray[1] as String;
            // A DBNull text cell becomes null through the as cast and the row is skipped; for
            // example, rows (2.5, "Low") and (7, empty) give a Hashtable with the single entry 2.5
            // to "Low".
            if (!(key is Double) || value == null)
                continue;
            else
                labels[key] = value;
        }
        return labels;
    }

    
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
        if( disposing )
        {
            if(components != null)
                components.Dispose();
        }
        base.Dispose( disposing );
    }

    #region Generated Stuff
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.buttonOK = new System.Windows.Forms.Button();
        this.buttonCancel = new System.Windows.Forms.Button();
        this.panelMain = new System.Windows.Forms.Panel();
        this.panelButtons = new System.Windows.Forms.Panel();
        this.panelButtons.SuspendLayout();
        this.SuspendLayout();
        // 
        // buttonOK
        // 
        this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.buttonOK.Location = new System.Drawing.Point(156, 13);
        this.buttonOK.Name = "buttonOK";
        this.buttonOK.Size = new System.Drawing.Size(75, 23);
        this.buttonOK.TabIndex = 1;
        this.buttonOK.Text = "OK";
        // 
        // buttonCancel
        // 
        this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.buttonCancel.Location = new System.Drawing.Point(237, 13);
        this.buttonCancel.Name = "buttonCancel";
        this.buttonCancel.Size = new System.Drawing.Size(75, 23);
        this.buttonCancel.TabIndex = 2;
        this.buttonCancel.Text = "Cancel";
        // 
        // panelMain
        // 
        this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panelMain.Location = new System.Drawing.Point(0, 0);
        this.panelMain.Name = "panelMain";
        this.panelMain.Size = new System.Drawing.Size(324, 245);
        this.panelMain.TabIndex = 6;
        // 
        // panelButtons
        // 
        this.panelButtons.Controls.Add(this.buttonOK);
        this.panelButtons.Controls.Add(this.buttonCancel);
        this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.panelButtons.Location = new System.Drawing.Point(0, 245);
        this.panelButtons.Name = "panelButtons";
        this.panelButtons.Size = new System.Drawing.Size(324, 47);
        this.panelButtons.TabIndex = 7;
        // 
        // CustomLabelsEditorForm
        // 
        this.ClientSize = new System.Drawing.Size(324, 292);
        this.Controls.Add(this.panelMain);
        this.Controls.Add(this.panelButtons);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.MinimumSize = new System.Drawing.Size(300, 300);
        this.Name = "CustomLabelsEditorForm";
        this.Text = "Custom Labels for Tickmarks";
        this.panelButtons.ResumeLayout(false);
        this.ResumeLayout(false);

    }
    #endregion
}
