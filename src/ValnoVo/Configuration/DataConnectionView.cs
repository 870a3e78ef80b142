namespace ValnoVo.Configuration
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The designer's data connection window: the current item's data source and its settings.
    /// </summary>
    internal class DataConnectionView : Form
    {
        private ConfigurationFormBase m_owner;
        private PropertyGrid m_grid;

        public DataConnectionView(ConfigurationFormBase owner)
        {
            m_owner = owner;
            m_grid = new PropertyGrid();
            m_grid.Dock = DockStyle.Fill;
            m_grid.ToolbarVisible = false;
            Controls.Add(m_grid);
            ClientSize = new Size(320, 360);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Data Connection";
        }

        /// <summary>
        /// Shows the data source of the designer's current item (none: an empty grid).
        /// </summary>
        public void Reload()
        {
            BaseInfo current = m_owner.CurrentItem;
            m_grid.SelectedObject = current == null ? null : current.DataSource;
        }
    }
}
