// Stands in for the Windows wizard property sheet (comctl32 PropertySheetW with PSH_WIZARD): a
// WinForms window that shows ValnoVo.Data.PropertyPage pages one at a time under the sheet's header
// (the page's HeaderTitle and HeaderSubtitle), with Back, Next, Finish and Cancel. It follows the
// sheet's rules as PropertySheetHost drives them: on activation the page reports the buttons shown
// and enabled (Buttons); Next asks the page for the offset of the next page (GetNext, 0 stays);
// Back returns to the page the last Next or MoveToPage came from; Finish closes with OK unless the
// page's GetNext returns 0. Each page's content (BuildContent) is built once, when it is first shown.
// As the sheet measures its dialog units in the sheet font, page sizes (given for a 6x13 font) are
// scaled by the font as the pages' own controls are (AutoScaleMode.Font).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValnoVo.Data;

namespace ValnoVo.PropertySheet
{
	public class WizardSheet
	{
		private readonly List<PropertyPage> pages = new List<PropertyPage>();
		private readonly Dictionary<int, Control> contents = new Dictionary<int, Control>();
		private readonly Stack<int> stack = new Stack<int>();
		private int index;
		private SizeF scale = new SizeF(1f, 1f);
		private PSWIZB shown;
		private Form form;
		private Label title;
		private Label subtitle;
		private Panel body;
		private Button back;
		private Button next;
		private Button finish;
		private Button cancel;

		public void AddPage(PropertyPage page)
		{
			pages.Add(page);
		}

		public int Pages
		{
			get { return pages.Count; }
		}

		/// <summary>Shows the sheet modally; OK when it was closed with Finish.</summary>
		public DialogResult Run(IWin32Window owner, string caption, Icon icon, int startPage)
		{
			if (pages.Count == 0)
				return DialogResult.Cancel;
			using (form = BuildForm(caption, icon))
			{
				index = startPage;
				Activate();
				DialogResult result = owner != null ? form.ShowDialog(owner) : form.ShowDialog();
				return result == DialogResult.OK ? DialogResult.OK : DialogResult.Cancel;
			}
		}

		/// <summary>Enables or disables buttons (PSM_ENABLEWIZBUTTONS / PSM_SETWIZBUTTONS).</summary>
		public void EnableButton(PSWIZB buttons, bool enable)
		{
			if (form == null)
				return;
			if ((buttons & PSWIZB.Back) != 0)
				back.Enabled = enable && index != 0;
			if ((buttons & PSWIZB.Next) != 0)
				next.Enabled = enable;
			if ((buttons & PSWIZB.Finish) != 0)
				finish.Enabled = enable;
		}

		/// <summary>Shows the given buttons, hiding the other wizard buttons (PSM_SHOWWIZBUTTONS).</summary>
		public void ShowButton(PSWIZB buttons)
		{
			shown = buttons | (index != 0 ? PSWIZB.Back : 0);
			if (form == null)
				return;
			ApplyShown();
		}

		/// <summary>Jumps count pages from the current one; Back returns here.</summary>
		public void MoveToPage(int count)
		{
			// As the sheet host does, the current page's result is taken but not checked.
			pages[index].GetNext();
			stack.Push(index);
			index += count;
			if (form != null)
				form.BeginInvoke(new MethodInvoker(Activate));
		}

		private void Activate()
		{
			PropertyPage page = pages[index];
			title.Text = page.HeaderTitle ?? string.Empty;
			subtitle.Text = page.HeaderSubtitle ?? string.Empty;

			Control content;
			if (!contents.TryGetValue(index, out content))
			{
				content = page.BuildContent();
				content.Location = Point.Empty;
				content.Size = Scaled(page.Size);
				contents[index] = content;
				body.Controls.Add(content);
			}
			foreach (Control c in body.Controls)
				c.Visible = c == content;

			PSWIZB enabled;
			page.Buttons(out shown, out enabled);
			if (index == 0)
				enabled &= ~PSWIZB.Back;
			ApplyShown();
			back.Enabled = (enabled & PSWIZB.Back) != 0;
			next.Enabled = (enabled & PSWIZB.Next) != 0;
			finish.Enabled = (enabled & PSWIZB.Finish) != 0;

			Control focus = page.QueryFocus;
			if (focus != null)
				focus.Select();
		}

