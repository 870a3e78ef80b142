/*
 * Lets the user supply database credentials when the data source's saved connection cannot be
 * opened. LoadState gets the WizardState from the wizard and finds the designer's table adapter
 * for the bound DataSet member. It reads that adapter's connection by reflection and tries to open
 * it. If prompting is on and the connection fails, it fills the login fields from the connection
 * string. ValidateNext rebuilds the connection string from the original string kept in Caption
 * plus the typed user name and password, then retests it. Next hands the same state on to the
 * "Parameters" or "Crosstab" path.
 */
#region Namespace

using System;
using System.Data;
using System.Data.Common;

using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

#endregion

namespace DravoTec.Wizard
{
	/// <summary>
	/// DataLoginPage used by the designer data wizard
	/// </summary>
	[ToolboxItem(false)]
	public class DataLoginPage : UserControl, IWizardPage
	{
		#region Fields

		DravoTec.WinForms.Chart m_chart;
		Wizard m_wizard;
		/// <summary>
		/// Shared wizard state received in LoadState; its Connection is tested and rewritten, its
		/// Caption holds the original connection string, and it is handed on unchanged in Next.
		/// </summary>
		WizardState m_wizardTag;
		/// <summary>
		/// Message of the last exception caught by CheckConn, shown in the error popup by
		/// ValidateNext.
		/// </summary>
		string m_error;

		#endregion

		#region Designer Fields

		private IContainer components;
		private Label m_labelTitle;
		private Panel m_panelLabel;
		private Panel m_panelTxtBox;
		private Label m_labelDatabase;
		private Label m_labelUsername;
		private Label m_labelPassword;
		private TextBox m_textBoxDatabase;
		private TextBox m_txtUsername;
		private TextBox m_txtPassword;
		private CheckBox m_checkBoxIgnoreRealData;
		private Label m_labelNoteBold;
		private Label m_separator2;
		private PictureBox m_pictureInformation;
		private Label m_labelSolutionHint;
		private Label m_labelNote;

		#endregion

		#region Constructor

		/// <summary>
		/// The note text begins with blanks so that the bold "Note:" label, placed at the same
		/// point (7,230), fills that space.
		/// </summary>
		public DataLoginPage()
		{
			this.InitializeComponent();
			this.m_labelNote.ForeColor = Utils.MessageColor;
			this.m_labelNoteBold.ForeColor = Utils.MessageColor;
			this.m_pictureInformation.Image = ImageListIcons.WarningIcon;
			this.m_labelNoteBold.Font = new Font(Font, FontStyle.Bold);
		}

		#endregion
		#region Local Methods

		private const string m_constTableAdapters = "TableAdapters";
		private const string m_constTableAdapter = "TableAdapter";

		/// <summary>
		/// Read from the page's PromptUser XML attribute in Init; when false, CheckConnection never
		/// fills the login fields.
		/// </summary>
		private bool m_promptUser = true;

		#endregion

		#region IWizardPage Members

		void IWizardPage.Init(Wizard wizard, PageInfo currantPage)
		{
			m_wizard = wizard;
			m_chart = m_wizard.ComponentPreview.Chart;
			XmlElement xmlElement = currantPage.XmlElement;

			// The attribute must be present and hold "true" or "false" in any letter case, or Init
			// throws.
			m_promptUser = bool.Parse(xmlElement.Attributes.GetNamedItem("PromptUser").Value);

			currantPage.AcceptEnabled = false;
			currantPage.NextEnabled = PageInfo.Next.Yes;
		}

		/// <summary>
		/// Finds the adapter by naming pattern. For a DataSet of type App.SalesDataSet and
		/// DataMember "Orders", it wants a component of type OrdersTableAdapter in namespace
		/// App.SalesDataSetTableAdapters. That component is stored in Tag, and its Connection
		/// property, public or not, becomes the state's Connection.
		/// </summary>
		private void UpdateConnectionString()
		{
			object dataTag = m_wizard.CoreDataSource;
			BindingSource bsrc = dataTag as BindingSource;

			// Only a BindingSource over a DataSet is handled; any other data source leaves the
			// state's Connection as it was.
			if (bsrc == null)
				return;

			DataSet dataSet = bsrc.DataSource as DataSet;

			string bindingName = bsrc.DataMember + m_constTableAdapter;

			if (dataSet == null)
				return;

			// retrieve the TableAdapter from components
			foreach (var component in m_wizard.DesignSurfaceSite.Container.Components)
			{
				IComponent cmp = component as IComponent;
				if (cmp == null)
					continue;

				if (!cmp.GetType().Namespace.Equals(dataSet.GetType().FullName + m_constTableAdapters))
					continue;

				if (bindingName != cmp.GetType().Name)
					continue;

				m_wizardTag.Tag = cmp;
				break;
			}

			if (m_wizardTag.Tag == null)
				return;

			PropertyInfo connection = m_wizardTag.Tag.GetType().GetProperty("Connection", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);

			if (connection == null)
				return;

			// set the connection value
			m_wizardTag.Connection = (DbConnection)connection.GetValue(m_wizardTag.Tag, null);
		}

