namespace ValnoVo.Configuration
{
	using System;
	using System.Resources;
	using System.Reflection;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.ComponentModel.Design;
	using ValnoVo.Data;

	/// <summary>
	/// The control class of the TaskPane designer.
	/// </summary>
	internal class TaskPane : UserControl
	{
		#region Fields
		private const int MinWidth = 423;
		private const int MinHeight = 343;
		internal const int ImageTopOffset = 7;
		internal const int ImageLeftOffset = 9;
		private DesignerActionItemCollection myActions;
		private DesignerActionListCollection myLists;
		private ColorScheme myColors;
		private bool myOverTasks, myCollapsed = true;
		private Control myProps;
		private GradientPropertyPanel myGrid;
		private bool myBusy;
		private ObjectType myObjectType;
		private Point myInnerLocation;
		private Size myInnerSize, myInnerLargeSize, myInnerWideSize;
		private System.Drawing.Rectangle myBounds;
		private int mySeperation;
		private ConfigHost myHost;

		/// <summary>
		/// The container.
		/// </summary>
		private IContainer components = null;
		private bool myFirstClick = true;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the taskpane.
		/// </summary>
		public TaskPane()
		{
			this.myCollapsed = true;
			// Any setting other than blue or brown, including a missing one, falls back to the
			// blue scheme.
			string scheme = AppHelpers.ReadUserSettingOrNull("ColorScheme", "blue");
			if (string.Compare(scheme, "blue", true) == 0)
				this.myColors = new BlueColorScheme();
			else if (string.Compare(scheme, "brown", true) == 0)
				this.myColors = new BrownColorScheme();
			else
				this.myColors = new BlueColorScheme();

			// Painting is done entirely in OnPaint, so double buffering and redraw on resize keep
			// the gradient from flickering or smearing.
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			this.InitializeComponent();

			// Layout values are fixed in design units and scaled to the screen DPI once here, so
			// later code uses these cached sizes instead of raw numbers.
			Graphics g = this.CreateGraphics();
			DPIAwarePaint paint = new DPIAwarePaint(g);
			this.myInnerLocation = paint.TransformToPoint(10, 27);
			this.myInnerSize = paint.TransformToSize(274, 200);
			this.myInnerWideSize = paint.TransformToSize(274, 423);
			this.myInnerLargeSize = paint.TransformToSize(274, 343);
			this.myBounds = paint.TransformToRectangle(9, 6, 275, 20);
			// Splits the header strip into its wizard and advanced halves; clicks left of this
			// point select the wizard view.
			this.mySeperation = (int)paint.TransformX(145);
			g.Dispose();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the host of this pane.
		/// </summary>
		public ConfigHost Host
		{
			get
			{
				return myHost;
			}
			set
			{
				myHost = value;
			}
		}

		/// <summary>
		/// Gets the currently displayed control.
		/// </summary>
		public Control CurrentPanel
		{
			get { return this.myProps; }
		}
		#endregion

		/// <summary>
		/// Sets up the designer.
		/// </summary>
		/// <param name="grid">The property grid reference.</param>
		public void ShowPropertyGrid(PropertyGrid grid)
		{
			// The grid is created hidden and only shown when the pane leaves wizard mode.
			this.myGrid = new GradientPropertyPanel(this.myColors, grid);
			this.myGrid.Location = this.myInnerLocation;
			this.myGrid.Size = this.myInnerSize;
			this.myGrid.Anchor = AnchorStyles.Left | AnchorStyles.Top;
			this.myGrid.Visible = false;
			this.Controls.Add(this.myGrid);
		}

		/// <summary>
		/// Sets the client element.
		/// </summary>
		/// <param name="control">The Control.</param>
		/// <param name="type">The object type.</param>
		public void SetCurrentPanel(Control control, ObjectType type)
		{
			Control previous = this.myProps;
			this.myProps = control;
			this.myObjectType = type;

			this.myProps.Location = this.myInnerLocation;
			// Gauges get the taller inner area; charts and maps use the large size.
			if (type == ObjectType.Gauge)
				this.myProps.Size = this.myInnerWideSize;
			else
				this.myProps.Size = this.myInnerLargeSize;
			this.myProps.Anchor = AnchorStyles.Left | AnchorStyles.Top;
			// The old panel is removed and the new one added inside one layout suspension so the
			// pane lays out once.
			this.SuspendLayout();
			Control.ControlCollection controls = this.Controls;
			if (previous != null)
			{
				try
				{
					controls.Remove(previous);
					// Exceptions here are swallowed, so a failing check box refresh never stops
					// the new panel from being added.
					this.RefreshCheckBoxes();
				}
				catch { }
				// Wizard panels are created by this pane, so a replaced one is released here,
				// after any event raised by its own controls has finished.
				if (previous is WizardPanel && previous != this.myProps)
				{
					if (this.IsHandleCreated)
						this.BeginInvoke(new MethodInvoker(previous.Dispose));
					else
						previous.Dispose();
				}
			}

			controls.Add(this.myProps);
			this.ResumeLayout();
		}

		/// <summary>
		/// Adds the wizard user control.
		/// </summary>
		/// <param name="hasWizard">If true the wizard link label is shown.</param>
		/// <param name="lists">The action lists.</param>
		/// <param name="type">The object type.</param>
		public void BuildWizardPanel(bool hasWizard, DesignerActionListCollection lists, ObjectType type)
		{
			LinkLabelLinkClickedEventHandler linkClick = new LinkLabelLinkClickedEventHandler(this.HandleLinkChanged);
			EventHandler checkChanged = new EventHandler(this.HandleCheckChanged);
			this.myLists = lists;
			// With no action lists, the actions from any earlier call stay in use.
			if (this.myLists != null)
				this.myActions = lists[0].GetSortedActionItems();

			WizardPanel panel = new WizardPanel(this.myColors, type, this.myActions);
			panel.isExpanded = hasWizard;
			panel.AccessibleName = "WizardPanel";
			if (hasWizard)
			{
				LinkLabel data = new LinkLabel();
				data.Text = "Data";
				data.Tag = "ValnoVo.Data";
				// The Data link goes at index 1, so the panel must already hold at least one link.
				panel.TaskControls.Insert(1, data);
			}

			panel.ArrangeTaskLayout(linkClick, checkChanged);
			this.SetCurrentPanel(panel, type);
		}

		/// <summary>
		/// Marks the pane as busy and repaints it.
		/// </summary>
		private void InvalidControl()
		{
			this.myBusy = true;
			// The busy state is stored every time, but a repaint is only forced while myFirstClick
			// is set.
			if (this.myFirstClick)
				this.Invalidate();
			// Update paints synchronously, so the busy pattern appears before the possibly long
			// action below blocks the UI thread.
			this.Update();
		}

		/// <summary>
		/// Clears the busy state and passes the link to the host.
		/// </summary>
		/// <param name="tag">The link tag.</param>
		private void NavigateTo(string tag)
		{
			this.myBusy = false;
			if (this.myFirstClick)
				this.Invalidate();
			this.myHost.PushLink(tag);
		}

		#region Event Handler
		/// <summary>
		/// Handles a link click event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="ev">The event data.</param>
		private void HandleLinkChanged(object sender, LinkLabelLinkClickedEventArgs ev)
		{
			LinkLabel label = (LinkLabel)sender;
			this.InvalidControl();
			string tag = (string)label.Tag;
			// Tags with the prefix are navigation links; any other tag names an action method and
			// is invoked directly.
			try
			{
			if (tag.StartsWith("ValnoVo."))
			{
				// For example "ValnoVo.Data" becomes "Data", which also switches the object
				// type before navigating.
				tag = tag.Substring("ValnoVo.".Length);
				if (tag == "Data")
					this.myHost.ChangeObjectType(sender, ev);
			}
			else
			{
				this.InvokeObjectMethod(tag);
			}
			}
			catch
			{
				this.myBusy = false;
				this.Invalidate();
				throw;
			}
			// The busy state is cleared after the action returns; an exception above clears it
			// before propagating.
			this.NavigateTo(tag);
		}

		/// <summary>
		/// Handles a check box selection event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="ev">The event data.</param>
		private void HandleCheckChanged(object sender, EventArgs ev)
		{
			CheckBox box = (CheckBox)sender;
			// The check box tag must match the member name of a property action item.
			DesignerActionPropertyItem item = this.FindActionItem(box.Tag.ToString()) as DesignerActionPropertyItem;
			object obj;
			PropertyInfo pi = this.GetItemInfo(item, null, out obj);
			pi.SetValue(obj, box.Checked, null);
		}

		/// <summary>
		/// Finds the action item associated with the given tag.
		/// </summary>
		/// <param name="tag">The tag.</param>
		/// <returns>The action item, or null if no such item was found.</returns>
		private DesignerActionItem FindActionItem(string tag)
		{
			foreach (DesignerActionItem item in this.myActions)
			{
				DesignerActionMethodItem method = item as DesignerActionMethodItem;
				DesignerActionPropertyItem propItem;
				// Method and property items are matched by the same member name, and the first
				// match wins.
				if (method != null)
				{
					if (method.MemberName == tag)
						return method;
				}
				else
				{
					propItem = item as DesignerActionPropertyItem;
					if (propItem != null && propItem.MemberName == tag)
						return propItem;
				}
			}

			return null;
		}

		/// <summary>
		/// Invokes the action method with the given tag.
		/// </summary>
		/// <param name="tag">The tag string.</param>
		private void InvokeObjectMethod(string tag)
		{
			DesignerActionMethodItem method = this.FindActionItem(tag) as DesignerActionMethodItem;
			// DesignerActionMethodItem.Invoke calls the method of that name on the action list the
			// item was made for; Mono does not implement it, so the call is made here.
			try
			{
				myLists[0].GetType().GetMethod(method.MemberName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
					null, Type.EmptyTypes, null).Invoke(myLists[0], null);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}

			// An action may change the properties behind the check boxes, so their state is read
			// back afterwards.
			this.RefreshCheckBoxes();
		}

		/// <summary>
		/// Gets the property info for the given item.
		/// </summary>
		/// <param name="item">The property item.</param>
		/// <param name="list">The item list, if missing the current list is taken.</param>
		/// <param name="obj">The object containing the property.</param>
		/// <returns>The property info.</returns>
		private PropertyInfo GetItemInfo(DesignerActionPropertyItem item, DesignerActionList list, out object obj)
		{
			Type type;
			if (list == null)
				list = myLists[0];
			// A related component owns the property; otherwise it is looked up on the action list
			// itself.
			if (item.RelatedComponent != null)
				obj = item.RelatedComponent;
			else
				obj = list;
			type = obj.GetType();
			return type.GetProperty(item.MemberName);
		}

		/// <summary>
		/// Updates the check boxes of the wizard panel from their properties.
		/// </summary>
		private void RefreshCheckBoxes()
		{
			WizardPanel panel = this.myProps as WizardPanel;
			if (panel != null)
			{
				this.SetState(panel.DataGridCheck);
				this.SetState(panel.ToolBarCheck);
			}
		}
		#endregion

		/// <summary>
		/// Sets the check state of a check box.
		/// </summary>
		/// <param name="box">The checkbox.</param>
		private void SetState(CheckBox box)
		{
			DesignerActionPropertyItem item = this.FindActionItem(box.Tag.ToString()) as DesignerActionPropertyItem;
			object obj;
			PropertyInfo pi = this.GetItemInfo(item, null, out obj);

			// The property is expected to be a bool, since its value is unboxed directly.
			box.Checked = (bool)pi.GetValue(obj, null);
		}

		#region Overrides
		/// <inheritdoc />
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// The grid is sized only while it is visible; switching modes calls AdjustSize itself.
			if (!myCollapsed)
				this.AdjustSize();
		}

