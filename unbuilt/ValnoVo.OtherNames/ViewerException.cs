using System;

namespace ValnoVo
{
    /// <summary>
    /// Raised when the presenter runs in viewer mode; the message always comes from
    /// PresenterResources.Viewer_Message.
    /// </summary>
    internal class ViewerException : Exception
    {
        public ViewerException()
            : base(PresenterResources.Viewer_Message)
        {
        }
    }
}
