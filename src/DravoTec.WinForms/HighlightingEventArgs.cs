/*
 * Carries the hit-test element for a highlight notification, alone or with the mouse arguments
 * that produced it, plus a resolver that handlers can read or replace.
 */
namespace DravoTec.WinForms {
    using System.Windows.Forms;
    using System.ComponentModel;
    using DravoTec.WinForms.Internal;
    using DravoTec.WinForms.Internal.Highlight;
    using DravoTec.WinForms.Adornments;
    
    public class HighlightingEventArgs : HitTestEventArgs {
        IHighlightResolver _resolver;
        public HighlightingEventArgs(IHitTestElement hitElement) : base(hitElement) {}
        public HighlightingEventArgs(MouseEventArgs mouseArgs, IHitTestElement hitElement) : base(mouseArgs, null, hitElement) {}
        
        /// <summary>
        /// Hidden from the property grid; it stays null until assigned.
        /// </summary>
        [Browsable(false)]
        public IHighlightResolver Resolver { 
            get { return _resolver; }
            set { _resolver = value; }
        }
    }
} // DravoTec.WinForms
