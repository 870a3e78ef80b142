/*
 * Hosts three design-time editor surfaces for gauge properties. StyleEditorScrollableControl wraps
 * a GaugeStyleEditor and drives its FirstItem from a vertical scrollbar and from the mouse wheel
 * of the top-level window; it forwards the editor's Cancel and DrawImage events as
 * SelectionChanged and SelectionConfirmed. ToolTipDialog edits a text and re-evaluates its macros
 * through IBaseGaugeCoreService on every change to show a preview. It also splices macros picked
 * from a pop-up MacroList into the current selection. ValueFormatDialog fills a grid with standard
 * numeric or date formats, each with a sample rendered from the edited value, and closes the
 * editor service's drop-down as soon as a row is selected.
 */
using System;
using System.Data;
using System.Globalization;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using DravoTec.Designer.Gauge.Services;
using DravoTec.Designer.Gauge;

	internal class	StyleEditorScrollableControl:
		System.Windows.Forms.UserControl
	{

        public event EventHandler		SelectionChanged;

        public event EventHandler		SelectionConfirmed;

		/// <summary>
		/// Created in the constructor and docked to fill panelScrollable; IsModified and
		/// StyleEditor both delegate to it, and the scrollbar moves its FirstItem.
		/// </summary>
		private readonly GaugeStyleEditor					  StyleEditorControl						= null;
		/// <summary>
		/// The element the picker was opened for; OnLoad starts the scroll position at it when the
		/// editor reports it visible.
		/// </summary>
		private readonly NamedItemKey						  FocusedElement;
		private System.Windows.Forms.VScrollBar				  vScrollBar;
		private System.Windows.Forms.Panel					  panelScrollable;
		private System.Windows.Forms.Panel					  panelMain;
		private System.ComponentModel.IContainer			  components								= null;

		/// <summary>
		/// With the usual wheel delta of 120 per notch, integer division gives 120/100 = 1, so one
		/// notch moves one item; a delta of -120 adds 1 and scrolls down. The result is clamped to
		/// the scrollbar range, and setting Value fires vScrollBar_ValueChanged.
		/// </summary>
		private void MouseWheelHandler(object sender, MouseEventArgs e)
		{
			int newValue = this.vScrollBar.Value - e.Delta/100;
			this.vScrollBar.Value = Math.Min(Math.Max(newValue, this.vScrollBar.Minimum), this.vScrollBar.Maximum);
		}

		/// <summary>
		/// Walks the Parent chain recursively and returns the control with no parent, so the wheel
		/// handler hooked in OnLoad receives wheel events sent to the whole top-level window.
		/// </summary>
		private static Control TopParentControl(Control control)
		{
			return control.Parent == null ? control : TopParentControl(control.Parent);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public StyleEditorScrollableControl(NamedItemKey[] styles,
			NamedItemKey element,DesignSite	 gaugeCode,IWindowsFormsEditorService editorService,DravoTec.Designer.Gauge.Services.IStyleEditorAttribute	  attribute)
		{
			// Must run first: panelScrollable and vScrollBar are created here, and the editor is
			// added to the panel below.
			InitializeComponent();

			FocusedElement = element;
			StyleEditorControl = new GaugeStyleEditor( gaugeCode, editorService, attribute);

			this.StyleEditorControl.Dock = DockStyle.Fill;
			this.StyleEditorControl.Cancel			+= new EventHandler(StyleEditorControl_Cancel);
			this.StyleEditorControl.DrawImage		+= new EventHandler(StyleEditorControl_DrawImage);

			this.panelScrollable.Controls.Add(this.StyleEditorControl);

			//Adding Elemnts
			foreach(NamedItemKey styleElement in styles)
			{		
				// Every style is added to the editor in the given order, so its item indices
				// follow the order of the styles array.
				StyleEditorControl.AddElement(styleElement); 		
				// Only the entry that compares equal with == to the focused element also goes
				// through AddFlatList.
				if(styleElement == element)
					StyleEditorControl.AddFlatList(styleElement);
			}
			
		}

		#region IsModified
		/// <summary>
		/// Returns whether the edited styles were modified.
		/// </summary>
		public bool IsModified
		{
			get{return StyleEditorControl.IsModified;}
		}
		#endregion

		/// <summary>
		/// The editor's Cancel event is re-raised as SelectionChanged with this control as sender;
		/// the null check skips raising when nothing is subscribed.
		/// </summary>
		private void  StyleEditorControl_Cancel			(object sender, EventArgs e)
		{
			if(SelectionChanged != null)
				SelectionChanged (this, EventArgs.Empty);
		}
		/// <summary>
		/// The editor's DrawImage event is re-raised as SelectionConfirmed with this control as
		/// sender.
		/// </summary>
		private void  StyleEditorControl_DrawImage		(object sender, EventArgs e)
		{
			if(SelectionConfirmed != null)
				SelectionConfirmed (this, EventArgs.Empty);
		}

		/// <summary>
		/// The hosted style editor.
		/// </summary>
		public GaugeStyleEditor StyleEditor
		{
			get{return StyleEditorControl;}
		}

		/// <summary>
		/// Sets up the scrollbar only when the items are taller than the editor's client area,
		/// otherwise hides it, and then hooks the wheel handler on the topmost ancestor.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
						
			//Set Vertical ScrollBar
			if(this.StyleEditorControl.ItemHeight * this.StyleEditorControl.ItemsCount > this.StyleEditorControl.ClientSize.Height)						
			{
				//Setting Minimum
				this.vScrollBar.Minimum= 0;

				// Setting LargeChange
				int largeChange    = (int)Math.Floor((float)this.StyleEditorControl.ClientSize.Height/(float)this.StyleEditorControl.ItemHeight);	
				// Scrollbar units are items, not pixels. For example, ItemHeight 20 with 30 items
				// needs 600 > 298 pixels, so the bar is shown with Maximum 29, and LargeChange is
				// floor(298 / 20) = 14.
				this.vScrollBar.Maximum = this.StyleEditorControl.ItemsCount - 1;
				this.vScrollBar.SmallChange = 1;
				this.vScrollBar.LargeChange= largeChange;

				//Setting Maximum
				if(StyleEditorControl.IsElementVisible(FocusedElement))
				{
					int visibleCount, firstVisible;
					// GetVisibleElements reports the first visible index for the focused element;
					// it becomes the starting Value, capped at Maximum so the assignment stays in
					// range.
					StyleEditorControl.GetVisibleElements(FocusedElement, out visibleCount, out firstVisible);
					this.vScrollBar.Value = Math.Min(this.vScrollBar.Maximum, firstVisible);				
				}
				else
				{
					// With no visible focused element, the list starts at its first item.
					this.vScrollBar.Value = this.vScrollBar.Minimum;
				}
			}
			else
			{
				//Hide Scrollabr
				this.vScrollBar.Visible = false;
				this.vScrollBar.Maximum = this.vScrollBar.Minimum;
			}

			//Add Handler to Mouse Wheel
			TopParentControl(this).MouseWheel += new MouseEventHandler(MouseWheelHandler);		
		}

		/// <summary>
		/// Every Value change, whether from the bar, the wheel or OnLoad, makes that item index the
		/// editor's first shown item.
		/// </summary>
		private void vScrollBar_ValueChanged(object sender, EventArgs e)
		{
            StyleEditorControl.FirstItem = this.vScrollBar.Value;
		}		

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
		private void InitializeComponent()
		{
			this.panelMain = new System.Windows.Forms.Panel();
			this.vScrollBar = new System.Windows.Forms.VScrollBar();
			this.panelScrollable = new System.Windows.Forms.Panel();
			this.panelMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelMain
			// 
			this.panelMain.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.panelScrollable,
																					this.vScrollBar});
			this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelMain.Location = new System.Drawing.Point(0, 0);
			this.panelMain.Name = "panelMain";
			this.panelMain.Size = new System.Drawing.Size(291, 298);
			this.panelMain.TabIndex = 1;
			// 
			// vScrollBar
			// 
			this.vScrollBar.Dock = System.Windows.Forms.DockStyle.Right;
			this.vScrollBar.Location = new System.Drawing.Point(275, 0);
			this.vScrollBar.Name = "vScrollBar";
			this.vScrollBar.Size = new System.Drawing.Size(16, 298);
			this.vScrollBar.TabIndex = 0;
			this.vScrollBar.ValueChanged += new System.EventHandler(this.vScrollBar_ValueChanged);
			// 
			// panelScrollable
			// 
			this.panelScrollable.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelScrollable.Location = new System.Drawing.Point(0, 0);
			this.panelScrollable.Name = "panelScrollable";
			this.panelScrollable.Size = new System.Drawing.Size(275, 298);
			this.panelScrollable.TabIndex = 0;
			// 
			// StyleEditorScrollabelControl
			// 
			this.CausesValidation = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panelMain});
			this.Name = "StyleEditorScrollabelControl";
			this.Size = new System.Drawing.Size(291, 298);
			this.panelMain.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}

	/// <summary>
	/// Dialog that edits the text of a tooltip.
	/// </summary>
	internal class ToolTipDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBoxText;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Label labelText;
		private System.Windows.Forms.Label labelPreview;
		private System.Windows.Forms.TextBox textBoxPreview;
		private System.Windows.Forms.Panel panelMain;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Design site of the edited tooltip. RefreshPreview gets the core service from it and
		/// evaluates macros against its ContextObject.
		/// </summary>
		private readonly DesignSite		BaseGaugeToolTip	= null;
		/// <summary>
		/// Pop-up macro picker laid over panelMain. It stays hidden until the Insert Macros menu
		/// item is clicked and hides itself again when it loses focus.
		/// </summary>
		private readonly MacroList	ToolTipMacrosView	= null;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ToolTipDialog(DesignSite		baseToolTip)
		{			
			InitializeComponent();

			this.BaseGaugeToolTip = baseToolTip;	

			// The picker is created hidden and parented to panelMain. Its FocusedOut event
			// performs the insertion, so a pick only takes effect once the list loses focus.
			ToolTipMacrosView = new MacroList(baseToolTip);
			ToolTipMacrosView.FocusedOut += new EventHandler(ToolTipMacrosView_InsertMacros);
			ToolTipMacrosView.Visible = false;
			ToolTipMacrosView.Parent = this.panelMain;
			
			// Child index 0 puts the picker at the front of panelMain's z-order, so when shown at
			// (0, 0) it draws over the text boxes.
			this.panelMain.Controls.SetChildIndex(this.ToolTipMacrosView , 0);

			//Insert Macros Button
			MainMenu insertMacrosMenu	= new MainMenu();
			MenuItem insertMenu = new MenuItem("Insert Macros");
			insertMacrosMenu.MenuItems.Add(insertMenu);
			insertMenu.Click += new EventHandler(InsertMacrosClick);
			// The form's main menu carries the single Insert Macros item that opens the picker.
			this.Menu = insertMacrosMenu;
		}

		#region Text

		#region Text field
		/// <summary>
		/// Gets and sets edited text of tooltip.
		/// </summary>
		public string EditedText
		{
			// Setting this changes textBoxText, whose TextChanged handler recomputes the preview.
			get{return this.textBoxText.Text;}
			set{this.textBoxText.Text = value;}
		}
		#endregion

		private void textBox_TextChanged(object sender, System.EventArgs e)
		{
			this.RefreshPreview();		
		}

		#region RefreshPreview
		/// <summary>
		/// Refreshes preview of text field.
		/// </summary>
		private void RefreshPreview()
		{
			// The core service is looked up on each refresh. The evaluated text goes into
			// textBoxPreview, which is disabled and so only displays the result.
			IBaseGaugeCoreService		gaugeService = 
				(IBaseGaugeCoreService)BaseGaugeToolTip.GetService(typeof(IBaseGaugeCoreService));
            this.textBoxPreview.Text = gaugeService.EvaluateMacros(this.textBoxText.Text, BaseGaugeToolTip.ContextObject);
		}
		#endregion
		#endregion

		#region Macros

		#region Macros Insertation
		/// <summary>
		/// Does insert macros when user selected a macros from list.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ToolTipMacrosView_InsertMacros	(object sender, EventArgs e)
		{
			// The picker is hidden and mouse capture taken in InsertMacrosClick is released before
			// the text is rebuilt.
			this.ToolTipMacrosView.Visible = false;
			this.Capture = false;

			//Replace Text
			System.Text.StringBuilder		stringBuilder = new System.Text.StringBuilder();
			// The picked macro replaces the current selection. For example, with text "Value: "
			// and the caret at 7 with no selection, the result is "Value: " + macro + the empty
			// rest of the text.
			stringBuilder.Append(this.textBoxText.Text.Substring(0, this.textBoxText.SelectionStart));
			stringBuilder.Append(this.ToolTipMacrosView.InsertedMacros);
			stringBuilder.Append(this.textBoxText.Text.Substring(this.textBoxText.SelectionStart + this.textBoxText.SelectionLength));
			this.textBoxText.Text = stringBuilder.ToString();

			//Clear Selection and move Cursor to end of Text
			this.textBoxText.Focus();
			// After the rebuild the caret is put at the end of the whole text, not just after the
			// inserted macro.
			this.textBoxText.SelectionLength = 0;
			this.textBoxText.SelectionStart = this.textBoxText.Text.Length;
		}
		#endregion

		#region InsertMacros
		/// <summary>
		/// Calls when "Insert Macros" button clicked.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void InsertMacrosClick(object sender, EventArgs e)
		{
			//To Get Right Macros.
			ToolTipMacrosView.Refresh();
			//To Open edit Text at left conor
			ToolTipMacrosView.Location = new Point(0, 0);
			//Visible
			ToolTipMacrosView.Visible = true;
			// The form takes mouse capture while the picker is open;
			// ToolTipMacrosView_InsertMacros releases it.
			base.Capture = true;
		}
		#endregion
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
		private void InitializeComponent()
		{
			this.textBoxText = new System.Windows.Forms.TextBox();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.labelText = new System.Windows.Forms.Label();
			this.labelPreview = new System.Windows.Forms.Label();
			this.textBoxPreview = new System.Windows.Forms.TextBox();
			this.panelMain = new System.Windows.Forms.Panel();
			this.panelMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBoxText
			// 
			this.textBoxText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxText.Location = new System.Drawing.Point(12, 32);
			this.textBoxText.Name = "textBoxText";
			this.textBoxText.Size = new System.Drawing.Size(361, 20);
			this.textBoxText.TabIndex = 0;
			this.textBoxText.Text = "";
			this.textBoxText.TextChanged += new System.EventHandler(this.textBox_TextChanged);
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point(217, 144);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(75, 23);
			this.buttonOk.TabIndex = 3;
			this.buttonOk.Text = "OK";
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(298, 144);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "Cancel";
			// 
			// labelText
			// 
			this.labelText.AutoSize = true;
			this.labelText.Location = new System.Drawing.Point(9, 7);
			this.labelText.Name = "labelText";
			this.labelText.Size = new System.Drawing.Size(28, 13);
			this.labelText.TabIndex = 5;
			this.labelText.Text = "Text";
			// 
			// labelPreview
			// 
			this.labelPreview.AutoSize = true;
			this.labelPreview.Location = new System.Drawing.Point(9, 69);
			this.labelPreview.Name = "labelPreview";
			this.labelPreview.Size = new System.Drawing.Size(45, 13);
			this.labelPreview.TabIndex = 6;
			this.labelPreview.Text = "Preview";
			// 
			// textBoxPreview
			// 
			this.textBoxPreview.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxPreview.Enabled = false;
			this.textBoxPreview.Location = new System.Drawing.Point(12, 91);
			this.textBoxPreview.Name = "textBoxPreview";
			this.textBoxPreview.Size = new System.Drawing.Size(361, 20);
			this.textBoxPreview.TabIndex = 7;
			this.textBoxPreview.Text = "";
			// 
			// panelMain
			// 
			this.panelMain.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.textBoxText,
																					this.buttonOk,
																					this.buttonCancel,
																					this.labelText,
																					this.labelPreview,
																					this.textBoxPreview});
			this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelMain.Location = new System.Drawing.Point(0, 0);
			this.panelMain.Name = "panelMain";
			this.panelMain.Size = new System.Drawing.Size(385, 179);
			this.panelMain.TabIndex = 10;
			// 
			// ToolTipEditorForm
			// 
			this.ClientSize = new System.Drawing.Size(385, 179);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panelMain});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.Name = "ToolTipEditorForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Edit Text";
			this.panelMain.ResumeLayout(false);
			this.panelMain.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}

	/// <summary>
	/// Drop-down body for a value-format property. The constructor's value decides which format
	/// list is offered, and picking any row closes the drop-down.
	/// </summary>
	internal class ValueFormatDialog : System.Windows.Forms.UserControl
	{

		/// <summary>
		/// One grid row: a format string plus the value and culture used to render its sample.
		/// </summary>
		private class	FormatItem
		{
			private readonly string					Formatter;
			private readonly object					Value;
			private readonly CultureInfo			CurrentCulture;
			
			public FormatItem(string formatter, object value, CultureInfo currentCulture)
			{
				CurrentCulture= currentCulture;
				Value		= value;
				Formatter	= formatter;
			}

			public string Format
			{
				get 
				{
					return Formatter;
				}
			}

			public string Sample
			{
				get
				{
					// Builds a composite format around the format string and renders the value
					// with the stored culture. For example, "N" with 1234.5 in en-US gives
					// "1,234.50".
					return string.Format(CurrentCulture, "{0:" + Format + "}", Value);
				}
			}

			/// <summary>
			/// An item equals either another item or a plain string with the same format, so a bare
			/// format string can be matched against a row's item; GetHashCode uses the same Format
			/// so hashing agrees.
			/// </summary>
			public override bool Equals(object obj)
			{
				if(obj is string)
					return (Format.Equals(obj));
				else if(obj is FormatItem)
					return Format.Equals(((FormatItem)obj).Format);
				return false;
			}

			public override int GetHashCode()
			{
				return Format.GetHashCode();
			}

			/// <summary>
			/// Shows the format followed by its sample, for example "N (1,234.50)".
			/// </summary>
			public override string ToString()
			{
				return string.Format("{0} ({1})", Format, Sample);
			}

		}

		/// <summary>
		/// Candidate formats, filled once by the static constructor and shared by every instance:
		/// StandardFormatDateTime for DateTime values, StandardFormatNumerical for numeric values.
		/// </summary>
		private static readonly string[] StandardFormatDateTime;
		private static readonly string[] StandardFormatNumerical;

		static ValueFormatDialog()
		{
			StandardFormatDateTime		= new string[]
			{
				"d", "D", "f", "F", "g", "G", "m", "r", "s", "t", "T", "u", "U", "y",
				"dddd, MMMM dd yyyy", "dddd, MMMM dd", "M/yy", "dd-MM-yy"
			};

			StandardFormatNumerical		= new string[]
			{
				"###,###.0", "C", "E", "P", "N", "F"	
			};
		}

		#region Constants
		/// <summary>
		/// Used only to close the drop-down once a row is selected.
		/// </summary>
		private readonly IWindowsFormsEditorService EditorService;

		/// <summary>
		/// Grid showing the format table, created in the constructor rather than in
		/// InitializeComponent.
		/// </summary>
		private readonly SortableDataGrid view;

		private System.ComponentModel.IContainer components = null;
		
		private System.Windows.Forms.ToolTip tipService;
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor.
		/// </summary>
		public ValueFormatDialog	(object value, CultureInfo cultureInfo, IWindowsFormsEditorService edSvc)
		{
			InitializeComponent();	
			EditorService		= edSvc;
			DataTable			table = new DataTable("Format");

			// The MetaData column stores the FormatItem itself; Type and Sample hold its format
			// string and rendered sample for display.
			DataColumn			column = new DataColumn("MetaData");
			column.DataType	= typeof(FormatItem);
			DataColumn			column1 = new DataColumn("Type");
			column1.DataType	= typeof(System.String);
			DataColumn			column2 = new DataColumn("Sample");
			column2.DataType	= typeof(System.String);
			
			table.Columns.AddRange(new DataColumn[]{column, column1, column2});
			
			string[]		formatterArr = new string[]{};
			// Numeric types get the numeric formats and DateTime gets the date formats; any other
			// type throws InvalidOperationException, and a null value throws
			// NullReferenceException at GetType.
			if(GaugeDesignerHelpers.IsNumericType(value.GetType()))
				formatterArr = StandardFormatNumerical;
			else if(value is DateTime)
				formatterArr = StandardFormatDateTime;
			else throw new InvalidOperationException(string.Format("The type of the value is not valid. Type: {0}", value.GetType()));
			
			foreach(string formatter in formatterArr)
			{
				FormatItem		 format = new FormatItem(formatter, value, cultureInfo);
				// Each row holds the item, its format string and its sample, in column order.
				table.Rows.Add(new object[]{format, format.Format, format.Sample});
			}

			this.view						= new SortableDataGrid();
			this.view.Dock					= DockStyle.Fill;
			this.Controls.Add(this.view);			

			// The grid is told which column holds the metadata that GetMetaData and
			// SelectByMetaData work with.
			this.view.BindTableWithMetaData(table, column);
			this.view.SetEditAllowed(false);
			this.view.SetAllowEditing(true);
			// Any selection change, including one made through SelectedFormat's setter, closes the
			// drop-down.
			this.view.AddSelectionChanged(new EventHandler(ButtonClicked));
			// Keeps the current width and sets the height to what the grid reports, so the
			// drop-down fits its rows.
			this.ClientSize							= new System.Drawing.Size(this.ClientSize.Width,
				this.view.GetGridHeight());
		}
		#endregion

		#region SelectedExprtssion

		#region Gets and sets value in combobox
		/// <summary>
		/// Gets and sets the selected format.
		/// </summary>
		public string SelectedFormat
		{
			get
			{
				// Casts the selected row's metadata back to FormatItem and returns its format
				// string.
				FormatItem format = (FormatItem)this.view.GetMetaData();
				return format.Format;
			}
			
			set 
			{
				// Passes a bare string; FormatItem.Equals accepts strings, so a row's item can
				// match it.
				this.view.SelectByMetaData(value);
			}
		}
		#endregion

		/// <summary>
		/// Closes the drop-down through the editor service.
		/// </summary>
		private void ButtonClicked(object sender, EventArgs e)
		{
			this.EditorService.CloseDropDown();
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components holds tipService, so disposing it also disposes the tooltip.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            this.tipService = new ToolTip(this.components);
			this.SuspendLayout();
			// 
			// ValueFormatEditorControl
			// 
			this.Name = "ValueFormatEditorControl";
			this.Size = new System.Drawing.Size(247, 171);
			this.ResumeLayout(false);
		}

	}
