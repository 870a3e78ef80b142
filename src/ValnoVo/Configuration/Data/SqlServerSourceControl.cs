using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;


using ValnoVo.Data;

namespace ValnoVo.Configuration.Data
{
	/// <summary>
	/// Summary description for SqlServerSourceControl.
	/// </summary>
	internal class SqlServerSourceControl : UserControl 
	{
		private const int IconWidth = 82;
		private const int IconMargin = 14;
		
		private IPropertySheet m_propSheet;
		private SqlServerConnectionControl m_controlSqlServer;
		private AccessConnectionControl m_controlAccess;
		private OleDbConnectionControl m_controlOleDB;
        private OdbcConnectionControl m_controlODBC;
		private Control m_currentControl;
		private ISqlConfig m_currentIDatabaseControl;
		private IconSelector m_iconSelector;
		private GlobalInfo m_globalInfo;
        private  Point m_pointControlPosition;
		private IContainer components;
		
		public SqlServerSourceControl(IPropertySheet sheet)
		{
			InitializeComponent();

    		// The connection controls sit to the right of the icon strip: 82 + 14 = 96 pixels from
    		// the left, 4 down.
    		m_pointControlPosition = new Point(IconWidth + IconMargin, 4);
			m_propSheet = sheet;
			GadgetSelection data = (GadgetSelection)sheet.ReturnValue;

            SqlDataSource dataSource = data.DataSource as SqlDataSource;
            // Index into the icon strip and the switch below: 0 SQL Server, 1 Access, 2 OLE DB, 3
            // ODBC. Stays 0 (SQL Server) when nothing else matches.
            int nSqlProvider = 0;
            m_globalInfo = data.GetGlobalInfo();

            if (dataSource == null)
            {
                string sProvider;
                // With no existing SQL source, the last provider stored under "DataSettings" picks
                // the starting page; an unknown or missing value falls back to SQL Server.
                sProvider = AppHelpers.ReadUserSetting("SqlProvider", null, "DataSettings");
                if (sProvider == AccessConnectionControl.GetSqlProvider())
                    nSqlProvider = 1;
                else if (sProvider == OleDbConnectionControl.GetSqlProvider())
                    nSqlProvider = 2;
                else if (sProvider == OdbcConnectionControl.GetSqlProvider())
                    nSqlProvider = 3;

            }
            else
            {
                // An existing source decides the provider from its connection string. Access is
                // tested before ODBC, and anything not recognised is treated as OLE DB.
                if (string.IsNullOrEmpty(dataSource.ConnectionString))
                {
                    nSqlProvider = 0;
                }
                else if (AccessConnectionControl.IsAccess(dataSource.ConnectionString))
                {
                    nSqlProvider = 1;
                }
                else if (OdbcConnectionControl.IsODBC(dataSource.ConnectionString))
                {
                    nSqlProvider = 3;
                }
                else
                {
                    nSqlProvider = 2;
                }
            }
		    // Only the control for the chosen provider is built here; the others are created on
		    // demand when their icon is first selected.
		    switch (nSqlProvider)
		    {
	            case 0:
                    m_controlSqlServer = new SqlServerConnectionControl( this );
                    m_currentControl = m_controlSqlServer;
                    break;
                    		    
                case 1:
                    m_controlAccess = new AccessConnectionControl( this );
                    m_currentControl = m_controlAccess;
                    break;
                    		    
                case 2:
                    m_controlOleDB = new OleDbConnectionControl( this );
                    m_currentControl = m_controlOleDB;
                    break;
                    		    
                case 3:
                    m_controlODBC = new OdbcConnectionControl( this );
                    m_currentControl = m_controlODBC;
                    break;
		    }
		    
		    // Initialize
		    m_currentIDatabaseControl = m_currentControl as ISqlConfig;
		    // The location is set again in EnableControls, so this line and that one must agree.
		    m_currentControl.Location = m_pointControlPosition;

		    // dataSource may be null here, so Attach has to accept null, as it does for controls
		    // created later.
		    m_currentIDatabaseControl.Attach( dataSource );

			// IConSelector
			m_iconSelector = new IconSelector();
			m_iconSelector.Items = new IconSelectorItem[]
			{
				new IconSelectorItem("SQL Server" , null, Resources.SQLServer , null ) ,
				new IconSelectorItem("Access", null, Resources.Access , null ) ,
				new IconSelectorItem("OleDB" , null, Resources.OleDB , null ) ,
                new IconSelectorItem("ODBC", null, Resources.ODBC, null )
			};
			m_iconSelector.TitleBottom = true;
			m_iconSelector.Size = new Size(IconWidth, 320);
			m_iconSelector.TitleGap = 1;
			// Set before the handler is hooked up, so the initial selection does not build a
			// second control.
			m_iconSelector.SelectedIndex = nSqlProvider;
			m_iconSelector.SelectedIndexChanged += new EventHandler(this.iconSelector_SelectedIndexChanged);
			SuspendLayout();
			Controls.Add(m_iconSelector);

			// Add control
			EnableControls(m_currentControl);
			ResumeLayout();
		}

