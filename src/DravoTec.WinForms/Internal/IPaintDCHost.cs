namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// A control that paints through an IGraphicsEx and can turn a hit (for example a mouse
	/// event) into the chart element under it.
	/// </summary>
	public interface IPaintDCHost
	{
		IUIObject BuildUIObject(object e);
	}
}
