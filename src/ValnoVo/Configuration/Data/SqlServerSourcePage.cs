/*
 * Wizard page for choosing and configuring a database connection. BuildContent creates the
 * SqlServerSourceControl that both the button state and GetNext rely on, so it must run before
 * either of them. GetNext has that control build a SqlDataSource and stores it on the sheet's
 * GadgetSelection. AddPages then chains the SQL statement page after this one.
 */
using System.Windows.Forms;
using System.Drawing;


using ValnoVo.Data;

namespace ValnoVo.Configuration.Data
{
    /// <summary>
	/// Base wizard page for the configuration item wizard.
	/// </summary>
	public class SqlServerSourcePage : DataSourceItemPage 
	{
        private SqlServerSourceControl m_sourceControl;
    
		public SqlServerSourcePage()
		{
		}

        public override string Name
        {
            get { return Resources.Database_Title; }
        }
        public override string Text
        {
            get { return Resources.Database_Text; }
        }
        public override System.Drawing.Image Image
        {
        	get { return Resources.Database_Icon; }
        }
        public override Image ImageDisabled 
        {
            get { return Resources.Database_IconDisabled; }
        }
        public override string SourceTypeName
        {
            get
            {
            	return "ValnoVo.Data.SqlDataSource";
            }
        }
        public override string HeaderTitle
        {
            get { return Resources.Database_Title; }
        }
        public override string HeaderSubtitle
        {
            get { return Resources.Database_Text; }
        }

		public override System.Windows.Forms.Control BuildContent() 
		{
			m_sourceControl = new SqlServerSourceControl(PropertySheet);
			return m_sourceControl;
		}

		/// <summary>
		/// Next stays visible but is enabled only when the current connection control reports
		/// IsConfigured.
		/// </summary>
		public override void Buttons(out PSWIZB visibleButtons, out PSWIZB enabledButtons)	
		{	
			visibleButtons = PSWIZB.Back | PSWIZB.Next;
			enabledButtons = PSWIZB.Back;
			if (m_sourceControl.IsConnectionValid() )
			{
				enabledButtons |= PSWIZB.Next;
			}
		} // Buttons

		public override Size Size
		{
			get { return new Size(500, 324); }
		}
		
		public override int GetNext() 
		{
			GadgetSelection data = (GadgetSelection)PropertySheet.ReturnValue;

			SqlDataSource source = m_sourceControl.BuildDataSource();
			// A null source means the current connection control failed Validate; 0 is returned
			// and the selection's DataSource is left as it was.
			if ( source == null )
				return 0;

			data.DataSource = source;
		    return 1;	// Way out.
		}

		public override Control QueryFocus
		{
			get { return m_sourceControl.GetFocusControl; }
		}

		/// <summary>
		/// Base pages are added first, then a new SqlStatementPage adds its pages to the same
		/// sheet.
		/// </summary>
		public override void AddPages( IPropertySheet propSheet ) 
		{
			base.AddPages(propSheet);
			SqlStatementPage page = new SqlStatementPage();
			page.AddPages( propSheet );
		}
	} // SqlServerSource
}
