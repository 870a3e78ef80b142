namespace ValnoVo.Configuration
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The designer's property pane: a title bar with a close button over a property grid that
    /// shows the selected object, by default the current item's control.
    /// </summary>
    internal class PropertyGridPane : UserControl
    {
        private ConfigurationFormBase m_owner;
        private Label m_title;
        private Button m_close;
        private PropertyGrid m_grid;

        public PropertyGridPane(ConfigurationFormBase owner)
        {
            m_owner = owner;

            m_grid = new PropertyGrid();
            m_grid.Dock = DockStyle.Fill;

            m_close = new Button();
            m_close.Text = "x";
            m_close.FlatStyle = FlatStyle.Flat;
            m_close.Size = new Size(20, 20);
            m_close.Dock = DockStyle.Right;
            m_close.Click += new EventHandler(OnCloseClick);

            m_title = new Label();
            m_title.Text = "Properties";
            m_title.TextAlign = ContentAlignment.MiddleLeft;
            m_title.Dock = DockStyle.Fill;

            Panel header = new Panel();
            header.Height = 22;
            header.Dock = DockStyle.Top;
            header.Controls.Add(m_title);
            header.Controls.Add(m_close);

            Controls.Add(m_grid);
            Controls.Add(header);
        }

        internal PropertyGrid Grid
        {
            get { return m_grid; }
        }

        public bool IsClosed()
        {
            return !Visible;
        }

        public void ShowPane()
        {
            Visible = true;
        }

        public void HideToolStrip()
        {
            m_grid.ToolbarVisible = false;
        }

        /// <summary>
        /// Follows the designer's current item; with refresh, the grid is filled again.
        /// </summary>
        public void SetCurrent(bool refresh)
        {
            if (refresh)
                Populate();
        }

        /// <summary>
        /// Shows the current item's control.
        /// </summary>
        public void Populate()
        {
            BaseInfo current = m_owner.CurrentItem;
            Select(current == null ? null : current.m_control);
        }

        public void Select(object component)
        {
            m_grid.SelectedObject = component;
            m_title.Text = component == null ? "Properties" : "Properties - " + TypeName(component);
        }

        private static string TypeName(object component)
        {
            Control control = component as Control;
            if (control != null && !string.IsNullOrEmpty(control.Name))
                return control.Name;
            return component.GetType().Name;
        }

        private void OnCloseClick(object sender, EventArgs e)
        {
            Visible = false;
        }
    }
}