	    /// <summary>
	    /// Each provider control is created once and reused, so details typed under one provider
	    /// survive switching away and back.
	    /// </summary>
	    private void iconSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            Control control = null;

	        switch (m_iconSelector.SelectedIndex)
	        {
	            case 0:      // SQL Server
	                if (m_controlSqlServer == null)
	                {
                        m_controlSqlServer = new SqlServerConnectionControl(this);
                        // EnableControls runs before Attach(null), so the password handlers are
                        // already wired when Attach fills in any text.
                        EnableControls(m_controlSqlServer);
                        m_controlSqlServer.Attach(null);
                    }
                    control = m_controlSqlServer;
                    break;

                case 1:      // Access
                    if (m_controlAccess == null)
                    {
                        m_controlAccess = new AccessConnectionControl(this);
                        EnableControls(m_controlAccess);
                        m_controlAccess.Attach(null);
                    }
                    control = m_controlAccess;
                    break;
	                
	            case 2:      // OleDB
                    if (m_controlOleDB == null)
                    {
                        m_controlOleDB = new OleDbConnectionControl(this);
                        EnableControls(m_controlOleDB);
                        m_controlOleDB.Attach(null);
                    }
                    control = m_controlOleDB;
                    break;
	                
	            case 3:      // ODBC
                    if (m_controlODBC == null)
                    {
                        m_controlODBC = new OdbcConnectionControl(this);
                        EnableControls(m_controlODBC);
                        m_controlODBC.Attach(null);
                    }
                    control = m_controlODBC;
                    break;
	        }
	        
		    if (null != control)
		    {
		        ShowControl(control);
		        // Refreshes the warning text for the newly shown control, whose label may be stale
		        // from an earlier selection.
		        SecureInfoIsSet(null);
		    }
        }

		// Returns a DataSource.  Returns null if the input does not validate
		internal SqlDataSource BuildDataSource()
		{
			if ( ! m_currentIDatabaseControl.Validate() )
				return null;
			
			// Returns a data source
			GadgetSelection data = (GadgetSelection)m_propSheet.ReturnValue;
			SqlDataSource dataSource = data.DataSource as SqlDataSource;
			if ( dataSource == null )
				dataSource = new SqlDataSource();

			// StoreAs goes to Apply, so the current provider control decides how the password and
			// other details are stored.
			m_currentIDatabaseControl.Apply( dataSource , data.PreferenceCollection );

			return dataSource;

		}
		
		/// <summary>
		/// Drives the Next button on this page; only the visible provider is checked.
		/// </summary>
		internal bool IsConnectionValid()
		{
			return m_currentIDatabaseControl.IsConfigured();
		}
		
		internal void UpdateWizardButtons()
		{
			if ( m_propSheet != null )
				m_propSheet.EnableButton(PSWIZB.Next, IsConnectionValid() );
		}
		
		internal Control GetFocusControl
		{
			get { return m_currentIDatabaseControl.Editor; }
		}

