/*
 * Lets the user type a gadget address, download it, and then set its caption, rotation and
 * parameters, either for a new gadget or for one passed in to edit. The Download menu calls
 * OnNext, which starts the gadget's BeginUpdate. OnDownloadFinished stores the result or the
 * exception, and OnFinished reads it. OnFinished then asks for credentials on a 401, offers a
 * secure retry on a 403, opens BrowseForm for a folder listing, or else lays out the caption
 * block. Closing copies Caption and Rotate back, and Item hands the gadget to the caller, null
 * after Cancel or a failed add.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using System.Xml;
using System.ComponentModel;
using System.Globalization;

namespace ValnoVo.MobileClient
{
	internal class AddForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Stays null in add mode until Download is pressed, and goes back to null after an error,
        /// a folder pick or Cancel, so Item is null unless a gadget is ready.
        /// </summary>
        private Gadget m_gadget;
        private string m_errorMessage;
        #region Controls
        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private Label m_labelURL;
        private TextBox m_textboxURL;
        private MenuItem m_menuCancel;
        private MenuItem m_menuDownload;
        private Label m_labelUser;
        private TextBox m_textUser;
        private Label m_labelPassword;
        private TextBox m_textPassword;
        private CheckBox m_rotate;
        private TextBox m_textName;
        private Label m_labelName;
        private Button m_buttonParams;
        #endregion
		/// <summary>
		/// True when an existing gadget was passed in; in that case errors never drop m_gadget.
		/// </summary>
		private bool m_editing;
		/// <summary>
		/// Set by a 401 response and used once by the layout part of OnFinished to reveal the
		/// credential rows and focus the user box.
		/// </summary>
		private bool m_showAuthentication;
		private XmlDocument m_xmlFolder;

		/// <summary>
		/// Set in OnClosing so that a download finishing after the form closed neither shows
		/// messages nor touches controls.
		/// </summary>
		private bool m_closed;
		/// <summary>
		/// m_exception and m_xmlFolder are cleared in OnNext before each download, and at most one
		/// of them is set by OnDownloadFinished.
		/// </summary>
		private Exception m_exception;

        private int m_originalUserPos;
        private int m_originalNamePos;
        private int m_textNameDelta;
        private int m_rotateDelta;
        private int m_paramsDelta;
        private int m_line;

		public AddForm()
		{
			InitializeComponent();
            // Records the designer layout as offsets, so MoveDataItems can shift the caption block
            // up when the user and password rows are hidden. For example, the name label moves
            // from 174 to 60.
            m_originalUserPos = m_labelUser.Top;
            m_originalNamePos = m_labelName.Top;
            m_textNameDelta = m_textName.Top - m_labelName.Top;
            m_rotateDelta = m_rotate.Top - m_textName.Top;
            m_paramsDelta = m_buttonParams.Top - m_rotate.Top;
            // Row pitch, 117 - 60 = 57 at designer values, also used by OnPaint as the gap between
            // separator lines.
            m_line = m_labelPassword.Top - m_labelUser.Top;

            DeviceSettings.CustomizeForm(this, DeviceSettings.FontMedium);

            // The designer text is English, so every UI culture other than en-US gets the resource
            // strings instead.
            if (CultureInfo.CurrentUICulture.Name != "en-US")
            {
                m_labelURL.Text = Resources.URL;
                m_labelName.Text = Resources.Caption;
                m_labelUser.Text = Resources.User;
                m_labelPassword.Text = Resources.Password;
                m_rotate.Text = Resources.Rotate;
                m_buttonParams.Text = Resources.Parameters;
                m_menuCancel.Text = Resources.Cancel;
                m_menuDownload.Text = Resources.Download;
				Text = Resources.AddTitle;
            }
		}

		/// <summary>
		/// A null gadget means add mode with an empty form. Otherwise the form is filled from the
		/// gadget and shown already laid out.
		/// </summary>
		public AddForm(Gadget gadget)
            : this()
		{
            if (gadget == null)
            {
                m_editing = false;
                string sz = Settings.ReadString("LastDomain", "");
                m_textboxURL.Text = sz;
                // Puts the caret after the remembered prefix, so the user can type the rest of the
                // address.
                m_textboxURL.SelectionStart = sz.Length;
                // The close box stays hidden until a download succeeds; OnFinished sets it again.
                ControlBox = false;
            }
            else
            {
                m_editing = true;
                m_gadget = gadget;
                m_textboxURL.Text = gadget.URL;

                m_textName.Text = gadget.Caption;
                m_rotate.Checked = gadget.Rotate;
                // The Parameters button appears only when the gadget has at least one parameter,
                // so OnParameters can rely on m_gadget being set.
                m_buttonParams.Visible = gadget.Parameters != null && gadget.Parameters.Count > 0;

                bool bAuthentication = false;

                // Credential rows are shown only when the gadget already has a user name.
                if (!String.IsNullOrEmpty(gadget.User))
                {
                    m_textUser.Text = gadget.User;
                    m_textPassword.Text = gadget.Password;
                    bAuthentication = true;
                }
                ShowAuthentication(bAuthentication);
                MoveDataItems(bAuthentication);
                UpdateVisibility();
            }
		}
		
		/// <summary>
		/// Read by the caller after the dialog closes.
		/// </summary>
		internal Gadget Item
		{
			get
			{
				return m_gadget;
			}
		}

        private void OnNext(object sender, EventArgs e)
        {
            // Nothing happens if the address is unchanged since the last successful download. This
            // lets the same gadget stay when editing.
            if (m_gadget == null || m_gadget.URL != m_textboxURL.Text)
            {
                if (m_gadget == null)
                    m_gadget = new Gadget();
                m_gadget.URL = m_textboxURL.Text;
                // Credentials are copied only while the fields are shown. Otherwise any earlier
                // User and Password are kept.
                if (m_textUser.Visible)
                {
                    m_gadget.User = m_textUser.Text;
                    m_gadget.Password = m_textPassword.Text;
                }
                // The wait cursor is reset in OnFinished or OnCancel.
                Cursor.Current = Cursors.WaitCursor;
                m_exception = null;
                m_xmlFolder = null;
                // Completion comes back through OnDownloadFinished. The result or the error is
                // stored there before OnFinished reads it.
                m_gadget.BeginUpdate(this, OnDownloadFinished);
            }
        }

        /// <summary>
        /// Shows the message and records its text, then drops a gadget that was being added.
        /// </summary>
        private void HandleError(Exception e)
        {
            if (m_closed)
                return; // No need to show the user an error message
            MessageBox.Show(e.Message, "ValnoVo");

            m_errorMessage = e.Message;

            // When adding, the gadget is dropped after an error, so the next Download creates a
            // new one.
            if (!m_editing)
                m_gadget = null;
        }

		/// <summary>
		/// Runs as the completion callback of BeginUpdate and routes straight into OnFinished.
		/// </summary>
		private void OnDownloadFinished(object sender, GadgetEventArgs args)
		{
			if (args.Exception != null)
				m_exception = args.Exception;
			else
				m_xmlFolder = (XmlDocument) args.Result;
			
			OnFinished(this, EventArgs.Empty);
		}
		
		/// <summary>
		/// The caption, name box and rotate check are visible only once a gadget exists.
		/// </summary>
		private void UpdateVisibility()
		{
			bool showCaption = m_gadget != null;
			
            m_labelName.Visible = showCaption;
            m_textName.Visible = showCaption;
            m_rotate.Visible = showCaption;
		}

        private void ShowAuthentication(bool showAuthentication)
        {
            m_labelUser.Visible = showAuthentication;
            m_labelPassword.Visible = showAuthentication;
            m_textUser.Visible = showAuthentication;
            m_textPassword.Visible = showAuthentication;
        }

        /// <summary>
        /// At designer values without authentication: label at 60, name box 60 + 21 = 81, rotate 81
        /// + 43 = 124, params button 124 - 5 = 119, level with the rotate check.
        /// </summary>
        private void MoveDataItems(bool showAuthentication)
        {
            // With authentication shown, the caption block goes back to its designer position.
            // Otherwise it takes the place of the user row.
            int top = showAuthentication ? m_originalNamePos : m_originalUserPos;
            m_labelName.Top = top;
            top += m_textNameDelta;
            m_textName.Top = top;
            top += m_rotateDelta;
            m_rotate.Top = top;
            top += m_paramsDelta;
            m_buttonParams.Top = top;
        }

        private void OnFinished(object sender, EventArgs e)
		{
            Cursor.Current = Cursors.Default;
			
			// If the form closed while the download was running, the late result is ignored.
			if (m_closed)
				return; // No need to show the user an error message

            if (m_exception != null)
            {
                // A null webEx, or a response that is not an HttpWebResponse, leaves bHandled
                // true, so HandleError runs and the method returns.
                WebException webEx = m_exception as WebException;
                // Any exception other than a 401 or 403 HTTP response stays handled and goes to
                // HandleError. The branches that clear bHandled go on into the layout code below.
                bool bHandled = true;
                
                if (webEx != null)
                {
                    HttpWebResponse response = webEx.Response as HttpWebResponse;

                    if (response != null)
                    {
                        HttpStatusCode status = response.StatusCode;

                        // A new gadget is dropped so the next Download builds a fresh one that
                        // picks up the typed credentials.
                        if (status == HttpStatusCode.Unauthorized)
                        {
                            if (!m_editing)
                                m_gadget = null;
                            MessageBox.Show("Please provide User Info", "ValnoVo");
                            m_showAuthentication = true;
                            bHandled = false;
                        }
                        else if (status == HttpStatusCode.Forbidden)
                        {
                            if (MessageBox.Show("Download this gadget securely", "ValnoVo",
                                MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1) == DialogResult.OK)
                            {
                                if (m_textboxURL.Text.StartsWith("http://"))
                                {
                                    m_textboxURL.Text = "https://" + m_textboxURL.Text.Substring(7);
                                    OnNext(this, EventArgs.Empty);
                                    return;
                                }
                            }
                            if (!m_editing)
                                m_gadget = null;
                            bHandled = false;
                        }
                        else
                        {
                            // Any other HTTP status is reported, then the layout code still runs.
                            HandleError(webEx);
                            bHandled = false;
                        }
                    }
                }
                if (bHandled)
                {
                    HandleError(m_exception);
                    return;
                }
            }
			// The server returned a folder listing and not a gadget. After a pick, the download
			// runs again with the chosen address.
			if (m_xmlFolder != null)
			{
				// After the listing, a new gadget is always dropped, and a download restarts only
				// when a non-empty address was picked.
				bool result = false;
				BrowseForm form = new BrowseForm(m_xmlFolder, m_textboxURL.Text);
				if (DialogResult.OK == form.ShowDialog()
					&& !String.IsNullOrEmpty(form.SelectedUrl))
				{
					m_textboxURL.Text = form.SelectedUrl;
					result = true;
				}
				form.Dispose();
				if (!m_editing)
					m_gadget = null;
				if (result)
					OnNext(this, EventArgs.Empty);
				return;
			}
            // Credential rows stay as they are unless a 401 just asked for them.
            bool bAuthentication = m_labelUser.Visible;
            bool bFocusUser = m_showAuthentication;
            if (m_showAuthentication)
            {
                m_showAuthentication = false;
                ShowAuthentication(true);
                bAuthentication = true;
            }
            MoveDataItems(bAuthentication);

            // A null gadget here means the download failed, so the caption block and Parameters
            // button stay hidden.
            bool bPropertiesEnabled = m_gadget != null;
            m_buttonParams.Visible = bPropertiesEnabled && m_gadget.Parameters != null && m_gadget.Parameters.Count > 0;

            UpdateVisibility();
			
			if (bPropertiesEnabled)
			{
				m_textName.Text = m_gadget.Caption;
				// Remembers everything up to and including the last slash as the next add's
				// starting text: "a/b/c" gives "a/b/". With no slash, i is -1 and an empty string
				// is stored.
				int i = m_gadget.URL.LastIndexOf('/');
				string sz = m_gadget.URL.Substring(0, i + 1);
				Settings.WriteString("LastDomain", sz);
			}
			
			if (bFocusUser)
				m_textUser.Focus();
			else
				m_textName.Focus();
			
            // The close box, and so an OK close, becomes available only once a gadget is ready.
            ControlBox = bPropertiesEnabled;
		}

        protected override void OnClosing(CancelEventArgs e)
        {
            m_closed = true;
            // Caption and Rotate are copied back on every close, including OK; OnCancel clears
            // m_gadget first so nothing is copied.
            if (m_gadget != null)
            {
                m_gadget.Caption = m_textName.Text;
                m_gadget.Rotate = m_rotate.Checked;
            }
        }

        /// <summary>
        /// Clearing m_gadget before Close makes OnClosing copy nothing and leaves Item null for the
        /// caller.
        /// </summary>
        private void OnCancel(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.Default;
            m_gadget = null;
            Close();
        }

        /// <summary>
        /// ShowParameters returns true only on OK with a changed value, and only then is
        /// ResetCoherence called.
        /// </summary>
        private void OnParameters(object sender, EventArgs e)
        {
            bool bModified = ParametersForm.ShowParameters(m_gadget.Parameters);
            if (bModified)
                m_gadget.ResetCoherence();
        }

        /// <summary>
        /// At designer values, cy = (50 + 60) / 2 = 55, so lines start at 57 and repeat every 57
        /// pixels: 57, 114 and 171, plus 228 when credentials show.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;

            DeviceSettingsBase settings = DeviceSettings.Instance;

            Pen penTop = new Pen(settings.LineTop);
            Pen penBottom = new Pen(settings.LineBottom);

            // The first separator sits midway between the URL box and the user row. One more line
            // is drawn when the credential rows are visible.
            int cy = (m_textboxURL.Bottom + m_originalUserPos) / 2;
            int cx = ClientSize.Width;
            int items = m_labelUser.Visible ? 4 : 3;
            int y = cy + 2;

            for (int i = 0; i < items; i++)
            {
                g.DrawLine(penTop, 0, y, cx, y);
                g.DrawLine(penBottom, 0, y + 1, cx, y + 1);

                y += m_line;
            }
            penTop.Dispose();
            penBottom.Dispose();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Releases the designer container when disposing, then lets the base form release the
        /// rest.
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

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.m_menuCancel = new System.Windows.Forms.MenuItem();
            this.m_menuDownload = new System.Windows.Forms.MenuItem();
            this.m_labelURL = new System.Windows.Forms.Label();
            this.m_textboxURL = new System.Windows.Forms.TextBox();
            this.m_labelUser = new System.Windows.Forms.Label();
            this.m_textUser = new System.Windows.Forms.TextBox();
            this.m_labelPassword = new System.Windows.Forms.Label();
            this.m_textPassword = new System.Windows.Forms.TextBox();
            this.m_rotate = new System.Windows.Forms.CheckBox();
            this.m_textName = new System.Windows.Forms.TextBox();
            this.m_labelName = new System.Windows.Forms.Label();
            this.m_buttonParams = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.m_menuCancel);
            this.mainMenu1.MenuItems.Add(this.m_menuDownload);
            // 
            // m_menuCancel
            // 
            this.m_menuCancel.Text = "Cancel";
            this.m_menuCancel.Click += new System.EventHandler(this.OnCancel);
            // 
            // m_menuDownload
            // 
            this.m_menuDownload.Text = "Download";
            this.m_menuDownload.Click += new System.EventHandler(this.OnNext);
            // 
            // m_labelURL
            // 
            this.m_labelURL.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.m_labelURL.Location = new System.Drawing.Point(3, 3);
            this.m_labelURL.Name = "m_labelURL";
            this.m_labelURL.Size = new System.Drawing.Size(100, 20);
            this.m_labelURL.Text = "URL:";
            // 
            // m_textboxURL
            // 
            this.m_textboxURL.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.m_textboxURL.Location = new System.Drawing.Point(3, 24);
            this.m_textboxURL.Name = "m_textboxURL";
            this.m_textboxURL.Size = new System.Drawing.Size(234, 26);
            this.m_textboxURL.TabIndex = 1;
            // 
            // m_labelUser
            // 
            this.m_labelUser.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.m_labelUser.Location = new System.Drawing.Point(3, 60);
            this.m_labelUser.Name = "m_labelUser";
            this.m_labelUser.Size = new System.Drawing.Size(100, 20);
            this.m_labelUser.Text = "User:";
            this.m_labelUser.Visible = false;
            // 
            // m_textUser
            // 
            this.m_textUser.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.m_textUser.Location = new System.Drawing.Point(3, 81);
            this.m_textUser.Name = "m_textUser";
            this.m_textUser.Size = new System.Drawing.Size(234, 26);
            this.m_textUser.TabIndex = 11;
            this.m_textUser.Visible = false;
            // 
            // m_labelPassword
            // 
            this.m_labelPassword.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.m_labelPassword.Location = new System.Drawing.Point(0, 117);
            this.m_labelPassword.Name = "m_labelPassword";
            this.m_labelPassword.Size = new System.Drawing.Size(116, 20);
            this.m_labelPassword.Text = "Password:";
            this.m_labelPassword.Visible = false;
            // 
            // m_textPassword
            // 
            this.m_textPassword.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.m_textPassword.Location = new System.Drawing.Point(3, 138);
            this.m_textPassword.Name = "m_textPassword";
            this.m_textPassword.PasswordChar = '*';
            this.m_textPassword.Size = new System.Drawing.Size(234, 26);
            this.m_textPassword.TabIndex = 13;
            this.m_textPassword.Visible = false;
            // 
            // m_rotate
            // 
            this.m_rotate.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.m_rotate.Location = new System.Drawing.Point(3, 238);
            this.m_rotate.Name = "m_rotate";
            this.m_rotate.Size = new System.Drawing.Size(234, 20);
            this.m_rotate.TabIndex = 20;
            this.m_rotate.Text = "Rotate";
            this.m_rotate.Visible = false;
            // 
            // m_textName
            // 
            this.m_textName.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.m_textName.Location = new System.Drawing.Point(3, 195);
            this.m_textName.Name = "m_textName";
            this.m_textName.Size = new System.Drawing.Size(234, 26);
            this.m_textName.TabIndex = 19;
            this.m_textName.Visible = false;
            // 
            // m_labelName
            // 
            this.m_labelName.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.m_labelName.Location = new System.Drawing.Point(3, 174);
            this.m_labelName.Name = "m_labelName";
            this.m_labelName.Size = new System.Drawing.Size(100, 20);
            this.m_labelName.Text = "Name:";
            this.m_labelName.Visible = false;
            // 
            // m_buttonParams
            // 
            this.m_buttonParams.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.m_buttonParams.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.m_buttonParams.Location = new System.Drawing.Point(124, 233);
            this.m_buttonParams.Name = "m_buttonParams";
            this.m_buttonParams.Size = new System.Drawing.Size(113, 30);
            this.m_buttonParams.TabIndex = 25;
            this.m_buttonParams.Text = "Parameters";
            this.m_buttonParams.Visible = false;
            this.m_buttonParams.Click += new System.EventHandler(this.OnParameters);
            // 
            // AddForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.m_buttonParams);
            this.Controls.Add(this.m_rotate);
            this.Controls.Add(this.m_textName);
            this.Controls.Add(this.m_labelName);
            this.Controls.Add(this.m_textPassword);
            this.Controls.Add(this.m_labelPassword);
            this.Controls.Add(this.m_textUser);
            this.Controls.Add(this.m_labelUser);
            this.Controls.Add(this.m_textboxURL);
            this.Controls.Add(this.m_labelURL);
            this.Menu = this.mainMenu1;
            this.Name = "AddForm";
            this.Text = "Add a Gadget";
            this.ResumeLayout(false);

		}
		#endregion
        #endregion
	}
}
