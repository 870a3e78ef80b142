/*
 * The "Data Source:" picker of the data source columns page. It lists "(none)", the data source
 * the wizard started with and the data components of the design surface (the components of the
 * chart's container that are lists or list sources: data sets, data tables, binding sources).
 * Picking one sets DataSource and raises DataSourceChanged; the page copies the choice into the
 * wizard when it moves on.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.Wizard
{
	[ToolboxItem(false)]
	internal class DataSourceSelector : UserControl
	{
		private Label m_label;
		private ComboBox m_combo;
		private object dataSource;
		private Wizard wizard;
		private bool filling;
		private EventHandler dataSourceChanged;

		/// <summary>One entry of the combo: a data source shown by its component name.</summary>
		private sealed class SourceItem
		{
			internal readonly object Source;
			private readonly string text;

			internal SourceItem(object source, string text)
			{
				this.Source = source;
				this.text = text;
			}

			public override string ToString() { return text; }
		}

		public DataSourceSelector()
		{
			this.m_label = new Label();
			this.m_combo = new ComboBox();
			this.SuspendLayout();
			this.m_label.Text = "Data Source:";
			this.m_label.AutoSize = true;
			this.m_label.Location = new Point(0, 4);
			this.m_combo.DropDownStyle = ComboBoxStyle.DropDownList;
			this.m_combo.Location = new Point(Utils.LogicalToPhysical(80), 0);
			this.m_combo.Width = Utils.LogicalToPhysical(200);
			this.m_combo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.m_combo.SelectedIndexChanged += new EventHandler(this.OnSelectedIndexChanged);
			this.Controls.Add(this.m_label);
			this.Controls.Add(this.m_combo);
			this.Size = new Size(Utils.LogicalToPhysical(300), Utils.LogicalToPhysical(24));
			this.ResumeLayout(false);
		}

		public event EventHandler DataSourceChanged
		{
			add { dataSourceChanged += value; }
			remove { dataSourceChanged -= value; }
		}

		/// <summary>The chosen data source; null for "(none)".</summary>
		public object DataSource
		{
			get { return dataSource; }
			set
			{
				dataSource = value;
				FillSources();
			}
		}

		/// <summary>The wizard whose design-time component's container supplies the choices.</summary>
		public Wizard Wizard
		{
			get { return wizard; }
			set
			{
				wizard = value;
				FillSources();
			}
		}

		private static string GetSourceName(object source)
		{
			IComponent component = source as IComponent;
			if (component != null && component.Site != null && !string.IsNullOrEmpty(component.Site.Name))
				return component.Site.Name;
			System.Data.DataTable table = source as System.Data.DataTable;
			if (table != null && !string.IsNullOrEmpty(table.TableName))
				return table.TableName;
			return source.ToString();
		}

		private void FillSources()
		{
			filling = true;
			try {
				m_combo.Items.Clear();
				m_combo.Items.Add(new SourceItem(null, "(none)"));
				int selected = 0;
				ArrayList sources = new ArrayList();
				if (wizard != null && wizard.DesignSurfaceSite != null && wizard.DesignSurfaceSite.Container != null) {
					foreach (IComponent component in wizard.DesignSurfaceSite.Container.Components) {
						if (component == wizard.DesignTimeComponent)
							continue;
						if (component is IListSource || component is IList)
							sources.Add(component);
					}
				}
				if (dataSource != null && !sources.Contains(dataSource))
					sources.Insert(0, dataSource);
				foreach (object source in sources) {
					int index = m_combo.Items.Add(new SourceItem(source, GetSourceName(source)));
					if (source == dataSource)
						selected = index;
				}
				m_combo.SelectedIndex = selected;
			}
			finally {
				filling = false;
			}
		}

		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			if (filling)
				return;
			SourceItem item = m_combo.SelectedItem as SourceItem;
			object newSource = (item == null) ? null : item.Source;
			if (newSource == dataSource)
				return;
			dataSource = newSource;
			if (dataSourceChanged != null)
				dataSourceChanged(this, EventArgs.Empty);
		}
	}
}