		// Enables the controls of a component method.
		private void EnableControls( Control controlMethod )
		{
			// Finds the security authentication group
			Control.ControlCollection controls = controlMethod.Controls;
			Control groupAuthentication = controls[ "m_groupAuthentication" ];

			// Finds the password control and assigns a handler.
			TextBox textPassword = groupAuthentication.Controls[ "m_textPassword" ] as TextBox;
			textPassword.TextChanged += new EventHandler(PasswordUpdate);

			// Enables the secure text message link.
			LinkLabel linkWarning = groupAuthentication.Controls["m_warningLink"] as LinkLabel;
			linkWarning.Click += new EventHandler(viewSecurePracticesLink_Click);

			// Fires the change to set enable/disable the border display.
			PasswordUpdate(textPassword , EventArgs.Empty );

			// Overrides the position to be in the right place.
			controlMethod.Location = m_pointControlPosition;

			// Adds the component to the Host area.
			Controls.Add( controlMethod );

		}

		private void viewSecurePracticesLink_Click( object sender , System.EventArgs e )
		{
			// Shows the secure practice information dialog.
			SecuritySettingsDialog dialogInfo = new SecuritySettingsDialog( m_globalInfo );

			// If the text ever gets set, reset the text info.
			if ( dialogInfo.ShowDialog( Parent ) == DialogResult.OK )
				SecureInfoIsSet(null);
			dialogInfo.Dispose();
		}
		
		// Sets the message of the warning label.
		private void SecureInfoIsSet(Label warningLabel)
		{
			if (null == warningLabel)
			{
				Control groupAuthentication = m_currentControl.Controls["m_groupAuthentication"];
				warningLabel = groupAuthentication.Controls["m_warningLabel"] as Label;
			}
			
			// Warn the user about using secure code practices.
			SecureTextInfo info = m_globalInfo.NextSecureText.TextInfo;
			warningLabel.Text = info.Warning;
			warningLabel.ForeColor = WarningColor(info.WarningLevel);
		}

		// Updates the border.
		private void PasswordUpdate( object sender , EventArgs e )
		{
			// Shows the border when there is password text.
			TextBox textboxPassword = (TextBox)sender;

			// Gathers up necessary controls.
			ControlCollection controls = textboxPassword.Parent.Controls;
			Label warningLabel = controls["m_warningLabel"] as Label;
			Control link = controls[ "m_warningLink" ];

			// Simple enabled test.
			bool bEnabled;

			// Display the border when there is text.
			if ( textboxPassword.TextLength == 0 )
			{
				// No text.  Clear out the border and set the label to invisible.
				bEnabled = false;
			}
			else
			{
				// Set the text again in case it is a secure text.
				SecureInfoIsSet(warningLabel);

				bEnabled = true;
			}
			warningLabel.Visible = bEnabled;
			link.Visible = bEnabled;
		}

		// Maps a warning level to the color of the warning text.
		private Color WarningColor( WarningLevel level )
		{
			switch ( level )
			{
				case WarningLevel.None:
					return Color.Black;
				case WarningLevel.Info:
					return Color.DarkBlue;
				case WarningLevel.Warning:
					return Color.DarkRed;
				default:
					return Color.DarkRed;
			}
		}
		
		/// <summary>
		/// The old control is hidden, not removed, so it keeps its state for later reuse.
		/// </summary>
		private void ShowControl( Control controlMethod )
		{
			// Hides the previous one, if it exists.
			if ( m_currentControl != null )
				m_currentControl.Visible = false;

			// Sets the current component to the right component.
			m_currentControl = controlMethod;
			m_currentIDatabaseControl = m_currentControl as ISqlConfig;

			// Shows the current one.
		    m_currentControl.Visible = true;

			// The Next button has to be recomputed because the new control may be configured
			// differently from the last.
			UpdateWizardButtons();
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) 
		{
			base.OnPaint(e);
			Graphics g = e.Graphics ;
			Pen p = new Pen(System.Drawing.Color.FromArgb( 213 , 223  , 229 ) );
			// A divider 7 pixels left of the controls, at x = 89, drawn down to 4 + 320 = 324, the
			// full control height.
			int x = IconWidth + IconMargin - 7;
			g.DrawLine( p , x , 0 , x , m_pointControlPosition.Y + 320 );
			p.Dispose();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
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
            this.SuspendLayout();
			// 
			// SqlServerSourceControl
			// 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "SqlServerSourceControl";
            this.Size = new System.Drawing.Size(500, 324);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