		/// <summary>
		/// Adjusts the size and position of the client elements.
		/// </summary>
		private void AdjustSize()
		{
			int fullHeight = ClientSize.Height;
			// Keeps an 8 pixel margin between the grid's bottom and the pane's bottom.
			this.myGrid.Height = fullHeight - 8 - this.myGrid.Top;
		}

		/// <inheritdoc />
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			int height = this.ClientSize.Height;
			int width = this.ClientSize.Width;

			Graphics g = e.Graphics;
			Pen pen = new Pen(this.myColors.OuterBorder, 1);
			LinearGradientBrush brush = new LinearGradientBrush(new Point(0, 0), new Point(0, height), this.myColors.OuterFrom, this.myColors.OuterTo);

			g.FillRectangle(brush, 0, 0, width, height);
			g.DrawLine(pen, 0, 0, width, 0);
			g.DrawLine(pen, 0, 0, 0, height);
			brush.Dispose();
			pen.Dispose();

			// busy pattern
			if (this.myFirstClick && this.myBusy)
			{
				Image pattern = Resources.Pattern;
				// Rows are tiled one pattern height apart until the whole height is covered.
				int step = pattern.Height;
				for (int y = 0; y < height; y += step)
					AppHelpers.DrawTiledImage(g, pattern, y, 3, this.ClientSize.Width);
			}