		private void ApplyShown()
		{
			back.Visible = (shown & PSWIZB.Back) != 0 || index != 0;
			next.Visible = (shown & PSWIZB.Next) != 0;
			finish.Visible = (shown & (PSWIZB.Finish | PSWIZB.DisabledFinish)) != 0;
			if ((shown & PSWIZB.DisabledFinish) != 0 && (shown & PSWIZB.Finish) == 0)
				finish.Enabled = false;
		}

		private void OnNext(object sender, EventArgs e)
		{
			int offset = pages[index].GetNext();
			if (offset == 0)
				return;
			stack.Push(index);
			index += offset;
			Activate();
		}

		private void OnBack(object sender, EventArgs e)
		{
			if (stack.Count == 0)
				return;
			index = stack.Pop();
			Activate();
		}

		private void OnFinish(object sender, EventArgs e)
		{
			if (pages[index].GetNext() == 0)
				return;
			form.DialogResult = DialogResult.OK;
		}

		private Form BuildForm(string caption, Icon icon)
		{
			using (ContainerControl probe = new ContainerControl())
			{
				probe.AutoScaleMode = AutoScaleMode.Font;
				SizeF font = probe.CurrentAutoScaleDimensions;
				scale = new SizeF(Math.Max(1f, font.Width / 6f), Math.Max(1f, font.Height / 13f));
			}
			Size pageSize = Scaled(new Size(500, 324));
			foreach (PropertyPage page in pages)
			{
				Size s = Scaled(page.Size);
				pageSize = new Size(Math.Max(pageSize.Width, s.Width), Math.Max(pageSize.Height, s.Height));
			}

			Form f = new Form();
			f.Text = caption ?? string.Empty;
			if (icon != null)
				f.Icon = icon;
			f.FormBorderStyle = FormBorderStyle.FixedDialog;
			f.MaximizeBox = false;
			f.MinimizeBox = false;
			f.ShowInTaskbar = false;
			f.StartPosition = FormStartPosition.CenterParent;

			Panel header = new Panel();
			header.BackColor = SystemColors.Window;
			header.Bounds = new Rectangle(0, 0, pageSize.Width + 24, 58);
			title = new Label();
			title.Font = new Font(f.Font, FontStyle.Bold);
			title.Bounds = new Rectangle(16, 10, pageSize.Width, 18);
			subtitle = new Label();
			subtitle.Bounds = new Rectangle(28, 30, pageSize.Width - 12, 20);
			header.Controls.Add(title);
			header.Controls.Add(subtitle);

			body = new Panel();
			body.Bounds = new Rectangle(12, 66, pageSize.Width, pageSize.Height);

			int y = body.Bottom + 12;
			int x = body.Right;
			cancel = MakeButton("Cancel", ref x, y);
			cancel.DialogResult = DialogResult.Cancel;
			x -= 8;
			finish = MakeButton("&Finish", ref x, y);
			finish.Click += new EventHandler(OnFinish);
			next = MakeButton("&Next >", ref x, y);
			next.Click += new EventHandler(OnNext);
			back = MakeButton("< &Back", ref x, y);
			back.Click += new EventHandler(OnBack);

			f.Controls.Add(header);
			f.Controls.Add(body);
			f.Controls.Add(back);
			f.Controls.Add(next);
			f.Controls.Add(finish);
			f.Controls.Add(cancel);
			f.CancelButton = cancel;
			f.ClientSize = new Size(pageSize.Width + 24, y + 23 + 12);
			return f;
		}

		private Size Scaled(Size size)
		{
			return new Size((int)Math.Ceiling(size.Width * scale.Width), (int)Math.Ceiling(size.Height * scale.Height));
		}

		private static Button MakeButton(string text, ref int right, int y)
		{
			Button b = new Button();
			b.Text = text;
			b.Size = new Size(75, 23);
			right -= b.Width;
			b.Location = new Point(right, y);
			right -= 6;
			return b;
		}
	}
}
