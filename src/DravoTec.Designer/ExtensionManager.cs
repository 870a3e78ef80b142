/*
 * Runs a borderless dialog that lists chart extensions, lets the user tick which ones to use, and
 * then creates the ticked ones as components. Launch builds the form. LaunchDialog reads the
 * extension list and its settings from a registry key under HKEY_LOCAL_MACHINE, fills the list
 * through GetItems and shows the dialog. On OK it loads each ticked, installed extension through
 * the designer's type resolution service, writes the choices back through SetItems, and adds the
 * new components to the container. While the dialog is open, a worker thread can ask a web service
 * for extensions that are not listed yet. The answer is passed to the UI thread through
 * m_serviceInfos and BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel;
using DravoTec.Designer.ExtensionService;
using System.Threading;
using System.Reflection;
using System.Drawing;
using System.IO;
using System.Globalization;
using Microsoft.Win32;

namespace DravoTec.Designer
{
  public class ExtensionManager : ShadowedForm
  {
    /// <summary>
    /// One list row, built either from a registry subkey in GetItems or from a web service answer
    /// in GetInfosFromServiceDone. ToString returns Name, which is the text the list box falls back
    /// to and the key name SetItems writes under.
    /// </summary>
    private class ExtensionEntry
    {
      public string Name;
      public string Description;
      public string AssemblyName;
      public string ClassName;
      public string MoreUrl;
      public Bitmap Icon;
      /// <summary>
      /// IsUsed is the tick state that decides whether LaunchDialog creates the extension.
      /// IsInstalled and IsReferenced come from whether its assembly could be resolved.
      /// IsCombinable lets the entry stay ticked next to other entries.
      /// </summary>
      public bool IsNewControl;
      public bool IsCombinable;
      public bool IsUsed;
      /// <summary>
      /// Set for entries that the service has just reported or that carry IsNew in the registry.
      /// OnDrawItem then draws the "new" image after the name.
      /// </summary>
      public bool IsNew;
      public bool IsReferenced;
      public bool IsInstalled;

      public override string ToString()
      {
        return Name;
      }
    }

    /// <summary>
    /// Signature used with BeginInvoke to run GetInfosFromServiceDone on the UI thread.
    /// </summary>
    private delegate void PopulateListCallback();
    
    /// <summary>
    /// The list is owner drawn with variable heights, so OnMeasureItem and OnDrawItem control every
    /// row. The selection panel starts hidden and is shown over the selected row by OnDrawItem. The
    /// OK link's handler is OnCancelLinkClicked, which returns DialogResult.OK.
    /// </summary>
    private void InitializeComponent()
    {
      m_linkLabelCancel = new LinkLabel();
      m_label1 = new Label();
      m_linkLabel1 = new LinkLabel();
      m_checkShowAutomatically = new CheckBox();
      m_extensionList = new ListBox();
      m_panelSelection = new Panel();
      m_imageSelected = new PictureBox();
      m_linkNotReferenced = new LinkLabel();
      m_labelTitle = new Label();
      m_checkBoxUse = new CheckBox();
      m_linkMore = new LinkLabel();
      m_labelDescription = new Label();
      m_labelNotInstalled = new Label();
      m_linkLabelOk = new LinkLabel();
      m_panelSelection.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_imageSelected)).BeginInit();
      base.SuspendLayout();
      m_linkLabelCancel.AutoSize = true;
      m_linkLabelCancel.BackColor = Color.Transparent;
      m_linkLabelCancel.LinkArea = new LinkArea(0, 7);
      m_linkLabelCancel.LinkBehavior = LinkBehavior.HoverUnderline;
      m_linkLabelCancel.LinkColor = Color.FromArgb(83, 123, 219);
      m_linkLabelCancel.Location = new Point(500, 0x10C);
      m_linkLabelCancel.Name = "m_linkLabelCancel";
      m_linkLabelCancel.Size = new Size(0x23, 13);
      m_linkLabelCancel.TabIndex = 4;
      m_linkLabelCancel.TabStop = true;
      m_linkLabelCancel.Text = "&Cancel";
      m_linkLabelCancel.LinkClicked += new LinkLabelLinkClickedEventHandler(OnLinkLabelCancelLinkClicked);
      m_label1.AutoSize = true;
      m_label1.BackColor = Color.Transparent;
      m_label1.Font = new Font("Tahoma", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
      m_label1.Location = new Point(13, 13);
      m_label1.Name = "label1";
      m_label1.Size = new Size(254, 19);
      m_label1.TabIndex = 0;
      m_label1.Text = "Available DravoTec  Extensions";
      m_linkLabel1.AutoSize = true;
      m_linkLabel1.BackColor = Color.Transparent;
      m_linkLabel1.LinkArea = new LinkArea(0, 0x19);
      m_linkLabel1.LinkColor = Color.FromArgb(83, 123, 219);
      m_linkLabel1.Location = new Point(430, 18);
      m_linkLabel1.Name = "linkLabel1";
      m_linkLabel1.Size = new Size(132, 13);
      m_linkLabel1.TabIndex = 2;
      m_linkLabel1.TabStop = true;
      m_linkLabel1.Text = "About DravoTec Extensions";
      m_linkLabel1.LinkClicked += new LinkLabelLinkClickedEventHandler(OnAboutLinkClicked);
      m_checkShowAutomatically.AutoSize = true;
      m_checkShowAutomatically.BackColor = Color.Transparent;
      m_checkShowAutomatically.Location = new Point(0x10, 0x10d);
      m_checkShowAutomatically.Name = "m_checkShowAutomatically";
      m_checkShowAutomatically.Size = new Size(0x135, 17);
      m_checkShowAutomatically.TabIndex = 3;
      m_checkShowAutomatically.Text = "&Show this screen when a Chart is dropped from the Toolbox";
      m_checkShowAutomatically.UseVisualStyleBackColor = false;
      m_extensionList.DrawMode = DrawMode.OwnerDrawVariable;
      m_extensionList.FormattingEnabled = true;
      m_extensionList.IntegralHeight = false;
      m_extensionList.Location = new Point(15, 0x27);
      m_extensionList.Name = "m_extensionList";
      m_extensionList.Size = new Size(0x228, 0xda);
      m_extensionList.TabIndex = 1;
      m_extensionList.DrawItem += new DrawItemEventHandler(OnDrawItem);
      m_extensionList.SelectedIndexChanged += new EventHandler(OnSelectionChanged);
      m_extensionList.MeasureItem += new MeasureItemEventHandler(OnMeasureItem);
      m_panelSelection.BackColor = SystemColors.Highlight;
      m_panelSelection.Controls.Add(m_imageSelected);
      m_panelSelection.Controls.Add(m_linkNotReferenced);
      m_panelSelection.Controls.Add(m_labelTitle);
      m_panelSelection.Controls.Add(m_checkBoxUse);
      m_panelSelection.Controls.Add(m_linkMore);
      m_panelSelection.Controls.Add(m_labelDescription);
      m_panelSelection.Controls.Add(m_labelNotInstalled);
      m_panelSelection.ForeColor = SystemColors.HighlightText;
      m_panelSelection.Location = new Point(14, 0x81);
      m_panelSelection.Margin = new Padding(3, 3, 3, 1);
      m_panelSelection.Name = "m_panelSelection";
      m_panelSelection.Size = new Size(0x229, 0x4c);
      m_panelSelection.TabIndex = 6;
      m_panelSelection.Visible = false;
      m_imageSelected.Location = new Point(6, 20);
      m_imageSelected.Name = "m_imageSelected";
      m_imageSelected.Size = new Size(0x30, 0x30);
      m_imageSelected.TabIndex = 6;
      m_imageSelected.TabStop = false;
      m_linkNotReferenced.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      m_linkNotReferenced.LinkArea = new LinkArea(0, 0x15);
      m_linkNotReferenced.LinkColor = SystemColors.HighlightText;
      m_linkNotReferenced.Location = new Point(0x1ec, 4);
      m_linkNotReferenced.Margin = new Padding(0, 3, 3, 3);
      m_linkNotReferenced.Name = "m_linkNotReferenced";
      m_linkNotReferenced.Size = new Size(0x3d, 0x1d);
      m_linkNotReferenced.TabIndex = 3;
      m_linkNotReferenced.TabStop = true;
      m_linkNotReferenced.Text = "Reference Problem ...";
      m_linkNotReferenced.Visible = false;
      m_linkNotReferenced.LinkClicked += new LinkLabelLinkClickedEventHandler(OnReferencesLinkClicked);
      m_labelTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      m_labelTitle.AutoSize = true;
      m_labelTitle.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
      m_labelTitle.Location = new Point(0x11, 1);
      m_labelTitle.Margin = new Padding(1, 3, 3, 3);
      m_labelTitle.Name = "m_labelTitle";
      m_labelTitle.Size = new Size(0x1c, 13);
      m_labelTitle.TabIndex = 1;
      m_labelTitle.Text = "Title";
      m_checkBoxUse.AutoSize = true;
      m_checkBoxUse.Location = new Point(1, 1);
      m_checkBoxUse.Margin = new Padding(3, 3, 1, 1);
      m_checkBoxUse.Name = "m_checkBoxUse";
      m_checkBoxUse.Size = new Size(15, 14);
      m_checkBoxUse.TabIndex = 0;
      m_checkBoxUse.CheckedChanged += new EventHandler(OnUseChanged);
      m_linkMore.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      m_linkMore.AutoSize = true;
      m_linkMore.LinkArea = new LinkArea(0, 8);
      m_linkMore.LinkColor = SystemColors.HighlightText;
      m_linkMore.Location = new Point(0x1ec, 0x39);
      m_linkMore.Name = "m_linkMore";
      m_linkMore.Size = new Size(0x2a, 13);
      m_linkMore.TabIndex = 4;
      m_linkMore.TabStop = true;
      m_linkMore.Text = "More ...";
      m_linkMore.LinkClicked += new LinkLabelLinkClickedEventHandler(OnMoreLinkClicked);
      m_labelDescription.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      m_labelDescription.Location = new Point(0x3d, 0x15);
      m_labelDescription.Margin = new Padding(3, 2, 1, 3);
      m_labelDescription.Name = "m_labelDescription";
      m_labelDescription.Size = new Size(0x1a8, 0x34);
      m_labelDescription.TabIndex = 2;
      m_labelDescription.Text = "Description";
      m_labelNotInstalled.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      m_labelNotInstalled.Location = new Point(0x1ec, 4);
      m_labelNotInstalled.Name = "m_labelNotInstalled";
      m_labelNotInstalled.Size = new Size(0x37, 0x1d);
      m_labelNotInstalled.TabIndex = 7;
      m_labelNotInstalled.Text = "Not Installed";
      m_linkLabelOk.AutoSize = true;
      m_linkLabelOk.BackColor = Color.Transparent;
      m_linkLabelOk.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
      m_linkLabelOk.LinkArea = new LinkArea(0, 6);
      m_linkLabelOk.LinkBehavior = LinkBehavior.HoverUnderline;
      m_linkLabelOk.LinkColor = Color.FromArgb(83, 0x7b, 0xdb);
      m_linkLabelOk.Location = new Point(0x224, 0x10c);
      m_linkLabelOk.Name = "m_linkLabelOk";
      m_linkLabelOk.Size = new Size(0x15, 15);
      m_linkLabelOk.TabIndex = 5;
      m_linkLabelOk.TabStop = true;
      m_linkLabelOk.Text = "&OK";
      m_linkLabelOk.UseCompatibleTextRendering = true;
      m_linkLabelOk.LinkClicked += new LinkLabelLinkClickedEventHandler(OnCancelLinkClicked);
      base.AcceptButton = m_linkLabelOk;
      base.CancelButton = m_linkLabelCancel;
      base.ClientSize = new Size(0x24a, 0x143);
      base.Controls.Add(m_linkLabelCancel);
      base.Controls.Add(m_linkLabelOk);
      base.Controls.Add(m_linkLabel1);
      base.Controls.Add(m_panelSelection);
      base.Controls.Add(m_extensionList);
      base.Controls.Add(m_label1);
      base.Controls.Add(m_checkShowAutomatically);
      this.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
      base.FormBorderStyle = FormBorderStyle.None;
      base.MaximizeBox = false;
      base.MinimizeBox = false;
      this.Name = "ExtensionManager";
      this.Text = "DravoTec Extension Manager";
      base.ShowInTaskbar = false;
      base.StartPosition = FormStartPosition.CenterParent;
      base.Load += new EventHandler(OnLoad);
      m_panelSelection.ResumeLayout(false);
      m_panelSelection.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_imageSelected)).EndInit();
      base.ResumeLayout(false);
      base.PerformLayout();
    }

    /// <summary>
    /// The caption uses the bold Tahoma font of the title label inside the selection panel.
    /// </summary>
    protected override Font CaptionFont
    {
      get
      {
        return m_labelTitle.Font;
      }
    }

    public ExtensionManager()
    {
      this.InitializeComponent();

      // Default timestamp passed to the service until LaunchDialog parses a stored
      // LastInfoFromService value.
      m_lastInfoFromService = new DateTime(0x7d5, 1, 1);
      base.Icon = ChartHelpers.GetResourceIcon("charticon.ico");
      base.Moveable = true;

      base.AutoScaleDimensions = new SizeF(96f, 96f);
      base.AutoScaleMode = AutoScaleMode.Dpi;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// The using block disposes the form after the dialog closes. The result is null when no dialog
    /// was needed or the user cancelled. Otherwise it holds only the extensions that were created.
    /// </summary>
    public static IComponent[] Launch(ITypeResolutionService typeResolution, IContainer container, Type componentType, bool newChart)
    {
      using (ExtensionManager extensionManager = new ExtensionManager())
      {
        return extensionManager.LaunchDialog(typeResolution, container, componentType, newChart);
      }
    }

    private IComponent[] LaunchDialog(ITypeResolutionService typeResolution, IContainer container, Type componentType, bool newChart)
    {
      // registryServiceTime holds the number of extension subkeys and is passed on to GetItems as
      // the array size.
      int registryServiceTime = 0;
      bool extensionShowUI = false;
      string key = null;
      ExtensionEntry[] oldItems = null;
      RegistryKey rk = null;
      IComponent[] extensions;
      string extensionPath = string.Format(CultureInfo.InvariantCulture, @"{0}\Extensions", new object[] { ProductInfo.RegistryPath });

      try
      {
        // OpenSubKey returns null when the key is absent. That case falls through to the null
        // check below without a message.
        rk = Registry.LocalMachine.OpenSubKey(extensionPath);
      }
      catch (Exception exception)
      {
        MessageBox.Show(string.Format(CultureInfo.CurrentCulture, "Can not read extension information from the registry.\n{0}", new object[] { exception.Message }), "Error ...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }

      if (rk == null)
        return null;

      registryServiceTime = rk.SubKeyCount;
      // bool.Parse accepts only "True" or "False" in any letter case, so the value is expected to
      // be written in that form, as SetItems does.
      extensionShowUI = bool.Parse((string)rk.GetValue("ShowUI", "False"));

      // No dialog is shown when there are no extension subkeys, or when a new chart is dropped and
      // ShowUI is off. For example, newChart true and ShowUI "False" returns null at once.
      if ((!extensionShowUI && newChart) || registryServiceTime == 0)
      {
        rk.Close();
        return null;
      }

      m_aboutExtensionsUrl = (string)rk.GetValue("AboutExtensions");
      m_aboutReferencesUrl = (string)rk.GetValue("AboutReferences");
      m_serviceUrl = (string)rk.GetValue("ServiceUrl");
      m_doNewInfoRequest = bool.Parse((string)rk.GetValue("CheckForNew", "True"));

      try
      {
        // A missing or unparsable value leaves the constructor's default timestamp in place. The
        // empty catch also covers the null that GetValue returns when the value is absent.
        m_lastInfoFromService = DateTime.Parse((string)rk.GetValue("LastInfoFromService"), CultureInfo.InvariantCulture);
      }
      catch
      {
      }

      // The resulting name is used in two ways: as the namespace segment in GetFullName and as the
      // text searched for in each extension's Platform value.
      key = WizardHost.ResolveDesignerName("DravoTec", componentType);
      // GetItems closes rk when it finishes, so it is not closed again on this path.
      oldItems = this.GetItems(rk, typeResolution, key, newChart, registryServiceTime);
      m_imageNew = ChartHelpers.GetResourceBitmap("new.gif");
      m_extensionList.Items.AddRange(oldItems);
      m_checkShowAutomatically.Checked = extensionShowUI;
      // For a new chart only the OK link is offered.
      m_linkLabelCancel.Visible = !newChart;

      // The cancel path still owns the "new" image and every entry's bitmap, so it disposes them
      // here. On the OK path SetItems disposes the entry icons instead.
      if (ShowDialog() != DialogResult.OK)
      {
        m_imageNew.Dispose();

        foreach (ExtensionEntry item in m_extensionList.Items)
        {
          if (item.Icon != null)
            item.Icon.Dispose();
        }

        return null;
      }

      m_imageNew.Dispose();
      int newCount = m_extensionList.Items.Count;

      ExtensionEntry[] newItems = new ExtensionEntry[newCount];
      m_extensionList.Items.CopyTo(newItems, 0);
      bool mustWarn = false;
      bool notReferenced = false;
      // Sized for the worst case and filled from the front. For example, five entries, two ticked
      // and installed, one failing to load: extensionCount ends at 1 and the returned array has
      // length 1.
      extensions = new IComponent[newCount];
      int extensionCount = 0;

      for (int index = 0; index < newItems.Length; index++)
      {
        ExtensionEntry entry = newItems[index];

        // Unticked entries are skipped, and so are entries listed only from the service, because
        // their assembly is not installed.
        if (!entry.IsUsed || !entry.IsInstalled)
          continue;

        IComponent component = null;

        try
        {
          AssemblyName asmName = new AssemblyName(this.GetFullName(entry.AssemblyName, key));
          // The reference is added to the project before the assembly is fetched, so the designer
          // knows about it.
          typeResolution.ReferenceAssembly(asmName);

          try
          {
            Assembly asm = typeResolution.GetAssembly(asmName);
            component = asm.CreateInstance(this.GetFullName(entry.ClassName, key)) as IComponent;

            // A warning is raised if either the chart's own assembly or the extension assembly is
            // not accepted by AssemblyFilter.
            if (!AssemblyFilter.IsAllowed(componentType.Assembly) || !AssemblyFilter.IsAllowed(asm))
              mustWarn = true;
          }
          catch
          {
            // If the designer cannot resolve or instantiate the extension, the assembly is loaded
            // directly, and the result is always flagged for the warning dialog.
            Assembly asmX = Assembly.Load(asmName);
            component = asmX.CreateInstance(this.GetFullName(entry.ClassName, key)) as IComponent;
            mustWarn = true;
          }
        }
        catch (Exception ex)
        {
          // If both loading paths fail, the outer catch reports the extension by name and leaves
          // component null, so it is left out of the result.
          MessageBox.Show(string.Format(CultureInfo.CurrentCulture, "Can not load extension: {0}\n{1}", new object[] { entry.Name, ex.Message }), "Error ...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        // This runs whether or not loading succeeded, so any ticked, installed entry without a
        // reference triggers the warning.
        if (!entry.IsReferenced)
          notReferenced = true;

        if (component != null)
          extensions[extensionCount++] = component;
      }

      // The ticks, the ShowUI choice and the service timestamp are persisted before the components
      // are added to the container.
      this.SetItems(extensionPath, newItems, newChart);
      IComponent[] _extensions = new IComponent[extensionCount];
      Array.Copy(extensions, _extensions, extensionCount);

      if (container != null)
      {
        foreach (IComponent extension in _extensions)
          container.Add(extension);
      }

      if (mustWarn || notReferenced)
      {
        WarnAboutReferenceProblem warning = new WarnAboutReferenceProblem();
        warning.ShowDialog();
      }

      return _extensions;
    }

    private ExtensionEntry[] GetItems(RegistryKey root, ITypeResolutionService typeResolution, string nsName, bool newChart, int subKeyCount)
    {
      // The root key's ReferenceProblem text is searched for the platform name. A match switches
      // to the stricter check below, where being referenced needs a file path from the designer.
      bool refProblem = ((string)root.GetValue("ReferenceProblem", string.Empty)).Contains(nsName);
      string[] subKeyNames = root.GetSubKeyNames();
      // Sized to the subkey count and trimmed at the end by Array.Resize to the entries whose
      // Platform value names this platform.
      ExtensionEntry[] items = new ExtensionEntry[subKeyCount];
      int itemCount = 0;

      for (int i = 0; i < subKeyCount; i++)
      {
        RegistryKey rk = root.OpenSubKey(subKeyNames[i]);

        ExtensionEntry entry = new ExtensionEntry();
        entry.Name = subKeyNames[i];
        entry.Description = (string)rk.GetValue("Description");
        // The assembly name defaults to the subkey name. GetFullName later adds the prefix, for
        // example "DravoTec.WinForms.<name>".
        entry.AssemblyName = (string)rk.GetValue("Assembly", subKeyNames[i]);
        entry.ClassName = (string)rk.GetValue("ClassName");
        entry.MoreUrl = (string)rk.GetValue("MoreUrl");
        // Stored ticks are restored only for a new chart. When the dialog is opened on an existing
        // chart every entry starts unticked.
        entry.IsUsed = newChart ? bool.Parse((string)rk.GetValue("Use", "False")) : false;
        entry.IsNew = bool.Parse((string)rk.GetValue("IsNew", "False"));
        entry.Icon = this.GetIcon((byte[])rk.GetValue("Icon"));
        entry.IsNewControl = bool.Parse((string)rk.GetValue("NewControl", "False"));
        entry.IsCombinable = bool.Parse((string)rk.GetValue("Combinable", "False"));

        string platform = (string)rk.GetValue("Platform", "WinForms,WebForms");

        rk.Close();
        // This is a substring test, so the default "WinForms,WebForms" matches both platform
        // names.
        bool found = platform.IndexOf(nsName) >= 0;

        if (!found)
          continue;

        AssemblyName asmName = new AssemblyName(this.GetFullName(entry.AssemblyName, nsName));
        Assembly asm = null;

        try
        {
          switch (nsName)
          {
            case "WebForms":
              // WebForms assemblies are loaded directly. Other platforms go through the designer's
              // type resolution. A load failure is swallowed and leaves asm null.
              asm = Assembly.Load(asmName);
              break;
            default:
              asm = typeResolution.GetAssembly(asmName);
              break;
          }
        }
        catch
        {
        }

        if (newChart || !refProblem)
        {
          // Without a recorded reference problem, or for a new chart, one successful load marks
          // the entry both installed and referenced.
          entry.IsInstalled = entry.IsReferenced = (asm != null);
        }
        else
        {
          string filePath = null;

          if (asm != null)
          {
            filePath = typeResolution.GetPathOfAssembly(asm.GetName());
            entry.IsInstalled = true;
          }

          // Here an assembly that loads but has no path known to the designer counts as installed
          // but not referenced. The row then shows the "Reference Problem" link.
          entry.IsReferenced = (filePath != null);
        }

        items[itemCount] = entry;
        itemCount++;
      }

      root.Close();
      Array.Resize(ref items, itemCount);
      return items;
    }

    private void SetItems(string registryPath, ExtensionEntry[] items, bool newChart)
    {
      RegistryKey rkRoot;

      try
      {
        // If the key cannot be opened for writing, nothing is saved and the method returns.
        rkRoot = Registry.LocalMachine.OpenSubKey(registryPath, true);
      }
      catch
      {
        return;
      }

      for (int index = 0; index < items.Length; index++)
      {
        ExtensionEntry entry = items[index];
        RegistryKey rk = rkRoot.OpenSubKey(entry.Name, true);

        // A missing subkey means the entry came from the web service. Its metadata is written once
        // and IsNew is cleared, so the next run no longer shows it as new.
        if (rk == null)
        {
          rk = rkRoot.CreateSubKey(entry.Name);
          this.SetRegistryValue(rk, "Name", entry.Name);
          this.SetRegistryValue(rk, "Description", entry.Description);
          this.SetRegistryValue(rk, "Assembly", entry.AssemblyName);
          this.SetRegistryValue(rk, "ClassName", entry.ClassName);
          this.SetRegistryValue(rk, "Name", entry.Name);
          this.SetRegistryValue(rk, "MoreUrl", entry.MoreUrl);
          // GetIconBuffer returns null when there is no icon or encoding fails. The byte[]
          // overload then skips the write.
          this.SetRegistryValue(rk, "Icon", GetIconBuffer(entry.Icon));
          this.SetRegistryValue(rk, "IsNew", false);
        }

        if (newChart)
        {
          // Ticks are stored only for a new chart, matching GetItems, which restores them only in
          // that case.
          this.SetRegistryValue(rk, "Use", entry.IsUsed.ToString());
        }

        rk.Close();

        // The icons are released here because LaunchDialog does not dispose them on the OK path.
        if (entry.Icon != null)
        {
          entry.Icon.Dispose();
        }
      }

      this.SetRegistryValue(rkRoot, "ShowUI", m_checkShowAutomatically.Checked.ToString());
      // The invariant culture matches the DateTime.Parse call in LaunchDialog, so the value
      // round-trips between runs.
      this.SetRegistryValue(rkRoot, "LastInfoFromService", m_lastInfoFromService.ToString(CultureInfo.InvariantCulture));
      rkRoot.Close();
    }

    /// <summary>
    /// Decodes base64 text and hands the bytes to the byte[] overload. Null input and malformed
    /// text both give null.
    /// </summary>
    private Bitmap GetIcon(string iconbase64)
    {
      if (iconbase64 == null)
        return null;

      try
      {
        byte[] icon = Convert.FromBase64String(iconbase64);

        return this.GetIcon(icon);
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Encodes the bitmap as PNG bytes for the registry. The stream is rewound to position 0 before
    /// reading, because Save leaves it at the end.
    /// </summary>
    private byte[] GetIconBuffer(Bitmap icon)
    {
      if (icon == null)
        return null;

      try
      {
        Stream fileStream = new MemoryStream();

        icon.Save(fileStream, System.Drawing.Imaging.ImageFormat.Png);
        fileStream.Flush();
        byte[] buffer = new byte[fileStream.Length];
        fileStream.Position = 0;
        fileStream.Read(buffer, 0, buffer.Length);
        fileStream.Close();

        return buffer;
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// The bitmap is copied into a new Bitmap so that the result no longer depends on the memory
    /// stream, which GDI+ would otherwise need to keep open. Bytes that do not form an image give
    /// null.
    /// </summary>
    private Bitmap GetIcon(byte[] icon)
    {
      if (icon == null)
        return null;

      try
      {
        Stream fileStream = new MemoryStream(icon, false);
        Bitmap source = new Bitmap(fileStream);
        Bitmap bitmap = new Bitmap(source);
        source.Dispose();
        fileStream.Close();

        return bitmap;
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Prefixes a name with the platform namespace. Example: ("Maps", "WinForms") gives
    /// "DravoTec.WinForms.Maps".
    /// </summary>
    private string GetFullName(string atomicName, string nsName)
    {
      return string.Format(CultureInfo.InvariantCulture, "DravoTec.{0}.{1}", new object[] { nsName, atomicName });
    }

    /// <summary>
    /// The three overloads quietly ignore registry write denial. The string and byte[] forms also
    /// skip null data, so optional fields stay absent instead of failing.
    /// </summary>
    private void SetRegistryValue(RegistryKey rk, string value, string data)
    {
      if (data != null)
      {
        try
        {
          rk.SetValue(value, data);
        }
        catch (System.UnauthorizedAccessException)
        {
        }
      }
    }

    private void SetRegistryValue(RegistryKey rk, string value, bool data)
    {
      try
      {
        // Booleans are stored as "True" or "False" text, the form that bool.Parse in GetItems
        // reads back.
        rk.SetValue(value, data.ToString());
      }
      catch (System.UnauthorizedAccessException)
      {
      }
    }

    private void SetRegistryValue(RegistryKey rk, string value, byte[] data)
    {
      if (data != null)
      {
        try
        {
          rk.SetValue(value, data);
        }
        catch (System.UnauthorizedAccessException)
        {
        }
      }
    }

    private void OnItemCheck(object sender, ItemCheckEventArgs e)
    {
      ((ExtensionEntry)m_extensionList.Items[e.Index]).IsUsed = e.NewValue == CheckState.Checked;
    }

    /// <summary>
    /// Selects the first ticked entry, or the first row if none is ticked. OnSelectionChanged is
    /// called directly so the selection panel is laid out even if the selection event did not fire.
    /// </summary>
    private void OnLoad(object sender, EventArgs e)
    {
      int count = 0;
      int selection = 0;

      foreach (ExtensionEntry entry in m_extensionList.Items)
      {
        if (entry.IsUsed)
        {
          selection = count;
          break;
        }

        count++;
      }

      if (m_extensionList.Items.Count > 0)
      {
        m_extensionList.SelectedIndex = selection;
        this.OnSelectionChanged(this, EventArgs.Empty);
      }

      if (m_doNewInfoRequest)
      {
        // The service call runs on a separate thread so the dialog stays responsive. The result
        // comes back through BeginInvoke.
        Thread t = new Thread(this.GetInfosFromService);
        t.Start();
      }
    }

    /// <summary>
    /// This handler is wired to the OK link and closes the dialog with DialogResult.OK, which is
    /// the result LaunchDialog acts on.
    /// </summary>
    private void OnCancelLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      DialogResult = DialogResult.OK;
      this.Close();
    }

    private void OnLinkLabelCancelLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      this.Close();
    }

    /// <summary>
    /// Runs on the worker thread. The answer is stored in m_serviceInfos and then processed on the
    /// UI thread, because list items may only be changed there. Any failure, including a missing
    /// service URL, is swallowed and the list stays as it is.
    /// </summary>
    private void GetInfosFromService()
    {
      try
      {
        Delegate callInsert = new PopulateListCallback(GetInfosFromServiceDone);
        ExtensionService.WebService extService = new ExtensionService.WebService();
        extService.Url = m_serviceUrl;
        m_serviceInfos = extService.GetExtensionInfo(m_lastInfoFromService);

        if (m_serviceInfos != null)
        {
          this.BeginInvoke(callInsert);
        }
      }
      catch
      {
      }
    }

    private void GetInfosFromServiceDone()
    {
      ExtensionService.ExtensionInfo[] extensions = m_serviceInfos;

      foreach (ExtensionService.ExtensionInfo extInfo in extensions)
      {
        // An extension installed or kept in the registry from an earlier answer is listed once: its key name
        // matches without regard to case, as registry key names do.
        bool listed = false;
        foreach (ExtensionEntry item in m_extensionList.Items)
          listed |= string.Equals(item.Name, extInfo.name, StringComparison.OrdinalIgnoreCase);
        if (listed)
          continue;

        ExtensionEntry entry = new ExtensionEntry();
        entry.Name = extInfo.name;
        entry.AssemblyName = extInfo.assemblyName;
        entry.ClassName = extInfo.className;
        entry.Description = extInfo.description;
        entry.MoreUrl = extInfo.moreUrl;
        entry.Icon = this.GetIcon(extInfo.uuCodedIcon);
        entry.IsCombinable = extInfo.combinable;
        entry.IsNewControl = extInfo.newControl;
        entry.IsNew = true;
        entry.IsReferenced = false;
        entry.IsInstalled = false;
        m_extensionList.Items.Add(entry);
      }

      // The new timestamp reaches the registry only if the user then confirms with OK, through
      // SetItems.
      m_lastInfoFromService = DateTime.UtcNow;
      m_serviceInfos = null;
    }

    private void OnAboutLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      ChartHelpers.OpenInWebBrowser(m_aboutExtensionsUrl);
    }

    private void OnReferencesLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      if (m_selectedEntry != null)
      {
        ChartHelpers.OpenInWebBrowser(m_aboutReferencesUrl);
      }
    }

    private void OnMoreLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      if (m_selectedEntry != null)
      {
        ChartHelpers.OpenInWebBrowser(m_selectedEntry.MoreUrl);
      }
    }

    /// <summary>
    /// The selected row is not painted. Instead the selection panel is moved over its bounds and
    /// shown. Other rows in the Selected state are skipped, and the remaining rows get a flat check
    /// box (only when installed), the name, and the optional "new" image.
    /// </summary>
    private void OnDrawItem(object sender, DrawItemEventArgs e)
    {
      if (m_lockLoop)
        return;

      ExtensionEntry entry = (ExtensionEntry)m_extensionList.Items[e.Index];
      const int boxToTextMargin = 2;

      if (m_selectedEntry == entry)
      {
        m_panelSelection.Location = e.Bounds.Location;
        m_panelSelection.Width = e.Bounds.Width;
        m_panelSelection.Show();
        return;
      }

      if ((e.State & DrawItemState.Selected) != 0)
        return;

      Brush br = new SolidBrush(e.BackColor);
      e.Graphics.FillRectangle(br, e.Bounds);
      br.Dispose();

      Rectangle boxBounds = e.Bounds;
      boxBounds.Size = SystemInformation.MenuCheckSize;

      if (entry.IsInstalled)
      {
        ButtonState s = entry.IsUsed ? ButtonState.Checked : ButtonState.Normal;
        ControlPaint.DrawCheckBox(e.Graphics, boxBounds, s | ButtonState.Flat);
      }

      Rectangle currBounds = e.Bounds;
      Brush text = new SolidBrush(e.ForeColor);
      currBounds.X += boxBounds.Width + boxToTextMargin;
      StringFormat sf = new StringFormat(StringFormat.GenericDefault);
      sf.LineAlignment = StringAlignment.Center;
      sf.Alignment = StringAlignment.Near;
      e.Graphics.DrawString(entry.Name, e.Font, text, currBounds, sf);
      sf.Dispose();
      text.Dispose();

      if (m_imageNew != null && entry.IsNew)
      {
        SizeF SIZE = e.Graphics.MeasureString(entry.Name, e.Font);
        Size size = SIZE.ToSize();
        // The image sits right after the measured name and is centred vertically. For example,
        // bounds 20 to 40 with a 12-pixel image gives (20 + 40 - 12) / 2 = 24, so the image spans
        // 24 to 36.
        e.Graphics.DrawImageUnscaled(m_imageNew, 
          currBounds.X + size.Width, 
          (e.Bounds.Y + e.Bounds.Bottom - m_imageNew.Height) / 2);
      }
    }

    /// <summary>
    /// Ticking an entry that is not combinable clears every other non-combinable entry, while
    /// combinable ones are kept. For example, with A and B not combinable and C combinable, and A
    /// and C ticked, ticking B leaves B and C ticked.
    /// </summary>
    private void SetUse(bool use)
    {
      if (!m_selectedEntry.IsCombinable && use)
      {
        foreach (ExtensionEntry entry in m_extensionList.Items)
        {
          if (!entry.IsCombinable)
          {
            entry.IsUsed = false;
          }
        }

        // Repaints the rows so that cleared check boxes disappear.
        m_extensionList.Refresh();
      }

      m_selectedEntry.IsUsed = use;
    }

    /// <summary>
    /// m_lockLoop guards this handler because the remove and insert calls below raise selection,
    /// measure and draw events again. Re-inserting the selected item while m_measureSelection is
    /// set makes OnMeasureItem give it the panel's height. The previously selected row is
    /// re-inserted afterwards with the flag cleared, so it shrinks back to normal height.
    /// </summary>
    private void OnSelectionChanged(object sender, EventArgs e)
    {
      if (m_lockLoop)
        return;

      int index = m_extensionList.SelectedIndex;

      if (index == m_currExtension)
        return;

      m_lockLoop = true;
      m_extensionList.BeginUpdate();
      m_selectedEntry = (ExtensionEntry)m_extensionList.SelectedItem;

      if (m_selectedEntry.IsInstalled)
      {
        Rectangle boxBounds = m_extensionList.GetItemRectangle(index);
        boxBounds.Width = m_checkBoxUse.Width;
        boxBounds.Height = m_checkBoxUse.Height;

        // A click that lands within a check-box-sized area at the row's top-left corner toggles
        // the tick. Clicking anywhere else only selects the row.
        if (boxBounds.Contains(m_extensionList.PointToClient(Control.MousePosition)))
        {
          this.SetUse(!m_selectedEntry.IsUsed);
        }
      }

      // The panel becomes a child of the list box so that the row bounds given to OnDrawItem place
      // it correctly.
      m_panelSelection.Parent = m_extensionList;
      m_checkBoxUse.Visible = m_selectedEntry.IsInstalled;
      m_checkBoxUse.Checked = m_selectedEntry.IsUsed;
      m_labelTitle.Text = m_selectedEntry.Name;
      m_labelDescription.Text = m_selectedEntry.Description;
      m_linkNotReferenced.Visible = m_selectedEntry.IsInstalled && !m_selectedEntry.IsReferenced;
      m_labelNotInstalled.Visible = !m_selectedEntry.IsInstalled;
      m_imageSelected.Image = m_selectedEntry.Icon;
      m_measureSelection = true;
      m_extensionList.Items.RemoveAt(index);
      m_extensionList.Items.Insert(index, m_selectedEntry);
      m_extensionList.SelectedIndex = index;
      m_measureSelection = false;

      if (m_currExtension != -1)
      {
        object previous = m_extensionList.Items[m_currExtension];
        m_extensionList.Items.RemoveAt(m_currExtension);
        m_extensionList.Items.Insert(m_currExtension, previous);
      }

      m_extensionList.EndUpdate();
      m_currExtension = index;
      m_lockLoop = false;
    }

    /// <summary>
    /// Setting m_checkBoxUse.Checked inside OnSelectionChanged raises this event while m_lockLoop
    /// is set. The guard keeps that from calling SetUse again.
    /// </summary>
    private void OnUseChanged(object sender, EventArgs e)
    {
      if (m_lockLoop)
        return;

      if (m_selectedEntry != null)
      {
        this.SetUse(m_checkBoxUse.Checked);
      }
    }

    private void OnMeasureItem(object sender, MeasureItemEventArgs e)
    {
      if (m_measureSelection)
      {
        e.ItemHeight = m_panelSelection.Height;
      }
      else
        e.ItemHeight += 4;
    }

    private ExtensionEntry m_selectedEntry;
    private string m_aboutReferencesUrl;
    private string m_aboutExtensionsUrl;
    private string m_serviceUrl;
    private DateTime m_lastInfoFromService;
    private bool m_doNewInfoRequest;
    private Image m_imageNew;
    /// <summary>
    /// m_lockLoop is set while OnSelectionChanged rebuilds rows. m_measureSelection is set only
    /// while the selected row is re-inserted.
    /// </summary>
    private bool m_lockLoop;
    private bool m_measureSelection;
    /// <summary>
    /// Written by the worker thread and read and cleared on the UI thread in
    /// GetInfosFromServiceDone.
    /// </summary>
    private ExtensionService.ExtensionInfo[] m_serviceInfos;
    /// <summary>
    /// Index of the row currently shown expanded. -1 means no row has been selected yet.
    /// </summary>
    private int m_currExtension = -1;
    #region Windows Form Designer generated code
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.CheckBox m_checkShowAutomatically;
    private System.Windows.Forms.ListBox m_extensionList;
    private System.Windows.Forms.Panel m_panelSelection;
    private System.Windows.Forms.Label m_labelDescription;
    private System.Windows.Forms.LinkLabel m_linkMore;
    private System.Windows.Forms.CheckBox m_checkBoxUse;
    private System.Windows.Forms.Label m_labelTitle;
    private System.Windows.Forms.LinkLabel m_linkNotReferenced;
    private System.Windows.Forms.Label m_label1;
    private System.Windows.Forms.LinkLabel m_linkLabel1;
    private PictureBox m_imageSelected;
    private Label m_labelNotInstalled;
    private LinkLabel m_linkLabelOk;
    private System.Windows.Forms.LinkLabel m_linkLabelCancel;
    #endregion
  }
}