			Image image = this.myCollapsed ? this.myColors.WizardImage : this.myColors.PropertiesImage;
			DPIAwarePaint paint = new DPIAwarePaint(g);
			PointF p = paint.Transform(ImageLeftOffset, ImageTopOffset);
			float oldY = p.Y;
			SizeF size = paint.DrawImageUnscaled(image, p);
			// The task border starts right below the header image.
			p.Y = oldY + size.Height;

			Font font = new Font(Settings.FontUIRegular, FontStyle.Bold);
			Brush firstBrush, secondBrush;
			// The active tab is drawn in black and the inactive one in white.
			if (this.myCollapsed)
			{
				firstBrush = Brushes.Black;
				secondBrush = Brushes.White;
			}
			else
			{
				firstBrush = Brushes.White;
				secondBrush = Brushes.Black;
			}

			string watermark = null;
			switch (this.myObjectType)
			{
				case ObjectType.Chart:
					watermark = "Chart Wizard";
					break;
				case ObjectType.Gauge:
					watermark = "Gauge Type";
					break;
				case ObjectType.Map:
					watermark = "Map Wizard";
					break;
			}

			Rectangle bounds = this.myBounds;
			bounds.Y += 1;
			bounds.Height -= 1;
			// The header strip is halved: the first half holds the type caption, the second
			// "Advanced Settings".
			bounds.Width /= 2;
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;
			g.DrawString(watermark, font, firstBrush, bounds, sf);
			bounds.X += bounds.Width;
			g.DrawString("Advanced Settings", font, secondBrush, bounds, sf);
			sf.Dispose();
			font.Dispose();

