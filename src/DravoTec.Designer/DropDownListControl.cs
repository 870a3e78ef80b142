/*
 * Provides the shared list-box host that each drop-down editor derives from. A subclass fills the
 * list and sets the initial selection, then calls StartEditing. StartEditing stores the editor
 * service, sizes the control and starts listening for selection changes.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace DravoTec.Designer {
	[ToolboxItem(false)]
	class DropDownListControl : Control {
		protected System.Windows.Forms.ListBox listBox;
		protected IWindowsFormsEditorService editorService;
		/// <summary>
		/// Index selected when editing began; subclasses compare it with the final SelectedIndex to
		/// tell whether the user changed anything.
		/// </summary>
		protected int MethodInvoker;

		public DropDownListControl(bool sorted) {
			listBox = new ListBox();
			listBox.Parent = this;
			listBox.Visible = true;
			listBox.Dock = DockStyle.Fill;
			listBox.IntegralHeight = false;
			listBox.BorderStyle = BorderStyle.None;
			listBox.Sorted = sorted;
		}

		/// <summary>
		/// Closing on the first selection change makes a single click both choose and commit.
		/// </summary>
		protected void OnSelectedIndexChanged(object sender, EventArgs e) {
			if (editorService != null) {
				editorService.CloseDropDown();
			}
		}

		protected bool StartEditing(ITypeDescriptorContext context, IWindowsFormsEditorService service, object value) {
			editorService = service;
			// Reset form size to item heights
			listBox.SelectedIndexChanged += OnSelectedIndexChanged;
			// With three items of 13 pixels this gives 3 * 13 + 10 = 49.
			Height = listBox.ItemHeight * listBox.Items.Count + 10;
			return true;
		}
	}
}
