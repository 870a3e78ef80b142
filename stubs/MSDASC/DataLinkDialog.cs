// Stands in for the OLE DB Service Component's "Data Link Properties" dialog (COM library
// MSDASC): the provider, the data source, the initial catalog and either integrated security or a
// user name and password, put together as an OLE DB connection string the way the data link
// dialog writes it ("Provider=...;Integrated Security=SSPI;Persist Security Info=False;...").
namespace MSDASC
{
  using System;
  using System.Data.Common;
  using System.Drawing;
  using System.Windows.Forms;
  using Microsoft.Win32;

  internal sealed class DataLinkDialog : Form
  {
    private ComboBox provider = new ComboBox();
    private TextBox dataSource = new TextBox();
    private TextBox catalog = new TextBox();
    private CheckBox integrated = new CheckBox();
    private TextBox userName = new TextBox();
    private TextBox password = new TextBox();
    private CheckBox savePassword = new CheckBox();
    private Button ok = new Button();
    private Button cancel = new Button();

    internal DataLinkDialog()
    {
      Text = "Data Link Properties";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      ClientSize = new Size(380, 250);

      int y = 12;
      AddRow("&Provider:", provider, ref y);
      provider.DropDownStyle = ComboBoxStyle.DropDown;
      foreach (string name in RegisteredProviders()) provider.Items.Add(name);
      AddRow("&Data source:", dataSource, ref y);
      AddRow("Initial &catalog:", catalog, ref y);
      integrated.Text = "Use Windows NT &Integrated security";
      integrated.Location = new Point(120, y);
      integrated.Size = new Size(250, 20);
      integrated.CheckedChanged += delegate { UpdateControls(); };
      Controls.Add(integrated);
      y += 28;
      AddRow("&User name:", userName, ref y);
      password.UseSystemPasswordChar = true;
      AddRow("Pass&word:", password, ref y);
      savePassword.Text = "&Allow saving password";
      savePassword.Location = new Point(120, y);
      savePassword.Size = new Size(250, 20);
      Controls.Add(savePassword);

      ok.Text = "OK";
      ok.DialogResult = DialogResult.OK;
      ok.Location = new Point(ClientSize.Width - 170, ClientSize.Height - 34);
      cancel.Text = "Cancel";
      cancel.DialogResult = DialogResult.Cancel;
      cancel.Location = new Point(ClientSize.Width - 88, ClientSize.Height - 34);
      Controls.Add(ok);
      Controls.Add(cancel);
      AcceptButton = ok;
      CancelButton = cancel;
      provider.TextChanged += delegate { UpdateControls(); };
      UpdateControls();
    }

    private void AddRow(string label, Control field, ref int y)
    {
      Label caption = new Label();
      caption.Text = label;
      caption.Location = new Point(12, y + 3);
      caption.Size = new Size(105, 20);
      field.Location = new Point(120, y);
      field.Size = new Size(248, 22);
      Controls.Add(caption);
      Controls.Add(field);
      y += 28;
    }

    private void UpdateControls()
    {
      userName.Enabled = !integrated.Checked;
      password.Enabled = !integrated.Checked;
      savePassword.Enabled = !integrated.Checked;
      ok.Enabled = provider.Text.Trim().Length > 0;
    }

    /// <summary>
    /// The OLE DB providers registered on this machine: the ProgIDs of the classes under
    /// HKEY_CLASSES_ROOT\CLSID that carry an "OLE DB Provider" key.
    /// </summary>
    private static string[] RegisteredProviders()
    {
      System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
      try
      {
        using (RegistryKey classes = Registry.ClassesRoot.OpenSubKey("CLSID"))
        {
          if (classes == null) return names.ToArray();
          foreach (string clsid in classes.GetSubKeyNames())
          {
            using (RegistryKey entry = classes.OpenSubKey(clsid))
            using (RegistryKey marker = entry == null ? null : entry.OpenSubKey("OLE DB Provider"))
            using (RegistryKey progId = marker == null ? null : entry.OpenSubKey("ProgID"))
            {
              string name = progId == null ? null : progId.GetValue(null) as string;
              if (!string.IsNullOrEmpty(name) && !names.Contains(name)) names.Add(name);
            }
          }
        }
      }
      catch (Exception)
      {
        // No registry to read: the provider is typed in.
      }
      names.Sort(StringComparer.OrdinalIgnoreCase);
      return names.ToArray();
    }

    internal string ConnectionString
    {
      get
      {
        DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
        builder["Provider"] = provider.Text.Trim();
        if (integrated.Checked)
          builder["Integrated Security"] = "SSPI";
        else if (password.Text.Length > 0)
          builder["Password"] = password.Text;
        builder["Persist Security Info"] = !integrated.Checked && savePassword.Checked ? "True" : "False";
        if (!integrated.Checked && userName.Text.Length > 0) builder["User ID"] = userName.Text;
        if (catalog.Text.Trim().Length > 0) builder["Initial Catalog"] = catalog.Text.Trim();
        if (dataSource.Text.Trim().Length > 0) builder["Data Source"] = dataSource.Text.Trim();
        return builder.ConnectionString;
      }
    }
  }
}