			// Before any panel is set only the header is painted.
			if (this.myProps == null)
				return;

			pen = new Pen(this.myColors.TasksBorder);
			int bottom;
			if (this.myCollapsed)
				bottom = this.myProps.Bottom;
			else
				bottom = this.myGrid.Bottom;
			g.DrawRectangle(pen, p.X, p.Y, paint.TransformX(275), bottom - p.Y);
			pen.Dispose();
		}

		/// <summary>
		/// Gets the color scheme.
		/// </summary>
		internal ColorScheme ActiveColorScheme
		{
			get { return this.myColors; }
		}

		/// <summary>
		/// Handles mouse move event.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			bool overTasks = this.myBounds.Contains(e.Location);
			// The cursor is changed only when crossing the header border, not on every move.
			if (overTasks == this.myOverTasks) return;
			this.myOverTasks = overTasks;
			this.Cursor = this.myOverTasks ? Cursors.Hand : Cursors.Default;
		}

		/// <summary>
		/// Handles the mouse click event.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (!this.myOverTasks)
				return;
			bool left = e.X < this.mySeperation;
			// Clicking the tab that is already active does nothing.
			if (this.myCollapsed == left)
				return;
			this.PropertiesMode = left;
			this.Invalidate();
		}

		/// <summary>
		/// Gets or sets whether the wizard panel is shown instead of the property grid.
		/// </summary>
		public bool PropertiesMode
		{
			get { return this.myCollapsed; }
			set
			{
				if (this.myCollapsed == value)
					return;
				this.myCollapsed = value;
				// The grid is refreshed before it is shown so it reflects changes made through the
				// wizard.
				if (!this.myCollapsed)
					this.myGrid.RefreshGrid();
				// Exactly one of the wizard panel and the grid is visible; both must already
				// exist.
				this.myProps.Visible = this.myCollapsed;
				this.myGrid.Visible = !this.myCollapsed;
				this.AdjustSize();
			}
		}

		/// <summary>
		/// Gets or sets the current object type.
		/// </summary>
		public ObjectType CurrentObjectType
		{
			get { return this.myObjectType; }
			set { this.myObjectType = value; }
		}

		/// <inheritdoc/>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// TaskPane
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ForeColor = Color.FromArgb(0, 61, 178);
			this.Name = "TaskPane";
			this.Size = new System.Drawing.Size(262, 515);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
