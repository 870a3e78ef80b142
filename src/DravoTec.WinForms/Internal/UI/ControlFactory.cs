/*
 * Shows a fixed-size modal dialog whose tabbed pages edit one object, and supplies static helpers
 * that build Windows Forms controls from a resource lookup. ShowSettings builds the dialog from a
 * tab collection, and the constructor binds each page to the object. The tab control's selection
 * handler records which pages the user has opened. Ok and Apply validate and then apply only the
 * opened pages, then notify a Chart target; Cancel just closes. Each Create helper first moves the
 * shared ResourceLookup to the control's scope, copies the entries that exist onto the new
 * control, and rescales it for the screen DPI.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Text;
using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;


namespace DravoTec.WinForms.Internal.UI
{
	/// <summary>
	/// Besides serving as the dialog, its static members build controls from a ResourceLookup
	/// without needing any dialog instance.
	/// </summary>
	internal sealed class ControlFactory : Form
	{
		private Button m_btnOk;
		private Button m_btnCancel;
		private Button m_btnApply;
		private TabControl m_tabPages;
		private IContainer components = null;

		/// <summary>
		/// One flag per page, parallel to m_tabs by index; only pages flagged here are validated
		/// and applied.
		/// </summary>
		private bool [] m_tabViewed;
		private object m_obj;
        private IUIObject m_parentUIObject;
		private EditorTabPage[] m_tabs;
        /// <summary>
        /// Handed to ResourceLookup when the dialog's own buttons and tab control are built, so it
        /// must be assigned before InitializeComponentEx runs.
        /// </summary>
        private ResourceSet m_uiTextManager;
        /// <summary>
        /// Index of the tab selected when the dialog opens; it is assigned only in the constructor.
        /// </summary>
        private int m_iActiveTab = 0;

		/// <summary>
		/// iInitialTab must be a valid index into the pages returned by GetUITabs, otherwise the
		/// m_tabViewed access throws IndexOutOfRangeException. Every page is added to the tab
		/// control and bound to obj before the initial selection is made.
		/// </summary>
		public ControlFactory(object obj, IUIObject parentUIObject, UITabPagesCollection tabs, ResourceSet uiTextManager, int iInitialTab)
		{
            m_uiTextManager = uiTextManager;

			// Builds the buttons and tab control from m_uiTextManager, which is why that field is
			// assigned first.
			InitializeComponentEx();
			// Set after InitializeComponentEx, so it replaces any AutoScaleBaseSize value that
			// ApplyFormProperties copied from the resources.
			this.AutoScaleDimensions = new System.Drawing.SizeF(96, 96);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;

			m_tabs = tabs.GetUITabs(this);
			m_tabViewed = new bool[m_tabs.Length];
			m_obj = obj;
            m_parentUIObject = parentUIObject;
			foreach (EditorTabPage page in m_tabs) 
			{
				m_tabPages.Controls.Add(page);
				page.Bind(m_obj, m_parentUIObject, this);
			}
			// Marked before SelectedIndex is set, so the selection handler finds this tab already
			// viewed and does not bind it again.
			m_tabViewed[iInitialTab] = true; // initial tab is always active
			m_iActiveTab = iInitialTab;
			m_tabPages.SelectedIndex = m_iActiveTab;
			// disable maximise/minimise as we don't want dialog like this user resizable
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here; the child controls are released by
			// base.Dispose through the Controls collection.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponentEx()
		{
            // One lookup is shared by all four Create calls. Each call changes its scope before
            // reading, so every read applies to the control created last.
            ResourceLookup resources = new ResourceLookup(m_uiTextManager, typeof(ControlFactory));
			this.SuspendLayout();
			// 
			// btnOk
			// 
            m_btnOk = CreateButton(resources, "btnOk");
            // 
			// btnCancel
			// 
            m_btnCancel = CreateButton(resources, "btnCancel");
            // 
			// btnApply
			// 
            m_btnApply = CreateButton(resources, "btnApply");
			// 
			// TabPages
			// 
            m_tabPages = CreateTabControl(resources, "tabPages");

            // Handlers are attached only after all controls exist, so the tab handler can safely
            // run once SelectedIndex changes in the constructor.
            this.m_btnOk.Click += new System.EventHandler(this.btnOk_Click);
			this.m_btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.m_btnApply.Click += new System.EventHandler(this.btnApply_Click);
			this.m_tabPages.SelectedIndexChanged +=new System.EventHandler(this.m_tabPages_SelectedIndexChanged);
            // Reads the form's own entries under the $this scope, after the control scopes above.
            ApplyFormProperties(resources, this); 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.m_btnCancel,
            this.m_btnOk,
            this.m_btnApply,
            this.m_tabPages});
			// 
			// ControlFactory
			//
			this.MaximizeBox = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The resource set the dialog reads its texts from; the pages use it too.
		/// </summary>
		internal ResourceSet UITextManager
		{
			get { return m_uiTextManager; }
		}

		#region public static 

		/// <summary>
		/// Returns false without showing anything when tabs is not a UITabPagesCollection.
		/// Otherwise it shows the dialog modally, disposes it, and returns true only when
		/// ShowDialog reports DialogResult.OK.
		/// </summary>
		internal static bool ShowSettings(object tabs, object obj, IUIObject parentUIObject, int iInitialTab, ResourceSet uiTextManager)
		{
			UITabPagesCollection pages = tabs as UITabPagesCollection;
			if (pages == null)
				return false;

			// create editor window
			ControlFactory ed = new ControlFactory(obj, parentUIObject, pages, uiTextManager, iInitialTab);
			bool res = ed.ShowDialog() == DialogResult.OK;
			ed.Dispose();
			return res; 
		}

		#endregion

		#region public override 

		/// <summary>
		/// Runs the selection handler once at load, so the page selected at that moment is marked
		/// viewed and bound if it was not already. The null sender and args are never read.
		/// </summary>
		override protected void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			m_tabPages_SelectedIndexChanged(null, null);
		}
		#endregion
	
		#region private 
		/// <summary>
		/// Binds a page the first time it is selected and marks it viewed; later selections of the
		/// same page change nothing, so its edits are kept. Example: with three pages and initial
		/// tab 0, selecting tab 2 binds page 2 and sets m_tabViewed[2]; selecting it again does
		/// nothing.
		/// </summary>
		private void m_tabPages_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// mark currently selected tab as active
			int iNewActiveTab = m_tabPages.SelectedIndex;
			if (!m_tabViewed[iNewActiveTab])
			{
				m_tabViewed[iNewActiveTab] = true;
                m_tabs[iNewActiveTab].Bind(m_obj, m_parentUIObject, this);
			}
		}

		/// <summary>
		/// Returns true when every change was applied and accepted. Pages that were never opened
		/// are skipped in both passes.
		/// </summary>
		private bool ApplyChanges()
		{
			int count = m_tabs.Length;
			// All opened pages are validated before any is applied, so one invalid page leaves
			// every page unapplied and makes the method return false.
			for (int i = 0; i < count; i++)
			{
				if (m_tabViewed[i] && !m_tabs[i].IsValid())
					return false;
			}
			for (int i = 0; i < count; i++)
			{
				if (m_tabViewed[i])
					m_tabs[i].Apply();
			}
			// For a Chart target, command 29696 is sent with the parent object as its hit-test
			// element; m_parentUIObject must be null or an IHitTestElement, or the cast throws. If
			// a handler marks the command Handled, the method returns false and RaiseChangedByUser
			// is skipped, though the pages are already applied. Non-chart objects return true.
			Chart chart = m_obj as Chart;
			if (chart != null)
			{
				CommandUIEventArgs args = new CommandUIEventArgs(29696, m_parentUIObject);
				chart.OnInternalCommand(args);
				if (args.Handled)
					return false;
				chart.RaiseChangedByUser();
			}
			return true;
		}

		/// <summary>
		/// Closes only when ApplyChanges succeeds, so an invalid page or a handled chart command
		/// keeps the dialog open.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			if (ApplyChanges())
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		/// <summary>
		/// The result is ignored and the dialog stays open either way; changes applied here remain
		/// even if Cancel is pressed later.
		/// </summary>
		private void btnApply_Click(object sender, System.EventArgs e)
		{
			ApplyChanges();
		}

		/// <summary>
		/// Closes without applying anything; changes already applied through Apply are not
		/// reverted.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		#endregion

		/// <summary>
		/// Copies the $this entries onto a form, first the shared control properties and then the
		/// form-only ones. A null from ApplyResource leaves the form's current value. A non-null
		/// value must have the cast type, or the cast throws.
		/// </summary>
		static internal void ApplyFormProperties(ResourceLookup resources, Form form)
		{
			resources.ChangeScope("$this");
			ApplyControlProperties(resources, form);
			object value = resources.ApplyResource("AutoScaleBaseSize");
			if (value != null)
				form.AutoScaleDimensions = (Size)value;
			value = resources.ApplyResource("AutoScroll");
			if (value != null)
				form.AutoScroll = (bool)value;
			value = resources.ApplyResource("AutoScrollMargin");
			if (value != null)
				form.AutoScrollMargin = (Size)value;
			value = resources.ApplyResource("AutoScrollMinSize");
			if (value != null)
				form.AutoScrollMinSize = (Size)value;
			value = resources.ApplyResource("BackgroundImage");
			if (value != null)
				form.BackgroundImage = (Image)value;
			value = resources.ApplyResource("ClientSize");
			if (value != null)
				form.ClientSize = (Size)value;
			value = resources.ApplyResource("Icon");
			if (value != null)
				form.Icon = (Icon)value;
			value = resources.ApplyResource("MaximumSize");
			if (value != null)
				form.MaximumSize = (Size)value;
			value = resources.ApplyResource("MinimumSize");
			if (value != null)
				form.MinimumSize = (Size)value;
			value = resources.ApplyResource("StartPosition");
			if (value != null)
				form.StartPosition = (FormStartPosition)value;
		}

		/// <summary>
		/// Expects the caller to have set the lookup's scope already. AccessibleName and
		/// AccessibleDescription are assigned even when the lookup returns null, while Text is kept
		/// unless a string is found. The control's Name comes from the lookup's FindName.
		/// </summary>
		static internal void ApplyControlProperties(ResourceLookup resources, Control control) 
		{
			object value = resources.ApplyResource("Location");
			if (value != null)
				control.Location = (Point)value;
			value = resources.ApplyResource("Size");
			if (value != null)
				control.Size = (Size)value;
			value = resources.ApplyResource("TabIndex");
			if (value != null)
				control.TabIndex = (int)value;
			control.AccessibleDescription = resources.ApplyString("AccessibleDescription");
			control.AccessibleName = resources.ApplyString("AccessibleName");
			string text = resources.ApplyString("Text");
			if (text != null)
				control.Text = text;
			value = resources.ApplyResource("Anchor");
			if (value != null)
				control.Anchor = (AnchorStyles)value;
			value = resources.ApplyResource("Cursor");
			if (value != null)
				control.Cursor = (Cursor)value;
			value = resources.ApplyResource("Dock");
			if (value != null)
				control.Dock = (DockStyle)value;
			value = resources.ApplyResource("Enabled");
			if (value != null)
				control.Enabled = (bool)value;
			value = resources.ApplyResource("Font");
			if (value != null)
				control.Font = (Font)value;
			value = resources.ApplyResource("ImeMode");
			if (value != null)
				control.ImeMode = (ImeMode)value;
			value = resources.ApplyResource("RightToLeft");
			if (value != null)
				control.RightToLeft = (RightToLeft)value;
			value = resources.ApplyResource("Visible");
			if (value != null)
				control.Visible = (bool)value;
			string controlName = resources.FindName;
			control.Name = controlName; 
			
			// after setting size update scale
			if (ScaleInfoBase.ScreenDpi != 96)
			{
				// Dividing by 96.0 keeps the fraction: 120 DPI gives 1.25, not 1.
				float scaleFactor = (float)(ScaleInfoBase.ScreenDpi / 96.0);
				control.Scale(new SizeF(scaleFactor, scaleFactor));
			}
		}

		/// <summary>
		/// Children are added between SuspendLayout and ResumeLayout so the group lays them out
		/// once. TabStop is forced off after the resources are read.
		/// </summary>
		static internal GroupBox CreateGroupBox(ResourceLookup resources, string resName, params Control[] children)
		{
			GroupBox control = new GroupBox();
			resources.ChangeScope(resName);
			ApplyControlProperties(resources, control);
			object value = resources.ApplyResource("BackgroundImage");
			if (value != null)
				control.BackgroundImage = (Image)value;
			control.TabStop = false;
			control.SuspendLayout();
			control.Controls.AddRange(children);
			control.ResumeLayout();
			return control;
		}

		static internal Label CreateLabel(ResourceLookup resources, string resName)
		{
			Label control = new Label();
			resources.ChangeScope(resName);
			// AutoSize is applied before the shared properties, so Size and the DPI scaling are
			// set with it already in effect.
			object value = resources.ApplyResource("AutoSize");
			if (value != null)
				control.AutoSize = (bool)value;
			ApplyControlProperties(resources, control); 
			value = resources.ApplyResource("Image");
			if (value != null)
				control.Image = (Image)value;
			value = resources.ApplyResource("ImageAlign");
			if (value != null)
				control.ImageAlign = (ContentAlignment)value;
			value = resources.ApplyResource("ImageIndex");
			if (value != null)
				control.ImageIndex = (int)value;
			value = resources.ApplyResource("TextAlign");
			if (value != null)
				control.TextAlign = (ContentAlignment)value;
			return control;
		}

		/// <summary>
		/// Reads the shared control properties, then the button-only image, style and alignment
		/// entries.
		/// </summary>
		static internal Button CreateButton(ResourceLookup resources, string resName)
		{
			Button control = new Button();
			resources.ChangeScope(resName);
			ApplyControlProperties(resources, control);
			object value = resources.ApplyResource("BackgroundImage");
			if (value != null)
				control.BackgroundImage = (Image)value;
			value = resources.ApplyResource("FlatStyle");
			if (value != null)
				control.FlatStyle = (FlatStyle)value;
			value = resources.ApplyResource("Image");
			if (value != null)
				control.Image = (Image)value;
			value = resources.ApplyResource("ImageAlign");
			if (value != null)
				control.ImageAlign = (ContentAlignment)value;
			value = resources.ApplyResource("ImageIndex");
			if (value != null)
				control.ImageIndex = (int)value;
			value = resources.ApplyResource("TextAlign");
			if (value != null)
				control.TextAlign = (ContentAlignment)value;
			return control;
		}

		/// <summary>
		/// A SelectedIndex entry is read here, but the dialog constructor later sets SelectedIndex
		/// to the initial tab, and that value wins.
		/// </summary>
		static private TabControl CreateTabControl(ResourceLookup resources, string resName)
		{
			TabControl control = new TabControl();
			resources.ChangeScope(resName);
			ApplyControlProperties(resources, control);
			object value = resources.ApplyResource("Alignment");
			if (value != null)
				control.Alignment = (TabAlignment)value;
			value = resources.ApplyResource("Appearance");
			if (value != null)
				control.Appearance = (TabAppearance)value;
			value = resources.ApplyResource("BackgroundImage");
			if (value != null)
				control.BackgroundImage = (Image)value;
			value = resources.ApplyResource("ItemSize");
			if (value != null)
				control.ItemSize = (Size)value;
			value = resources.ApplyResource("Padding");
			if (value != null)
				control.Padding = (Point)value;
			value = resources.ApplyResource("SelectedIndex");
			if (value != null)
				control.SelectedIndex = (int)value;
			value = resources.ApplyResource("ShowToolTips");
			if (value != null)
				control.ShowToolTips = (bool)value;
			return control;
		}

		/// <summary>
		/// Shared by CreateComboBox and CreateCommandComboBox, so both kinds read the same entries
		/// in the same order.
		/// </summary>
		static private void InitializeComboBoxResources(ComboBox ctrl, ResourceLookup res, string resName)
		{
			res.ChangeScope(resName);
			ApplyControlProperties(res, ctrl); 
			object value = res.ApplyResource("BackgroundImage");
			if (value != null)
				ctrl.BackgroundImage = (Image)value;
			value = res.ApplyResource("IntegralHeight");
			if (value != null)
				ctrl.IntegralHeight = (bool)value;
			value = res.ApplyResource("MaxLength");
			if (value != null)
				ctrl.MaxLength = (int)value;
			value = res.ApplyResource("ItemHeight");
			// ItemHeight is converted from logical units with LogicalToScreen instead of being
			// used as stored.
			if (value != null)
				ctrl.ItemHeight = ScaleInfoBase.LogicalToScreen((int)value); // may have different DPI for current system
			value = res.ApplyResource("MaxDropDownItems");
			if (value != null)
				ctrl.MaxDropDownItems = (int)value;
			// Set after the resources, so no resource entry can make the list editable; the user
			// can only pick existing items.
			ctrl.DropDownStyle = ComboBoxStyle.DropDownList;
		}

		static internal ComboBox CreateComboBox(ResourceLookup res, string resName)
		{
			ComboBox combo = new ComboBox();
			InitializeComboBoxResources(combo, res, resName);
			return combo;
		}

		/// <summary>
		/// Items are filled only after the resources are applied, using the get, set and enum
		/// command numbers given by the caller.
		/// </summary>
		static internal CommandComboBox CreateCommandComboBox(ResourceLookup res, string resName, CommandCollection collection, int cmdGet, int cmdSet, int cmdEnum)
		{
			CommandComboBox combo = new CommandComboBox(collection);
			InitializeComboBoxResources(combo, res, resName);
			combo.PopulateItems(cmdGet, cmdSet, cmdEnum);
			return combo;
		}

		/// <summary>
		/// Reads only the shared control properties; no combo-specific entries are applied.
		/// </summary>
		static internal CommandDropDown CreateCommandEditor(ResourceLookup res, string resName, CommandCollection collection, int cmdGet, int cmdSet)
		{
			CommandDropDown combo = new CommandDropDown(collection, cmdGet, cmdSet);
			res.ChangeScope(resName);
			ApplyControlProperties(res, combo);
			return combo;

		}

		/// <summary>
		/// Item texts come from applicationResources under keys made of enumName plus a counter
		/// from 0, and the first missing key ends the list. Example: with enumName "Style" and keys
		/// Style0 and Style1 present but Style2 absent, two items are added. A missing Style0 gives
		/// an empty list, and any gap hides the keys after it.
		/// </summary>
		static internal ComboBox CreateItemComboBox(ResourceLookup res, string resName, System.Resources.ResourceSet applicationResources, string enumName)
		{
			ComboBox combo = CreateComboBox(res, resName);
			ComboBox.ObjectCollection items = combo.Items;
			StringBuilder sb = new StringBuilder(enumName);
			int sbLength = enumName.Length;
			int counter = 0;
			for (;;counter++) 
			{
				// Truncating back to the prefix lets one builder produce every key in turn.
				sb.Length = sbLength;
				sb.Append(counter);
				string itemValue = applicationResources.GetString(sb.ToString());
				if (itemValue == null)
					break;
				items.Add(itemValue);
			}
			return combo;
		}

		/// <summary>
		/// Same pattern as CreateButton, plus the CheckAlign and Appearance entries.
		/// </summary>
		static internal CheckBox CreateCheckBox(ResourceLookup res, string resName)
		{
			CheckBox checkbox = new CheckBox();
			res.ChangeScope(resName);
			ApplyControlProperties(res, checkbox);
			object value = res.ApplyResource("Appearance");
			if (value != null)
				checkbox.Appearance = (Appearance)value;
			value = res.ApplyResource("BackgroundImage");
			if (value != null)
				checkbox.BackgroundImage = (Image)value;
			value = res.ApplyResource("CheckAlign");
			if (value != null)
				checkbox.CheckAlign = (ContentAlignment)value;
			value = res.ApplyResource("FlatStyle");
			if (value != null)
				checkbox.FlatStyle = (FlatStyle)value;
			value = res.ApplyResource("Image");
			if (value != null)
				checkbox.Image = (Image)value;
			value = res.ApplyResource("ImageAlign");
			if (value != null)
				checkbox.ImageAlign = (ContentAlignment)value;
			value = res.ApplyResource("ImageIndex");
			if (value != null)
				checkbox.ImageIndex = (int)value;
			value = res.ApplyResource("TextAlign");
			if (value != null)
				checkbox.TextAlign = (ContentAlignment)value;
			return checkbox;
		}

		/// <summary>
		/// Reads the same entries as CreateCheckBox, in the same order.
		/// </summary>
		static internal RadioButton CreateRadioButton(ResourceLookup res, string resName)
		{
			RadioButton radio = new RadioButton();
			res.ChangeScope(resName);
			ApplyControlProperties(res, radio);
			object value = res.ApplyResource("Appearance");
			if (value != null)
				radio.Appearance = (Appearance)value;
			value = res.ApplyResource("BackgroundImage");
			if (value != null)
				radio.BackgroundImage = (Image)value;
			value = res.ApplyResource("CheckAlign");
			if (value != null)
				radio.CheckAlign = (ContentAlignment)value;
			value = res.ApplyResource("FlatStyle");
			if (value != null)
				radio.FlatStyle = (FlatStyle)value;
			value = res.ApplyResource("Image");
			if (value != null)
				radio.Image = (Image)value;
			value = res.ApplyResource("ImageAlign");
			if (value != null)
				radio.ImageAlign = (ContentAlignment)value;
			value = res.ApplyResource("ImageIndex");
			if (value != null)
				radio.ImageIndex = (int)value;
			value = res.ApplyResource("TextAlign");
			if (value != null)
				radio.TextAlign = (ContentAlignment)value;
			return radio;
		}

		static internal TextBox CreateTextBox(ResourceLookup res, string resName)
		{
			TextBox textBox = new TextBox();
			res.ChangeScope(resName);
			// AutoSize is read before the shared properties, as in CreateLabel, so the Size entry
			// and scaling are applied after it.
			object value = res.ApplyResource("AutoSize");
			if (value != null)
				textBox.AutoSize = (bool)value;
			ApplyControlProperties(res, textBox);
			value = res.ApplyResource("BackgroundImage");
			if (value != null)
				textBox.BackgroundImage = (Image)value;
			value = res.ApplyResource("TextAlign");
			if (value != null)
				textBox.TextAlign = (HorizontalAlignment)value;
			value = res.ApplyResource("MaxLength");
			if (value != null)
				textBox.MaxLength = (int)value;
			value = res.ApplyResource("Multiline");
			if (value != null)
				textBox.Multiline = (bool)value;
			value = res.ApplyResource("PasswordChar");
			// PasswordChar must be stored as a char; any other boxed type makes the unboxing cast
			// throw.
			if (value != null)
				textBox.PasswordChar = (char)value;
			value = res.ApplyResource("ScrollBars");
			if (value != null)
				textBox.ScrollBars = (ScrollBars)value;
			value = res.ApplyResource("WordWrap");
			if (value != null)
				textBox.WordWrap = (bool)value;
			return textBox;
		}

		/// <summary>
		/// Scroll settings are read after the shared properties, so they are applied to the
		/// already-scaled panel.
		/// </summary>
		static internal Panel CreatePanel(ResourceLookup res, string resName)
		{
			Panel panel = new Panel();
			res.ChangeScope(resName);
			ApplyControlProperties(res, panel); 
			object value = res.ApplyResource("AutoScroll");
			if (value != null)
				panel.AutoScroll = (bool)value;
			value = res.ApplyResource("AutoScrollMargin");
			if (value != null)
				panel.AutoScrollMargin = (Size)value;
			value = res.ApplyResource("AutoScrollMinSize");
			if (value != null)
				panel.AutoScrollMinSize = (Size)value;
			value = res.ApplyResource("BackgroundImage");
			if (value != null)
				panel.BackgroundImage = (Image)value;
			return panel;
		}

		/// <summary>
		/// Only alignment and separator entries are read; Minimum, Maximum and Value keep their
		/// defaults.
		/// </summary>
		static internal NumericUpDown CreateNumericUpDown(ResourceLookup res, string resName)
		{
			NumericUpDown numUpDown = new NumericUpDown();
			res.ChangeScope(resName);
			ApplyControlProperties(res, numUpDown);
			object value = res.ApplyResource("TextAlign");
			if (value != null)
				numUpDown.TextAlign = (HorizontalAlignment)value;
			value = res.ApplyResource("ThousandsSeparator");
			if (value != null)
				numUpDown.ThousandsSeparator = (bool)value;
			value = res.ApplyResource("UpDownAlign");
			if (value != null)
				numUpDown.UpDownAlign = (LeftRightAlignment)value;
			return numUpDown;
		}

		static internal PictureBox CreatePictureBox(ResourceLookup res, string resName)
		{
			PictureBox picBox = new PictureBox();
			res.ChangeScope(resName);
			ApplyControlProperties(res, picBox); 
			object value = res.ApplyResource("BackgroundImage");
			if (value != null)
				picBox.BackgroundImage = (Image)value;
			value = res.ApplyResource("Image");
			if (value != null)
				picBox.Image = (Image)value;
			value = res.ApplyResource("SizeMode");
			if (value != null)
				picBox.SizeMode = (PictureBoxSizeMode)value;
			// TabStop is forced off after the resources are applied, so no entry can enable it.
			picBox.TabStop = false;
			return picBox;
		}
	}
}
