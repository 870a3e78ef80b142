using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;


using System.Text;
using DravoTec.Designer.Gauge;

partial class DataBindingDropDown 
{
    #region Constructors (2) 

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="editorService">IWindowsFormsEditorService</param>
    /// <param name="serviceProvider">IServiceProvider</param>
    /// <param name="context">ITypeDescriptorContext</param>
    /// <param name="binding">BindingObject</param>
    public DataBindingDropDown(IWindowsFormsEditorService editorService, IServiceProvider serviceProvider, ITypeDescriptorContext context, DesignBindingWrapper binding)
    {
        InitializeComponent();
        
        context = new GaugeTypeDescriptorContext(context);
        _editorService = editorService;

        // Get the BasePicker.
        if (GaugeDesignerHelpers.GetRuntimeVersionTag() == FrameworkVersion.Net11)
            _picker = new DesignBindingPickerAdapter(context, true, false);
        else
            _picker = new DefaultBindingPicker();
        
        EditorServiceProvider nullServiceProvider = _picker.CreateServiceProvider(serviceProvider);
        nullServiceProvider.AddChangedHandler(new EventHandler(nullServiceProvider_CloseDropDown));
        _picker.GetControl().Dock = DockStyle.Fill;
        panelTree.Controls.Add(_picker.GetControl());
        _picker.Pick(context, nullServiceProvider, binding);

        if (GaugeDesignerHelpers.GetRuntimeVersionTag() == FrameworkVersion.Net11)
        {
            _picker.GetControl().MouseEnter += picker_MouseEnter;
            DesignSite dt = new DesignSite(context.Instance);
            _service = (DravoTec.Designer.Gauge.Services.IBaseGaugeCoreService)dt.GetService(typeof(DravoTec.Designer.Gauge.Services.IBaseGaugeCoreService));
            ISite site = _service.Component.Site;

            int y = 8;
            foreach (Type adapterType in GetDataAdapters())
            {
                DataAdapterItem item = new DataAdapterItem(adapterType, site);
                item.Size = new Size(panelAddDataSource.ClientSize.Width, item.Height);
                item.Location = new Point(4, y);
                panelAddDataSource.Controls.Add(item);
                y += item.Height;

                item.AddAddedHandler(adapterItem_Added);
            }

            panelAddDataSource.ClientSize = new Size(panelAddDataSource.Width, y);

            SetLabel(null);
        }
        else
        {
            panelAddDataSource.Visible = false;
            panelLegend.Visible = false;

            panelTree.Dock = DockStyle.Fill;
        }
    }


    #endregion Constructors 

    #region Delegates and Events (3) 

    // Delegates (3) 
    private void adapterItem_Added(object sender, EventArgs e)
    {
        SetLabel(null);
    }
    
    private void picker_MouseEnter(object sender, EventArgs e)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("Click on a node to set the databinding. Click on 'None' to remove the databinding. Once the databinding is set, add the following piece of code ");
        if (_service.IsWebForms) sb.Append("in the Page_Load of the form:"); else sb.Append("in the constructor of the form:");
        sb.Append(Environment.NewLine);
        
        string adapterName = GetFormComponentName(typeof(System.Data.Common.DataAdapter), "<YourDataAdapter>");
        string dataSetName = GetFormComponentName(typeof(System.Data.DataSet),            "<YourDataSet>"    );
        
        if (_service.IsWebForms) sb.AppendFormat("\r\n    if (!this.IsPostBack) {{\r\n        {0}.Fill({1});\r\n        {2}.DataBind();\r\n    }}",
            adapterName, dataSetName, _service.Component.Site.Name
        );
        else sb.AppendFormat("\r\n    InitializeComponent();\r\n    ...\r\n    {0}.Fill({1});\r\n    ...",
            adapterName, dataSetName
        );
        
        SetLabel(sb.ToString());
    }

    #endregion Delegates and Events 

    #region Methods (16) 

    //========================================================================

    private string GetFormComponentName(Type type, string defaultName)
    {
        foreach (IComponent c in _service.Component.Site.Container.Components)
            if (type.IsAssignableFrom(c.GetType()) || type == c.GetType())
                return c.Site.Name;
        return defaultName;
    }
    

    private void nullServiceProvider_CloseDropDown(object sender, EventArgs e)
    {
        _result = _picker.GetSelectedItem();
        _picker.Finish();
        _editorService.CloseDropDown();
    }

    //========================================================================
    
    private void SetLabel(string msg)
    {
        if (msg == null || msg.Trim() == string.Empty)
            msg = string.Format("Click the '{0}' links to connect to data.", string.Format("Add{0}Data Adapter...", (char)32));  
        
        if (msg == _labelString)
            return;

        _labelString = msg;
        if (GetShowLegend())
        {
            using (Graphics g = panelLegend.CreateGraphics())
            {
                SizeF sf = g.MeasureString(_labelString, panelLegend.Font, new Size(panelLegend.ClientSize.Width, 100000));
                this.ClientSize = new Size(this.ClientSize.Width, panelTree.Size.Height + panelAddDataSource.Size.Height + (int)sf.Height + 1 + 4);
            }
        }
        panelLegend.Invalidate ();
    }


    private void InitializeComponent()
    {
        this.panelLegend = new System.Windows.Forms.Panel();
        this.panelAddDataSource = new System.Windows.Forms.Panel();
        this.panelTree = new System.Windows.Forms.Panel();
        this.SuspendLayout();
        // 
        // panelLegend
        // 
        this.panelLegend.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panelLegend.Location = new System.Drawing.Point(0, 180);
        this.panelLegend.Name = "panelLegend";
        this.panelLegend.Size = new System.Drawing.Size(232, 160);
        this.panelLegend.TabIndex = 0;
        this.panelLegend.Paint += new PaintEventHandler(panelLegend_Paint);
        // 
        // panelAddDataSource
        // 
        this.panelAddDataSource.Dock = System.Windows.Forms.DockStyle.Top;
        this.panelAddDataSource.Location = new System.Drawing.Point(0, 135);
        this.panelAddDataSource.Name = "panelAddDataSource";
        this.panelAddDataSource.Size = new System.Drawing.Size(232, 45);
        this.panelAddDataSource.TabIndex = 1;
        this.panelAddDataSource.Paint += new PaintEventHandler(panelAddDataSource_Paint);
        // 
        // panelTree
        // 
        this.panelTree.Dock = System.Windows.Forms.DockStyle.Top;
        this.panelTree.Location = new System.Drawing.Point(0, 0);
        this.panelTree.Name = "panelTree";
        this.panelTree.Size = new System.Drawing.Size(232, 135);
        this.panelTree.TabIndex = 2;
        // 
        // DataBindEditorControl
        // 
        this.Controls.Add(this.panelLegend);
        this.Controls.Add(this.panelAddDataSource);
        this.Controls.Add(this.panelTree);
        this.Name = "DataBindEditorControl";
        this.Size = new System.Drawing.Size(232, 340);
        this.ResumeLayout(false);

    }

    #endregion Methods 
}
