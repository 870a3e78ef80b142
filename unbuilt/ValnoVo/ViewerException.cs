using System;

namespace ValnoVo
{
    /// <summary>
    /// Carries the resource viewer message, so callers need no message text of their own.
    /// </summary>
    class ViewerException : Exception
    {
        public ViewerException()
            : base(ValnoVo.Resources.Viewer_Message)
        {
        }
    }
}
