/*
 * Shows one color from a chart's palette as a command button drawn by the chart's command painter,
 * and opens the palette drop-down on mouse down or the Space key. The chosen palette position
 * lives in m_iSelectedIndex, and SelectedColor maps it to and from the palette's colors. When the
 * user picks a color, commands_Chosen stores the new index, repaints and raises ColorChanged.
 * InitInfo should be called with the chart first; otherwise the first paint creates a new Chart
 * and selects index 0.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.Wizard
{	
	[ToolboxItem(false)]
	public sealed class ColorPicker : Control
	{
		ICommandCollection	m_commands;
		ICommand			m_cmd;
		Chart				m_chart;
		/// <summary>
		/// Passed both to GetCommandFromIndex and to PushCommand, so the command that is drawn and
		/// the drop-down that opens are the same one.
		/// </summary>
		int					m_iCID			= 19;
		bool				m_bMouseOver	= false;
		/// <summary>
		/// -1 means nothing is selected, and SelectedColor then returns Color.Empty.
		/// </summary>
		int					m_iSelectedIndex;
		/// <summary>
		/// ARGB value handed to the painter along with the index; only LoadColor sets it.
		/// </summary>
		int					m_iParam;

		public ColorPicker()
		{
			SetStyle(ControlStyles.UserPaint|ControlStyles.SupportsTransparentBackColor|ControlStyles.AllPaintingInWmPaint, true);
			m_iSelectedIndex	= -1;
			BackColor			= Color.Transparent;
		}

		public void InitInfo(Chart chart)
		{
			m_chart		= chart;
			m_commands	= chart.Commands;
			// Needs m_commands assigned just above.
			m_cmd		= m_commands.GetCommandFromIndex(m_iCID);
			Invalidate();
		}

		public void LoadColor(Color clr)
		{
			this.SelectedColor	= clr;
			// If no palette color matches, the setter above keeps the old index, but this value is
			// still updated.
			m_iParam			= clr.ToArgb();
		}

		void Paint(Graphics g, bool bAlpha)
		{
			Rectangle					rc;
			HiliteFlags					hiliteFlags;
			CommandPaint				drawInfo;		
			CommandPaintFlags			flags;
			
			if(m_chart == null)
			{
				InitInfo(new DravoTec.WinForms.Chart());
				m_iSelectedIndex	= 0;
			}

			rc	= ClientRectangle;
			// Keeps the right and bottom outline edges inside the client area; a 100x20 control
			// gives a 99x19 rectangle.
			rc.Width	-= 1;
			rc.Height	-= 1;

			// The focus highlight replaces the hover outline, which is drawn only while unfocused
			// and is 2 pixels shorter.
			if(this.Focused)
				hiliteFlags	= HiliteFlags.Focus;
			else
			{
				hiliteFlags	= 0;

				if(m_bMouseOver)
					g.DrawRectangle(SystemPens.ControlDark, rc.X, rc.Y, rc.Width, rc.Height -2);
			}

			drawInfo	= new CommandPaint();
			drawInfo.brushBack	= Brushes.Transparent;

			// The wizard keeps its pages for the next showing while the preview chart (and with
			// it the commands' painter) is disposed when the dialog ends; until Init hands the
			// next preview in, there is nothing to paint.
			if(m_commands != null && !m_chart.IsDisposed)
			{
				flags	= CommandPaintFlags.Outline|CommandPaintFlags.Indent;
				if(!this.Enabled)
					flags	|= CommandPaintFlags.Disabled;

				// rc goes by ref, so the painter may change it.
				m_commands.Painter.Paint(m_commands, new GraphicsEx(g), ref rc, flags, m_cmd, hiliteFlags, ref drawInfo, m_iSelectedIndex, m_iParam);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{			
			base.OnPaint(e);
			Paint(e.Graphics, true);
		}

		private void commands_Chosen(object sender, CommandsEventArgs whatExactly)
		{	
			// The chosen command's nID is taken as the palette index.
			m_iSelectedIndex	= whatExactly.nID;
			// Refresh repaints at once, before ColorChanged listeners run.
			Refresh();
			OnColorChanged(EventArgs.Empty);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			try
			{
				// Focus can throw SecurityException when permissions are limited; the control then
				// just repaints.
				Focus();
			}
			catch(System.Security.SecurityException)
			{
				Invalidate();
			}
			if(m_commands != null)
				m_commands.PushCommand(this, m_iCID, m_cmd, 
					new Point(0, ClientSize.Height), 
					new CommandEventHandler(commands_Chosen), 0);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if(e.KeyCode	== Keys.Space)
			{
				if(m_commands != null)
					m_commands.PushCommand(this, m_iCID, m_cmd, 
						new Point(0, ClientSize.Height), 
						new CommandEventHandler(commands_Chosen), 0);
				Invalidate();
			}
			base.OnKeyDown (e);
		}	

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus (e);
			Invalidate();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus (e);
			Invalidate();
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			m_bMouseOver	= true;
			Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			m_bMouseOver	= false;
			Invalidate();
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int SelectedIndex	
		{
			get
			{
				return m_iSelectedIndex;
			}
			set
			{
				m_iSelectedIndex	= value;
				Invalidate();
			}

		}

		public int Param
		{
			get
			{
				return m_iParam;
			}
		}

		[Browsable(false)]
		public Color SelectedColor
		{
			get
			{
				IContainerX		ctnr;
				
				if(m_chart	== null)
					return Color.Empty;

				if(m_iSelectedIndex == -1)
					return Color.Empty;
				
				ctnr	= (IContainerX)m_chart;
				// SelectedIndex is not range-checked, so it must be below the palette length here.
				return ctnr.GetPaletteColors()[m_iSelectedIndex];
			}
			set
			{				
				if(m_chart	== null)
					return;

				Color[] clrPalette				= ((IContainerX)m_chart).GetPaletteColors();
				// Colors are compared by ARGB and the first match wins, so duplicates resolve to
				// the lowest index.
				for(int i = 0; i < clrPalette.Length; i++)
					if(ColorsMatch(clrPalette[i], value))
					{		
						this.SelectedIndex	= i;
						return;
					}
			}
		}

		bool ColorsMatch(Color clr1, Color clr2)
		{
			// Color.Red and Color.FromArgb(255, 255, 0, 0) match, even though Color.Equals treats
			// them as different.
			return clr1.ToArgb()	== clr2.ToArgb();
		}

		event EventHandler m_ColorChanged;
		public event EventHandler ColorChanged
		{
			// Synchronized accessors lock on the instance while subscribers are added or removed.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_ColorChanged	+= value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_ColorChanged	-= value;
			}
		}

		/// <summary>
		/// Raises the <see cref="ColorPicker.ColorChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> containing event data.</param>
		internal void OnColorChanged( EventArgs e )
		{
			// Without subscribers, raising the event does nothing.
			if( m_ColorChanged != null )
				m_ColorChanged( this, e );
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

		#region Component Designer generated code
		private System.ComponentModel.IContainer components = null;

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
