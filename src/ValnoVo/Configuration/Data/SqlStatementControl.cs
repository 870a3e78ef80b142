/*
 * Edits the SQL statement text of a SqlDataSource held in the sheet's GadgetSelection. The
 * constructor fills the box from the existing source. Each text change enables Finish only while
 * the box is non-empty. ApplyToDataSource writes the text back when the page moves on.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ValnoVo.Data;

namespace ValnoVo.Configuration.Data
{
	/// <summary>
	/// Summary description for SqlStatementControl.
	/// </summary>
	internal class SqlStatementControl : UserControl
	{
        private IPropertySheet m_propSheet;
        
        /// <summary> 
        /// Required designer variable.
        /// </summary>
		private IContainer components;
        private Label label1;
        private TextBox textStatement;

        /// <summary>
        /// The sheet's ReturnValue must be a GadgetSelection, or the cast below throws.
        /// </summary>
        public SqlStatementControl( IPropertySheet sheet )
		{
			InitializeComponent();

            // Set before the prefill so the TextChanged it raises can already update Finish.
            m_propSheet = sheet;

			// Set the data source equal to something
			GadgetSelection data = (GadgetSelection)sheet.ReturnValue;
			SqlDataSource dataSource = data.DataSource as SqlDataSource;
			// When there is no SqlDataSource, the box stays empty and Finish is not enabled by the
			// prefill.
			if ( dataSource != null )
				textStatement.Text = dataSource.Sql;
        }

        /// <summary>
        /// Writes only the Sql property, so the caller must pass a non-null source.
        /// </summary>
        public void ApplyToDataSource(SqlDataSource dataSource)
        {
            // Only get the Sql from the statement
			dataSource.Sql = textStatement.Text;
        }

		/// <summary>
		/// Whitespace alone still counts as a statement.
		/// </summary>
		internal bool HasStatement()
		{
			return ( ! string.IsNullOrEmpty( textStatement.Text ) );
		}
		
		private void textStatement_TextChanged( object sender , EventArgs e )
		{
			if ( m_propSheet != null )
				m_propSheet.EnableButton( PSWIZB.Finish , HasStatement() );
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.label1 = new Label();
            this.textStatement = new TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(82, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "SQL Statement:";
            // 
            // textStatement
            // 
            this.textStatement.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.textStatement.Location = new Point(6, 16);
            this.textStatement.Multiline = true;
            this.textStatement.Name = "m_textSQL";
            this.textStatement.Size = new Size(478, 281);
            this.textStatement.TabIndex = 1;
            this.textStatement.TextChanged += new EventHandler(this.textStatement_TextChanged);
            // 
            // SqlStatementControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.textStatement);
            this.Controls.Add(this.label1);
            this.Name = "SqlStatementControl";
            this.Size = new Size(500, 324);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

	}
}
