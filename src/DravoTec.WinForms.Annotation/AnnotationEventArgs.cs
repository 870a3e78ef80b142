using System;

namespace DravoTec.WinForms.Annotation
{
	/// <summary>
	/// The annotation object an event is about (created or clicked).
	/// </summary>
	public class AnnotationEventArgs : EventArgs
	{
		private AnnotationObject obj;

		public AnnotationEventArgs(AnnotationObject obj)
		{
			this.obj = obj;
		}

		public AnnotationObject Object
		{
			get { return obj; }
		}
	}

	public delegate void AnnotationEventHandler(object sender, AnnotationEventArgs e);

	/// <summary>
	/// A command of the annotation toolbar, with the annotation object it applies to; Handled
	/// stops the extension's own processing.
	/// </summary>
	public class AnnotationCommandEventArgs : EventArgs
	{
		private int commandId;
		private AnnotationObject obj;
		private bool handled;

		public AnnotationCommandEventArgs(int commandId, AnnotationObject obj)
		{
			this.commandId = commandId;
			this.obj = obj;
		}

		public int CommandId
		{
			get { return commandId; }
		}

		public AnnotationObject Object
		{
			get { return obj; }
		}

		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}
	}

	public delegate void AnnotationCommandEventHandler(object sender, AnnotationCommandEventArgs e);
}
