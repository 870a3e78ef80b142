/*
 * Event data holding the highlight mode, the resolver that decides item states and the mouse
 * button involved. Each value is a plain settable field; the parameterless constructor leaves all
 * three at their defaults, so Resolver stays null until assigned.
 */
using System;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal.Highlight
{
    public class HighlightEventArgs : EventArgs
    {
        private HighlightModes mode;
        private IHighlightResolver resolver;
        private MouseButtons button;

        public HighlightEventArgs()
        {
        }

        public HighlightEventArgs(HighlightModes mode)
        {
            this.mode = mode;
        }

        public HighlightModes Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
            }
        }

        public IHighlightResolver Resolver
        {
            get
            {
                return resolver;
            }
            set
            {
                resolver = value;
            }
        }

        public MouseButtons MouseButton
        {
            get
            {
                return this.button;
            }
            set
            {
                button = value;
            }
        }
    }
}