		/// <summary>
		/// Walks ActiveDocument, ProjectItem, ContainingProject and FullName on the Visual Studio
		/// DTE object through late-bound reflection. It returns the folder of the project file, for
		/// example "Folder\App.csproj" gives "Folder", and it returns an empty string at the first
		/// missing link.
		/// </summary>
		private string GetPath()
		{
			Type DTE_Type = null;
			object dte = null;
			object activeDoc = null;
			object projectItem = null;
			object containingProj = null;
			string projPath = string.Empty;

			// Load the Visual Studio object
			Assembly VS = null;
			try
			{
				VS = Assembly.Load("EnvDTE");
			}
			catch (Exception)
			{
				return string.Empty;
			}

			if (VS == null)
				return string.Empty;

			// retrieve the DTE type
			DTE_Type = VS.GetType("EnvDTE.DTE");

			if (DTE_Type == null)
				return string.Empty;

			// get the current DTE object from designer services
			dte = m_wizard.DesignSurfaceSite.GetService(DTE_Type);

			if (dte == null)
				return string.Empty;

			// retrive currently the current active document
			activeDoc = DTE_Type.InvokeMember(
				"ActiveDocument",
				System.Reflection.BindingFlags.GetProperty, 
				null, 
				dte, 
				null);

			if (activeDoc == null)
				return string.Empty;

			projectItem = activeDoc.GetType().InvokeMember(
				"ProjectItem", 
				System.Reflection.BindingFlags.GetProperty, 
				null, 
				activeDoc, 
				null);

			if (projectItem == null)
				return string.Empty;

			containingProj = projectItem.GetType().
					InvokeMember(
					"ContainingProject", 
					System.Reflection.BindingFlags.GetProperty, 
					null, 
					projectItem, 
					null);

			if (containingProj == null)
				return string.Empty;

			projPath = (string)containingProj.GetType().
					InvokeMember(
					"FullName", 
					System.Reflection.BindingFlags.GetProperty, 
					null, 
					containingProj, 
					null);

			if (projPath.Length <= 0)
				return string.Empty;

			int i = projPath.LastIndexOf('\\');

			if (i < 0)
				return string.Empty;

			return projPath.Substring(0, i);
		}

		bool IWizardPage.LoadState(object state, PageInfo currantPage)
		{
			m_wizardTag = state as WizardState;

			UpdateConnectionString();

			bool result = CheckConnection();

			// The next path is fixed here, before the user acts; Next may later switch it to
			// "Crosstab".
			currantPage.NextPath = "Parameters";

			return result;
		}

		/// <summary>
		/// Returns false when there is no connection, when the stored connection already opens, or
		/// when prompting is off. For a |DataDirectory| path it resolves the path against the
		/// project folder and returns true only if the connection still fails. In every other
		/// failing case it fills the login fields and returns true.
		/// </summary>
		private bool CheckConnection()
		{
			DbConnection Connection = m_wizardTag.Connection;

			if (Connection == null)
				return false;

			if (CheckConn())
				return false;

			if (!m_promptUser)
				return false;

			string connStr = Connection.ConnectionString;

			// The untouched string (with any |DataDirectory| path resolved below) is kept so that
			// ValidateNext can always rebuild from the original rather than from an earlier attempt.
			m_wizardTag.Caption = connStr;

			DbConnectionStringBuilder connectionString = new DbConnectionStringBuilder();

			connectionString.ConnectionString = connStr;

			string dataSource = ConnectionStringProp(connectionString, "Data Source");

			bool isLocal = !string.IsNullOrEmpty(dataSource) && dataSource.Contains("|DataDirectory|");

			if (isLocal)
			{
				// For example "|DataDirectory|\db.mdf" becomes "<project folder>\db.mdf"; the
				// rewritten string stays on the connection and in Caption even when the retry fails.
				dataSource = dataSource.Replace("|DataDirectory|", GetPath());
				connectionString["Data Source"] = dataSource;
				Connection.ConnectionString = connectionString.ConnectionString;
				m_wizardTag.Caption = Connection.ConnectionString;
				return !CheckConn();
			}

			this.m_textBoxDatabase.Text = ConnectionStringProp(connectionString, "Initial Catalog");
			this.m_txtUsername.Text = ConnectionStringProp(connectionString, "User ID");
			this.m_txtPassword.Text = ConnectionStringProp(connectionString, "Password");

			return true;
		}

