/*
 * The image editors behind ImageEditor. An editor panel shows the picture and loads another from a
 * file; the bitmap editors hand back an Image, the vector editors the file's bytes. FormFirstState
 * tells how the edit ended: ColorPaletteForm when a new picture was taken, PatternsOrVectorControl
 * when the old one is kept, End when loading failed (ErrorMsg says why), Start before any edit.
 * Without a dialog (outside design time) EditRequested takes a picture from the clipboard.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

/// <summary>The picture box and buttons of an image editor.</summary>
internal class ImageEditorFormBase : UserControl
{
	private readonly ImageEditorBase owner;
	private readonly PictureBox preview;
	private readonly Button buttonLoad;
	private readonly Button buttonClear;

	public ImageEditorFormBase(ImageEditorBase owner)
	{
		this.owner = owner;
		preview = new PictureBox();
		preview.Dock = DockStyle.Fill;
		preview.SizeMode = PictureBoxSizeMode.Zoom;
		preview.BorderStyle = BorderStyle.FixedSingle;
		FlowLayoutPanel buttons = new FlowLayoutPanel();
		buttons.Dock = DockStyle.Bottom;
		buttons.Height = 32;
		buttonLoad = new Button();
		buttonLoad.Text = "Load...";
		buttonLoad.Click += new EventHandler(LoadClick);
		buttonClear = new Button();
		buttonClear.Text = "Clear";
		buttonClear.Click += new EventHandler(ClearClick);
		buttons.Controls.Add(buttonLoad);
		buttons.Controls.Add(buttonClear);
		Controls.Add(preview);
		Controls.Add(buttons);
		Size = new Size(280, 220);
	}

	internal void ShowPicture(Image picture)
	{
		preview.Image = picture;
	}

	private void LoadClick(object sender, EventArgs e)
	{
		using (OpenFileDialog dialog = new OpenFileDialog())
		{
			dialog.Filter = owner.FileFilter;
			if (dialog.ShowDialog(this) == DialogResult.OK)
				owner.LoadFile(dialog.FileName);
		}
	}

	private void ClearClick(object sender, EventArgs e)
	{
		owner.Clear();
	}

	/// <summary>An edit without a dialog: the picture on the clipboard, if there is one, is taken.</summary>
	public void EditRequested()
	{
		Image picture = null;
		try
		{
			if (Clipboard.ContainsImage())
				picture = Clipboard.GetImage();
		}
		catch (Exception e)
		{
			owner.Fail(e.Message);
			return;
		}
		if (picture == null)
			owner.Keep();
		else
			owner.Take(picture);
	}
}

internal abstract class ImageEditorBase : UserControl
{
	public readonly ImageEditorFormBase ImageEditorFormBase1;
	private readonly IComponent component;
	private ImageEditorAction state = ImageEditorAction.Start;
	private string errorMsg = string.Empty;
	private object image;

	protected ImageEditorBase(IComponent component)
	{
		this.component = component;
		ImageEditorFormBase1 = new ImageEditorFormBase(this);
		ImageEditorFormBase1.Dock = DockStyle.Fill;
		Controls.Add(ImageEditorFormBase1);
		Size = ImageEditorFormBase1.Size;
	}

	/// <summary>The gauge whose image is edited.</summary>
	protected IComponent Component
	{
		get { return component; }
	}

	public ImageEditorAction FormFirstState
	{
		get { return state; }
	}

	public string ErrorMsg
	{
		get { return errorMsg; }
	}

	/// <summary>The new value of the edited property: an Image (bitmap editors) or bytes (vector editors).</summary>
	public object Image
	{
		get { return image; }
	}

	internal abstract string FileFilter { get; }

	/// <summary>Reads a file into the value of the edited property.</summary>
	protected abstract object ReadFile(string fileName);

	/// <summary>The value for a picture taken from the clipboard.</summary>
	protected abstract object FromPicture(Image picture);

	/// <summary>Finds the file of a path or URL given for the edited gauge.</summary>
	protected virtual string ResolvePath(string path)
	{
		return path;
	}

	public void LoadFile(string fileName)
	{
		try
		{
			object value = ReadFile(ResolvePath(fileName));
			Set(value, ImageEditorAction.ColorPaletteForm);
		}
		catch (Exception e)
		{
			if (e is OutOfMemoryException || e is ArgumentException || e is IOException || e is UnauthorizedAccessException)
				Fail(string.Format("The image could not be loaded from {0}: {1}", fileName, e.Message));
			else
				throw;
		}
	}

	internal void Take(Image picture)
	{
		Set(FromPicture(picture), ImageEditorAction.ColorPaletteForm);
	}

	/// <summary>Empties the picture: the property becomes null.</summary>
	internal void Clear()
	{
		Set(null, ImageEditorAction.ColorPaletteForm);
	}

	/// <summary>The edit ends keeping the old picture.</summary>
	internal void Keep()
	{
		if (state != ImageEditorAction.ColorPaletteForm)
			state = ImageEditorAction.PatternsOrVectorControl;
	}

	/// <summary>The edit is given up: the old picture stays, whatever was loaded.</summary>
	internal void Discard()
	{
		image = null;
		state = ImageEditorAction.PatternsOrVectorControl;
	}

	internal void Fail(string message)
	{
		errorMsg = message;
		state = ImageEditorAction.End;
	}

	private void Set(object value, ImageEditorAction newState)
	{
		image = value;
		state = newState;
		errorMsg = string.Empty;
		ImageEditorFormBase1.ShowPicture(value as Image ?? (value is byte[] ? SafePicture((byte[])value) : null));
	}

	private static Image SafePicture(byte[] data)
	{
		try
		{
			return System.Drawing.Image.FromStream(new MemoryStream(data));
		}
		catch (ArgumentException)
		{
			return null;
		}
	}
}

internal class WinFormsBitmapImageEditor : ImageEditorBase
{
	public WinFormsBitmapImageEditor(IComponent component) : base(component) { }

	internal override string FileFilter
	{
		get { return "Images (*.png;*.bmp;*.gif;*.jpg)|*.png;*.bmp;*.gif;*.jpg|All files (*.*)|*.*"; }
	}

	protected override object ReadFile(string fileName)
	{
		// copied, so the file is not kept open
		using (Bitmap loaded = new Bitmap(fileName))
			return new Bitmap(loaded);
	}

	protected override object FromPicture(Image picture)
	{
		return new Bitmap(picture);
	}
}

internal class WinFormsVectorImageEditor : ImageEditorBase
{
	public WinFormsVectorImageEditor(IComponent component) : base(component) { }

	internal override string FileFilter
	{
		get { return "Drawings (*.emf;*.wmf)|*.emf;*.wmf|All files (*.*)|*.*"; }
	}

	/// <summary>The drawing's bytes, once they are known to hold a picture.</summary>
	protected override object ReadFile(string fileName)
	{
		byte[] data = File.ReadAllBytes(fileName);
		using (System.Drawing.Image check = System.Drawing.Image.FromStream(new MemoryStream(data)))
		{
		}
		return data;
	}

	protected override object FromPicture(Image picture)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			picture.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
			return stream.ToArray();
		}
	}
}

/// <summary>The bitmap editor of a web gauge: paths may be site URLs, found through the web project.</summary>
internal class WebFormsBitmapImageEditor : WinFormsBitmapImageEditor
{
	public WebFormsBitmapImageEditor(IComponent component) : base(component) { }

	protected override string ResolvePath(string path)
	{
		FileInfo file = new FileLocator(Component).FindFile(path);
		return file == null ? path : file.FullName;
	}
}

internal class WebFormsVectorImageEditor : WinFormsVectorImageEditor
{
	public WebFormsVectorImageEditor(IComponent component) : base(component) { }

	protected override string ResolvePath(string path)
	{
		FileInfo file = new FileLocator(Component).FindFile(path);
		return file == null ? path : file.FullName;
	}
}

/// <summary>The dialog around an image editor: OK keeps what was loaded, Cancel gives it up.</summary>
internal class ImageEditorDialog : Form
{
	private readonly ImageEditorBase editor;

	public ImageEditorDialog(ImageEditorBase editor)
	{
		this.editor = editor;
		Text = "Image";
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		Panel buttons = new Panel();
		buttons.Dock = DockStyle.Bottom;
		buttons.Height = 36;
		Button buttonOk = new Button();
		buttonOk.Text = "OK";
		buttonOk.DialogResult = DialogResult.OK;
		buttonOk.Location = new Point(110, 6);
		Button buttonCancel = new Button();
		buttonCancel.Text = "Cancel";
		buttonCancel.DialogResult = DialogResult.Cancel;
		buttonCancel.Location = new Point(195, 6);
		buttons.Controls.Add(buttonOk);
		buttons.Controls.Add(buttonCancel);
		AcceptButton = buttonOk;
		CancelButton = buttonCancel;
		editor.Dock = DockStyle.Fill;
		Controls.Add(editor);
		Controls.Add(buttons);
		ClientSize = new Size(Math.Max(280, editor.Width), editor.Height + buttons.Height);
	}

	/// <summary>The editor shown, for hosts that drive the dialog themselves.</summary>
	public ImageEditorBase Editor
	{
		get { return editor; }
	}

	protected override void OnFormClosed(FormClosedEventArgs e)
	{
		if (DialogResult == DialogResult.OK)
			editor.Keep();
		else
			editor.Discard();
		base.OnFormClosed(e);
	}
}
