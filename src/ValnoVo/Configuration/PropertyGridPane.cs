namespace ValnoVo.Configuration
{
    using System;
    using System.Drawing;
    using System.ComponentModel.Design;
    using System.Windows.Forms;

    /// <summary>
    /// The designer's property pane: the task pane (its wizard links, from the current item's
    /// designer, and its advanced settings, a property grid) beside the design panel. The current
    /// item's control is sited in a DesignerHost, whose designer and hidden names filter what the
    /// grid shows and whose settings store is the designer form.
    /// </summary>
    internal class PropertyGridPane : UserControl
    {
        private ConfigurationFormBase m_owner;
        private TaskPane m_taskPane;
        private PropertyGrid m_grid;
        private Control m_sited;

        public PropertyGridPane(ConfigurationFormBase owner)
        {
            m_owner = owner;

            m_grid = new PropertyGrid();
            m_taskPane = new TaskPane();
            m_taskPane.Dock = DockStyle.Fill;
            m_taskPane.ShowPropertyGrid(m_grid);

            Controls.Add(m_taskPane);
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
        /// Shows the current item's control; a new item is sited in a design host first.
        /// </summary>
        public void Populate()
        {
            BaseInfo current = m_owner.CurrentItem;
            if (current != null && current.m_control != null && current.m_control != m_sited && m_owner.GlobalInfo != null)
                Attach(current);
            Select(current == null ? null : current.m_control);
        }

        private void Attach(BaseInfo info)
        {
            Control control = info.m_control;
            ObjectType type = info is GaugeInfo ? ObjectType.Gauge : info.Identifier == "Map" ? ObjectType.Map : ObjectType.Chart;
            DesignerHost host = new DesignerHost(info, control, type, m_grid, m_owner);
            host.InitializeHiddenNames();
            DesignSite site = new DesignSite(control, info.Identifier, host);
            control.Site = site;
            m_owner.GlobalInfo.m_designSite = site;
            host.CreateControlDesigner(control);
            m_sited = control;

            m_taskPane.Host = new ConfigHost(m_owner.GlobalInfo, true, delegate { m_owner.PerformLayout(); },
                delegate { m_owner.ConfigureDataSource(this, EventArgs.Empty); }, null);
            m_taskPane.CurrentObjectType = type;
            DesignerActionListCollection lists = host.GetControlActionLists(control);
            if (lists != null)
                m_taskPane.BuildWizardPanel(true, lists, type);
        }

        public void Select(object component)
        {
            m_grid.SelectedObject = component;
        }
    }
}
