namespace DravoTec.WinForms.Annotation
{
	/// <summary>
	/// What the annotation toolbar asks an annotation object to do with a command through
	/// HandleCustomCommand before it applies the command to the selection itself.
	/// </summary>
	internal enum AnnObjCustCmd
	{
		/// <summary>
		/// Run the command; an object that handles it returns a value other than -1, and the
		/// toolbar then leaves the selection alone.
		/// </summary>
		Execute = 0,
	}
}
