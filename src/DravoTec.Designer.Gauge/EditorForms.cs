/*
 * The small forms and drop-down bodies behind the gauge editors: the macro list of the tool-tip
 * dialog, the value entry (ObjectValueForm) and the value-or-binding drop-down of data-bound
 * values, the callback-service picker, the rows that add a data adapter to the form, and the
 * base of the designer's forms.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DravoTec.Designer.Gauge;

/// <summary>
/// The list of tool-tip macros. Picking one (click or Enter) or leaving the list raises FocusedOut;
/// InsertedMacros is then the picked macro, or empty.
/// </summary>
internal class MacroList : ListBox
{
	private static readonly string[][] Macros = new string[][]
	{
		new string[] { "%v", "Value" },
		new string[] { "%n", "Minimum of the scale" },
		new string[] { "%x", "Maximum of the scale" },
	};

	private readonly DesignSite site;
	private bool raised;

	public event EventHandler FocusedOut;

	public MacroList(DesignSite site)
	{
		this.site = site;
		IntegralHeight = false;
		Size = new Size(220, 70);
		Fill();
	}

	private void Fill()
	{
		Items.Clear();
		foreach (string[] macro in Macros)
			Items.Add(string.Format("{0}  {1}", macro[0], macro[1]));
	}

	/// <summary>The macro picked, for example "%v"; empty when none is picked.</summary>
	public string InsertedMacros
	{
		get { return SelectedIndex < 0 ? string.Empty : Macros[SelectedIndex][0]; }
	}

	public override void Refresh()
	{
		Fill();
		SelectedIndex = -1;
		raised = false;
		base.Refresh();
	}

	private void RaiseFocusedOut()
	{
		if (raised)
			return;
		raised = true;
		if (FocusedOut != null)
			FocusedOut(this, EventArgs.Empty);
	}

	protected override void OnMouseClick(MouseEventArgs e)
	{
		base.OnMouseClick(e);
		if (SelectedIndex >= 0)
			RaiseFocusedOut();
	}

	protected override bool ProcessDialogKey(Keys keyData)
	{
		if (keyData == Keys.Enter || keyData == Keys.Escape)
		{
			if (keyData == Keys.Escape)
				SelectedIndex = -1;
			RaiseFocusedOut();
			return true;
		}
		return base.ProcessDialogKey(keyData);
	}

	protected override void OnLostFocus(EventArgs e)
	{
		base.OnLostFocus(e);
		if (Visible)
			RaiseFocusedOut();
	}
}

/// <summary>
/// Drop-down body that edits a plain value: text typed in the box becomes a number, a date or a
/// string, following the type of the value it started with. Enter closes the drop-down.
/// </summary>
internal class ObjectValueForm : UserControl
{
	private readonly IWindowsFormsEditorService editorService;
	private readonly CultureInfo culture;
	private readonly Label labelTitle;
	private readonly TextBox textValue;
	private Type valueType = typeof(string);
	private object original;

	public ObjectValueForm(IWindowsFormsEditorService editorService, CultureInfo culture)
	{
		this.editorService = editorService;
		this.culture = culture ?? CultureInfo.CurrentCulture;
		labelTitle = new Label();
		labelTitle.Dock = DockStyle.Top;
		labelTitle.Height = 18;
		textValue = new TextBox();
		textValue.Dock = DockStyle.Top;
		textValue.KeyDown += new KeyEventHandler(TextValueKeyDown);
		Controls.Add(textValue);
		Controls.Add(labelTitle);
		Size = new Size(200, labelTitle.Height + textValue.Height + 4);
	}

	public string Title
	{
		get { return labelTitle.Text; }
		set { labelTitle.Text = value; }
	}

	/// <summary>The text typed, as a value of the type the edited value had; the old value when it does not parse.</summary>
	public object Value
	{
		get
		{
			string text = textValue.Text;
			try
			{
				if (valueType == typeof(DateTime))
					return DateTime.Parse(text, culture);
				if (GaugeDesignerHelpers.IsNumericType(valueType))
					return Convert.ChangeType(double.Parse(text, NumberStyles.Float | NumberStyles.AllowThousands, culture), valueType, culture);
				return text;
			}
			catch (FormatException)
			{
				return original;
			}
			catch (OverflowException)
			{
				return original;
			}
		}
		set
		{
			original = value;
			valueType = value == null ? typeof(string) : value.GetType();
			textValue.Text = value == null ? string.Empty : Convert.ToString(value, culture);
		}
	}

	/// <summary>The text box, for the value-or-binding drop-down that hosts this form.</summary>
	internal TextBox ValueBox
	{
		get { return textValue; }
	}

	private void TextValueKeyDown(object sender, KeyEventArgs e)
	{
		if (e.KeyCode == Keys.Enter && editorService != null)
		{
			e.Handled = true;
			editorService.CloseDropDown();
		}
	}
}

/// <summary>
/// The state of one edit of a value that can be data bound: the value typed and the binding
/// picked, with what the drop-down needs to show both.
/// </summary>
internal class LocationEditSession
{
	private readonly CultureInfo culture;
	private readonly IWindowsFormsEditorService editorService;
	private readonly IServiceProvider serviceProvider;
	private readonly ITypeDescriptorContext context;
	private DesignBindingWrapper binding;
	private object value;

	public LocationEditSession(CultureInfo culture, IWindowsFormsEditorService editorService, IServiceProvider serviceProvider, ITypeDescriptorContext context, DesignBindingWrapper binding)
	{
		this.culture = culture;
		this.editorService = editorService;
		this.serviceProvider = serviceProvider;
		this.context = context;
		this.binding = binding;
	}

	public object Value
	{
		get { return value; }
		set { this.value = value; }
	}

	public DesignBindingWrapper Binding
	{
		get { return binding; }
		set { binding = value; }
	}

	internal CultureInfo Culture { get { return culture; } }
	internal IWindowsFormsEditorService EditorService { get { return editorService; } }
	internal IServiceProvider ServiceProvider { get { return serviceProvider; } }
	internal ITypeDescriptorContext Context { get { return context; } }
}

/// <summary>
/// Drop-down of a data-bound value: the initial value on top and the binding picker below it.
/// What is typed goes to the session's Value; a binding picked goes to its Binding.
/// </summary>
internal class LocationDropDown : UserControl
{
	private readonly LocationEditSession session;
	private readonly ObjectValueForm valueForm;
	private readonly DataBindingDropDown bindingPicker;

	public LocationDropDown(LocationEditSession session)
	{
		this.session = session;
		valueForm = new ObjectValueForm(session.EditorService, session.Culture);
		valueForm.Title = ObjectValueEditor.InitialValueLabel;
		valueForm.Dock = DockStyle.Top;
		bindingPicker = new DataBindingDropDown(session.EditorService, session.ServiceProvider, session.Context, session.Binding);
		bindingPicker.Dock = DockStyle.Fill;
		Controls.Add(bindingPicker);
		Controls.Add(valueForm);
		Size = new Size(Math.Max(valueForm.Width, bindingPicker.Width), valueForm.Height + bindingPicker.Height);
	}

	/// <summary>The session gets its value after this drop-down is made, so the value is shown when it opens.</summary>
	protected override void OnLoad(EventArgs e)
	{
		base.OnLoad(e);
		valueForm.Value = session.Value;
		valueForm.ValueBox.TextChanged += new EventHandler(ValueChanged);
	}

	private void ValueChanged(object sender, EventArgs e)
	{
		session.Value = valueForm.Value;
	}

	protected override void OnHandleDestroyed(EventArgs e)
	{
		DesignBindingWrapper picked = bindingPicker.GetSelectedBinding();
		if (picked != null)
			session.Binding = picked;
		base.OnHandleDestroyed(e);
	}

	protected override void OnVisibleChanged(EventArgs e)
	{
		base.OnVisibleChanged(e);
		if (!Visible)
		{
			DesignBindingWrapper picked = bindingPicker.GetSelectedBinding();
			if (picked != null)
				session.Binding = picked;
		}
	}
}

/// <summary>
/// Drop-down that picks the component serving the gauge's callbacks among the components of the
/// form; CallbackService is the picked component's name, or null for none.
/// </summary>
internal class CallbackServiceForm : ListBox
{
	private const string NoneItem = "(none)";
	private readonly IWindowsFormsEditorService editorService;
	private string callbackService;

	public CallbackServiceForm(IComponent component, IWindowsFormsEditorService editorService)
	{
		this.editorService = editorService;
		IntegralHeight = false;
		Items.Add(NoneItem);
		if (component != null && component.Site != null && component.Site.Container != null)
		{
			IComponent root = GetRoot(component);
			foreach (IComponent candidate in component.Site.Container.Components)
			{
				if (candidate != component && candidate != root && candidate.Site != null && !string.IsNullOrEmpty(candidate.Site.Name))
					Items.Add(candidate.Site.Name);
			}
		}
		Size = new Size(180, Math.Min(160, Math.Max(40, ItemHeight * (Items.Count + 1))));
	}

	private static IComponent GetRoot(IComponent component)
	{
		IDesignerHost host = (IDesignerHost)component.Site.GetService(typeof(IDesignerHost));
		return host == null ? null : host.RootComponent;
	}

	public string CallbackService
	{
		get { return callbackService; }
	}

	protected override void OnSelectedIndexChanged(EventArgs e)
	{
		base.OnSelectedIndexChanged(e);
		object item = SelectedItem;
		callbackService = item == null || (string)item == NoneItem ? null : (string)item;
	}

	protected override void OnMouseClick(MouseEventArgs e)
	{
		base.OnMouseClick(e);
		if (editorService != null)
			editorService.CloseDropDown();
	}

	protected override bool ProcessDialogKey(Keys keyData)
	{
		if (keyData == Keys.Enter && editorService != null)
		{
			editorService.CloseDropDown();
			return true;
		}
		return base.ProcessDialogKey(keyData);
	}
}

/// <summary>
/// A row of the data-binding drop-down that adds a data adapter of one type to the form, so that
/// its data can then be bound.
/// </summary>
internal class DataAdapterItem : UserControl
{
	private readonly Type adapterType;
	private readonly ISite site;
	private readonly LinkLabel link;
	private EventHandler added;

	public DataAdapterItem(Type adapterType, ISite site)
	{
		this.adapterType = adapterType;
		this.site = site;
		link = new LinkLabel();
		link.Text = string.Format("Add {0}...", adapterType.Name);
		link.Dock = DockStyle.Fill;
		link.LinkClicked += new LinkLabelLinkClickedEventHandler(LinkClicked);
		Controls.Add(link);
		Height = 18;
	}

	/// <summary>Adds a handler told after an adapter was added.</summary>
	public void AddAddedHandler(EventHandler handler)
	{
		added += handler;
	}

	private void LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		AddAdapter();
	}

	/// <summary>Creates an adapter of the row's type in the form's designer.</summary>
	internal IComponent AddAdapter()
	{
		IDesignerHost host = site == null ? null : (IDesignerHost)site.GetService(typeof(IDesignerHost));
		if (host == null)
			return null;
		IComponent adapter = host.CreateComponent(adapterType);
		if (added != null)
			added(this, EventArgs.Empty);
		return adapter;
	}
}

/// <summary>
/// Base of the designer's forms: a tool-window look, and Dispose2 as the one place a form
/// releases what it holds.
/// </summary>
internal class FormBase : Form
{
	private bool inDispose2;

	public FormBase()
	{
		StartPosition = FormStartPosition.CenterParent;
		ShowInTaskbar = false;
	}

	protected override void Dispose(bool disposing)
	{
		// Dispose2 of a derived form ends with base.Dispose, which comes back here
		if (inDispose2)
		{
			base.Dispose(disposing);
			return;
		}
		inDispose2 = true;
		try
		{
			Dispose2(disposing);
		}
		finally
		{
			inDispose2 = false;
		}
	}

	protected virtual void Dispose2(bool disposing)
	{
		base.Dispose(disposing);
	}
}