		/// <summary>
		/// Opens and immediately closes the state's connection as a login test, so it needs
		/// LoadState to have set a connection first.
		/// </summary>
		bool CheckConn()
		{
			DbConnection Connection = m_wizardTag.Connection;

			try
			{
				Connection.Open();
				Connection.Close();
			}
			catch (Exception e)
			{
				Connection.Close();
				m_error = e.Message;
				return false;
			}
			return true;
		}
		/// <summary>
		/// Keys are matched without regard to letter case; a missing key yields null, which the
		/// text boxes show as empty.
		/// </summary>
		static string ConnectionStringProp(DbConnectionStringBuilder connectionString, string prop)
		{
			object result = string.Empty;

			connectionString.TryGetValue(prop, out result);

			return result as string;
		}

		/// <summary>
		/// Unless the user chose to skip analysis, an empty password restores the original
		/// connection string. Otherwise User ID and Password are overwritten in a copy of it. A
		/// failed test shows the error in a popup and keeps the user on this page.
		/// </summary>
		bool IWizardPage.ValidateNext()
		{
			if (!m_checkBoxIgnoreRealData.Checked)
			{
				if (string.IsNullOrEmpty(m_txtPassword.Text))
				{
					m_wizardTag.Connection.ConnectionString = m_wizardTag.Caption;
				}
				else
				{
					DbConnectionStringBuilder connectionString = new DbConnectionStringBuilder();

					connectionString.ConnectionString = m_wizardTag.Caption;

					connectionString["User ID"] = m_txtUsername.Text;
					connectionString["Password"] = m_txtPassword.Text;

					m_wizardTag.Connection.ConnectionString = connectionString.ConnectionString;
				}
				if (!CheckConn())
				{
					ErrorPopup popup = new ErrorPopup();
					// Centres the popup on the wizard by offsetting the wizard's location by half
					// the size difference of the two windows.
					Point location = new Point(m_wizard.Location.X + m_wizard.Width / 2 - popup.Width / 2, m_wizard.Location.Y + m_wizard.Height / 2 - popup.Height / 2);
					Point screenLocation = m_wizard.PointToScreen(location);
					Point clientPoint = m_wizard.PointToClient(screenLocation);
					popup.Location = clientPoint;
					popup.Font = this.Font;
					popup.Message = m_error;
					popup.ShowDialog(this);
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returning null and turning AddToStack off lets the wizard follow NextPath without
		/// keeping this page in its history.
		/// </summary>
		IWizardPage IWizardPage.Next(ref object dataTag, PageInfo pageInfo)
		{
			if (m_checkBoxIgnoreRealData.Checked)
				pageInfo.NextPath = "Crosstab";
			else
				pageInfo.NextPath = "Parameters";

			pageInfo.AddToStack = false;
			
			dataTag = m_wizardTag;

			return null;
		}
		#endregion

		#region Overrides

		#region OnPaint

		/// <summary>
		/// Override the paint function to paint the background for this userControl
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			using (Brush backgroundBrush = DravoTec.Designer.ShadowedForm.CreateBackgroundBrush(ClientRectangle))
			{
				e.Graphics.FillRectangle(backgroundBrush, e.ClipRectangle);
			}
		}

		#endregion

		#region Dispose
		/// <summary>
		/// Dispose account for the components.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#endregion

		#region Event Handlers

		/// <summary>
		/// Checking "do not analyze" disables the credential panels and hint texts and swaps the
		/// warning icon for a grayscale copy; unchecking restores the colored icon.
		/// </summary>
		void OnIgnoreRealDataCheckedChanged(object sender, EventArgs e)
		{
			bool enabled = !m_checkBoxIgnoreRealData.Checked;

			m_panelLabel.Enabled = m_panelTxtBox.Enabled = enabled;
			m_labelSolutionHint.Enabled = enabled;
			m_labelSolutionHint.Enabled = enabled;
			m_labelNoteBold.Enabled = enabled;
			m_labelNote.Enabled = enabled;

			if (enabled)
			{
				m_pictureInformation.Image = ImageListIcons.WarningIcon;
			}
			else
			{
				Image image = ImageListIcons.WarningIcon;
				using (Graphics g = Graphics.FromImage(image))
				{
					Utils.DrawGrayScaleImage(g, image, new Rectangle(0, 0, image.Width, image.Height));
				}

				m_pictureInformation.Image = image;
			}
		}

		/// <summary>
		/// Draws only the top, right and bottom edges. The label panel ends at x 90 (6 + 84) and
		/// this panel starts at 89, so its left side is the label panel's right border.
		/// </summary>
		void OnTextBoxesPaint(object sender, PaintEventArgs e)
		{
			using (Pen pen = new Pen(SystemPens.InactiveBorder.Color))
			{
				e.Graphics.DrawLine(pen, e.ClipRectangle.X, e.ClipRectangle.Y, e.ClipRectangle.X + e.ClipRectangle.Width - 1, e.ClipRectangle.Y);
				e.Graphics.DrawLine(pen, e.ClipRectangle.X + e.ClipRectangle.Width - 1, e.ClipRectangle.Y, e.ClipRectangle.X + e.ClipRectangle.Width - 1, e.ClipRectangle.Y + e.ClipRectangle.Height - 1);
				e.Graphics.DrawLine(pen, e.ClipRectangle.X, e.ClipRectangle.Y + e.ClipRectangle.Height - 1, e.ClipRectangle.X + e.ClipRectangle.Width - 1, e.ClipRectangle.Y + e.ClipRectangle.Height - 1);
			}
		}

		/// <summary>
		/// Draws a one-pixel border inside the panel; the width and height are reduced by one so
		/// the right and bottom lines stay visible.
		/// </summary>
		void OnPanelLabelsPaint(object sender, PaintEventArgs e)
		{
			using (Pen pen = new Pen(SystemPens.InactiveBorder.Color))
			{
				e.Graphics.DrawRectangle(pen, e.ClipRectangle.X, e.ClipRectangle.Y, e.ClipRectangle.Width - 1, e.ClipRectangle.Height - 1);
			}
		}

		/// <summary>
		/// Paint a translucent background with a border
		/// </summary>
		void OnRequiredReloadPaint(object sender, PaintEventArgs e)
		{
			// Alpha 200 of 255 lets the page background show faintly through the control color.
			Color gradientColor1 = Utils.ApplyAlphaToColor(SystemPens.Control.Color, 200);
			using (SolidBrush b = new SolidBrush(gradientColor1))
			{
				e.Graphics.FillRectangle(b, e.ClipRectangle);
				Pen herePen = new Pen(SystemPens.InactiveBorder.Color);
				e.Graphics.DrawRectangle(herePen, e.ClipRectangle.X, e.ClipRectangle.Y, e.ClipRectangle.Width-1, e.ClipRectangle.Height-1);
				herePen.Dispose();
			}
		}
		#endregion

		#region Component Designer generated code

		/// <summary>
		/// The note, bold note label, panels and checkbox are placed by fixed pixel coordinates, so
		/// moving one control may require moving the others that line up with it.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_labelNote = new Label();
			this.m_labelTitle = new Label();
			this.m_panelLabel = new Panel();
			this.m_labelPassword = new Label();
			this.m_labelUsername = new Label();
			this.m_labelDatabase = new Label();
			this.m_panelTxtBox = new Panel();
			this.m_txtPassword = new TextBox();
			this.m_txtUsername = new TextBox();
			this.m_textBoxDatabase = new TextBox();
			this.m_checkBoxIgnoreRealData = new CheckBox();
			this.m_labelNoteBold = new Label();
			this.m_separator2 = new Label();
			this.m_pictureInformation = new PictureBox();
			this.m_labelSolutionHint = new Label();
			Label separator1 = new Label();
			this.m_panelLabel.SuspendLayout();
			this.m_panelTxtBox.SuspendLayout();
			((ISupportInitialize)this.m_pictureInformation).BeginInit();
			this.SuspendLayout();
			// 
			// separator1
			// 
			separator1.BackColor = SystemColors.ControlDark;
			separator1.Location = new Point(4, 32);
			separator1.Margin = new Padding(3, 1, 3, 2);
			separator1.Name = "separator1";
			separator1.Size = new Size(266, 1);
			separator1.TabIndex = 1;
			// 
			// m_labelNote
			// 
			this.m_labelNote.BackColor = Color.Transparent;
			this.m_labelNote.Location = new Point(7, 230);
			this.m_labelNote.Margin = new Padding(3, 1, 3, 3);
			this.m_labelNote.Name = "m_labelNote";
			this.m_labelNote.Size = new Size(257, 48);
			this.m_labelNote.TabIndex = 25;
			this.m_labelNote.Text = "            These values will NOT be stored in your project and should you enter this screen again you will be promted to re-enter them.";
			// 
			// m_labelTitle
			// 
			this.m_labelTitle.AutoSize = true;
			this.m_labelTitle.BackColor = Color.Transparent;
			this.m_labelTitle.Location = new Point(7, 9);
			this.m_labelTitle.Margin = new Padding(3, 2, 3, 3);
			this.m_labelTitle.Name = "m_XAxisLabel";
			this.m_labelTitle.Size = new Size(82, 13);
			this.m_labelTitle.TabIndex = 0;
			this.m_labelTitle.Text = "Database Login";
			// 
			// m_panelLabel
			// 
			this.m_panelLabel.BackColor = SystemColors.Control;
			this.m_panelLabel.Controls.Add(this.m_labelPassword);
			this.m_panelLabel.Controls.Add(this.m_labelUsername);
			this.m_panelLabel.Controls.Add(this.m_labelDatabase);
			this.m_panelLabel.Location = new Point(6, 114);
			this.m_panelLabel.Name = "m_pnlDBLabels";
			this.m_panelLabel.Size = new Size(84, 100);
			this.m_panelLabel.TabIndex = 3;
			this.m_panelLabel.Paint += new PaintEventHandler(this.OnPanelLabelsPaint);
			// 
			// m_labelPassword
			// 
			this.m_labelPassword.AutoSize = true;
			this.m_labelPassword.Location = new Point(8, 71);
			this.m_labelPassword.Name = "label4";
			this.m_labelPassword.Size = new Size(56, 13);
			this.m_labelPassword.TabIndex = 2;
			this.m_labelPassword.Text = "&Password:";
			// 
			// m_labelUsername
			// 
			this.m_labelUsername.AutoSize = true;
			this.m_labelUsername.Location = new Point(8, 41);
			this.m_labelUsername.Name = "label3";
			this.m_labelUsername.Size = new Size(58, 13);
			this.m_labelUsername.TabIndex = 1;
			this.m_labelUsername.Text = "&Username:";
			// 
			// m_labelDatabase
			// 
			this.m_labelDatabase.AutoSize = true;
			this.m_labelDatabase.Location = new Point(8, 11);
			this.m_labelDatabase.Name = "label2";
			this.m_labelDatabase.Size = new Size(56, 13);
			this.m_labelDatabase.TabIndex = 0;
			this.m_labelDatabase.Text = "&Database:";
			// 
			// m_panelTxtBox
			// 
			this.m_panelTxtBox.BackColor = Color.Transparent;
			this.m_panelTxtBox.Controls.Add(this.m_txtPassword);
			this.m_panelTxtBox.Controls.Add(this.m_txtUsername);
			this.m_panelTxtBox.Controls.Add(this.m_textBoxDatabase);
			this.m_panelTxtBox.Location = new Point(89, 114);
			this.m_panelTxtBox.Name = "m_pnlTextBoxes";
			this.m_panelTxtBox.Size = new Size(175, 100);
			this.m_panelTxtBox.TabIndex = 4;
			this.m_panelTxtBox.Paint += new PaintEventHandler(this.OnTextBoxesPaint);
			// 
			// m_txtPassword
			// 
			this.m_txtPassword.Location = new Point(8, 71);
			this.m_txtPassword.Name = "m_txtPassword";
			this.m_txtPassword.PasswordChar = '*';
			this.m_txtPassword.Size = new Size(154, 20);
			this.m_txtPassword.TabIndex = 2;
			// 
			// m_txtUsername
			// 
			this.m_txtUsername.Location = new Point(8, 41);
			this.m_txtUsername.Name = "m_txtUsername";
			this.m_txtUsername.Size = new Size(154, 20);
			this.m_txtUsername.TabIndex = 1;
			// 
			// m_textBoxDatabase
			// 
			this.m_textBoxDatabase.Location = new Point(8, 11);
			this.m_textBoxDatabase.Name = "m_txtDatabase";
			this.m_textBoxDatabase.ReadOnly = true;
			this.m_textBoxDatabase.Size = new Size(154, 20);
			this.m_textBoxDatabase.TabIndex = 0;
			// 
			// m_checkBoxIgnoreRealData
			// 
			this.m_checkBoxIgnoreRealData.AutoSize = true;
			this.m_checkBoxIgnoreRealData.BackColor = Color.Transparent;
			this.m_checkBoxIgnoreRealData.Location = new Point(7, 289);
			this.m_checkBoxIgnoreRealData.Name = "m_chkIgnoreRealData";
			this.m_checkBoxIgnoreRealData.Size = new Size(190, 17);
			this.m_checkBoxIgnoreRealData.TabIndex = 7;
			this.m_checkBoxIgnoreRealData.Text = "Do not attempt to analyze my data.";
			this.m_checkBoxIgnoreRealData.UseVisualStyleBackColor = false;
			this.m_checkBoxIgnoreRealData.CheckedChanged += new EventHandler(this.OnIgnoreRealDataCheckedChanged);
			// 
			// m_labelNoteBold
			// 
			this.m_labelNoteBold.AutoSize = true;
			this.m_labelNoteBold.BackColor = Color.Transparent;
			this.m_labelNoteBold.Location = new Point(7, 230);
			this.m_labelNoteBold.Margin = new Padding(3, 1, 3, 3);
			this.m_labelNoteBold.Name = "m_labelNoteBold";
			this.m_labelNoteBold.Size = new Size(33, 13);
			this.m_labelNoteBold.TabIndex = 5;
			this.m_labelNoteBold.Text = "Note:";
			// 
			// m_separator2
			// 
			this.m_separator2.BackColor = SystemColors.ControlDark;
			this.m_separator2.Location = new Point(4, 282);
			this.m_separator2.Margin = new Padding(3, 1, 3, 2);
			this.m_separator2.Name = "label5";
			this.m_separator2.Size = new Size(266, 1);
			this.m_separator2.TabIndex = 6;
			// 
			// m_pictureInformation
			// 
			this.m_pictureInformation.BackColor = Color.Transparent;
			this.m_pictureInformation.Location = new Point(7, 41);
			this.m_pictureInformation.Margin = new Padding(3, 1, 0, 3);
			this.m_pictureInformation.Name = "m_pictureInformation";
			this.m_pictureInformation.Size = new Size(16, 16);
			this.m_pictureInformation.TabIndex = 30;
			this.m_pictureInformation.TabStop = false;
			// 
			// m_labelSolutionHint
			// 
			this.m_labelSolutionHint.BackColor = Color.Transparent;
			this.m_labelSolutionHint.Location = new Point(29, 39);
			this.m_labelSolutionHint.Margin = new Padding(3, 1, 3, 3);
			this.m_labelSolutionHint.Name = "m_labelSolutionHint";
			this.m_labelSolutionHint.Size = new Size(244, 70);
			this.m_labelSolutionHint.TabIndex = 2;
			this.m_labelSolutionHint.Text = "An attempt to login to your database produced an error.\r\nIn order to analyze your data for repeating patterns please provide a username and password below:";
			// 
			// DataLoginPage
			// 
			this.Controls.Add(this.m_pictureInformation);
			this.Controls.Add(this.m_labelSolutionHint);
			this.Controls.Add(this.m_labelNoteBold);
			this.Controls.Add(this.m_separator2);
			this.Controls.Add(this.m_checkBoxIgnoreRealData);
			this.Controls.Add(this.m_panelTxtBox);
			this.Controls.Add(this.m_panelLabel);
			this.Controls.Add(separator1);
			this.Controls.Add(this.m_labelTitle);
			this.Controls.Add(this.m_labelNote);
			this.Name = "DataLoginPage";
			this.Size = new Size(274, 310);
			this.m_panelLabel.ResumeLayout(false);
			this.m_panelLabel.PerformLayout();
			this.m_panelTxtBox.ResumeLayout(false);
			this.m_panelTxtBox.PerformLayout();
			((ISupportInitialize)this.m_pictureInformation).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

	}
}
