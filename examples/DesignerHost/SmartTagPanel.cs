using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace DravoTec.Examples.DesignerHost
{
	/// <summary>
	/// The smart-tag panel of the selected component: the designer's action items by category;
	/// method items as links, true/false properties as check boxes, others as a value with a
	/// button that opens the property's editor (or a list of the form's data sources for
	/// data-source properties).
	/// </summary>
	public sealed class SmartTagPanel : FlowLayoutPanel
	{
		readonly ChartDesignHost host;
		IComponent component;

		public SmartTagPanel(ChartDesignHost host)
		{
			this.host = host;
			FlowDirection = FlowDirection.TopDown;
			WrapContents = false;
			AutoScroll = true;
			BackColor = SystemColors.Info;
			Padding = new Padding(6);
		}

		public IComponent Component
		{
			get { return component; }
			set
			{
				component = value;
				Rebuild();
			}
		}

		public void Rebuild()
		{
			SuspendLayout();
			foreach (Control c in Controls)
				c.Dispose();
			Controls.Clear();
			if (component != null && host.Host.GetDesigner(component) != null)
			{
				Controls.Add(Header(component.Site.Name + " Tasks", 10f));
				string category = null;
				foreach (SmartTagItem item in host.GetSmartTagItems(component))
				{
					if (item.Item.Category != category)
					{
						category = item.Item.Category;
						Controls.Add(Header(category, 8.25f));
					}
					Controls.Add(item.IsProperty ? PropertyRow(item) : MethodLink(item));
				}
			}
			ResumeLayout();
		}

		static Label Header(string text, float size)
		{
			Label label = new Label();
			label.Text = text;
			label.AutoSize = true;
			label.Font = new Font(SystemFonts.DefaultFont.FontFamily, size, FontStyle.Bold);
			label.Margin = new Padding(0, 6, 0, 2);
			return label;
		}

		Control MethodLink(SmartTagItem item)
		{
			LinkLabel link = new LinkLabel();
			link.Text = item.Item.DisplayName;
			link.AutoSize = true;
			link.LinkClicked += delegate
			{
				try
				{
					item.Run();
				}
				catch (Exception e)
				{
					host.UI.ShowError(e.InnerException ?? e);
				}
				BeginInvoke(new MethodInvoker(Rebuild));
			};
			return link;
		}

		Control PropertyRow(SmartTagItem item)
		{
			PropertyDescriptor property = item.Property;
			if (property.PropertyType == typeof(bool))
			{
				CheckBox check = new CheckBox();
				check.Text = item.Item.DisplayName;
				check.AutoSize = true;
				check.Checked = (bool)property.GetValue(item.List);
				check.CheckedChanged += delegate { property.SetValue(item.List, check.Checked); };
				return check;
			}
			FlowLayoutPanel row = new FlowLayoutPanel();
			row.AutoSize = true;
			row.WrapContents = false;
			row.Margin = new Padding(0);
			Label caption = new Label();
			caption.Text = item.Item.DisplayName;
			caption.AutoSize = true;
			caption.Margin = new Padding(0, 6, 4, 0);
			row.Controls.Add(caption);
			if (property.Attributes[typeof(AttributeProviderAttribute)] != null || property.Name == "DataSource")
			{
				ComboBox sources = new ComboBox();
				sources.DropDownStyle = ComboBoxStyle.DropDownList;
				sources.Width = 140;
				sources.Items.Add("(none)");
				foreach (IComponent candidate in host.Host.Container.Components)
				{
					if (candidate is IListSource || candidate is System.Collections.IList)
						sources.Items.Add(candidate.Site.Name);
				}
				object current = property.GetValue(item.List);
				IComponent currentComponent = current as IComponent;
				sources.SelectedItem = currentComponent != null && currentComponent.Site != null ? currentComponent.Site.Name : "(none)";
				sources.SelectedIndexChanged += delegate
				{
					string name = (string)sources.SelectedItem;
					property.SetValue(item.List, name == "(none)" ? null : host.Host.Container.Components[name]);
				};
				row.Controls.Add(sources);
				return row;
			}
			Label value = new Label();
			value.AutoSize = true;
			value.Margin = new Padding(0, 6, 4, 0);
			value.Text = Convert.ToString(property.GetValue(item.List));
			row.Controls.Add(value);
			if (property.GetEditor(typeof(UITypeEditor)) != null)
			{
				Button edit = new Button();
				edit.Text = "...";
				edit.Width = 28;
				edit.Click += delegate
				{
					host.EditorService.Location = edit.PointToScreen(new Point(0, edit.Height));
					host.EditProperty(item.List, property.Name);
					value.Text = Convert.ToString(property.GetValue(item.List));
				};
				row.Controls.Add(edit);
			}
			return row;
		}
	}
}
