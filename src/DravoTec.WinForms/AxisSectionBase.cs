using System;
using System.Text;
using DravoTec.WinForms.Internal;
using System.ComponentModel;
using System.Drawing;

namespace DravoTec.WinForms 
{
    /// <summary>
    /// Represents a general axis section which defines text color, grids and link.
    /// </summary>
    public abstract class AxisSectionBase : 
        MarshalByRefObject, 
        IRequiresAmbient, 
        IUIObject
    {
        IAmbient ambient;
        AmbientColor textColor;
        Grids grids;
        Link link;
        int repaintDisable;

        /// <summary>
        /// Without an ambient, Repaint does nothing and TextColor follows only the AmbientColor's
        /// own fallback.
        /// </summary>
        internal AxisSectionBase() : this(null) {
        }

        internal AxisSectionBase(IAmbient ambient) 
        {
            this.ambient = ambient;
            // Grids receive the same ambient at construction; SetAmbient later pushes a
            // replacement to them.
            grids = new Grids(ambient);
            // The text color starts unset, so it reads from the shared axis color until a value is
            // assigned.
            textColor = new AmbientColor(ElementColor.Axis);
        }

        /// <summary>
        /// Initializes the control with the given Ambient. Intended for internal use by the underlying controls only.
        /// </summary>
        /// <param name="ambient">Ambient to be applied to current instance.</param>
        protected void SetAmbient(IAmbient ambient)
        {
            this.ambient = ambient;
            // The grids must follow the new ambient, or they keep drawing against the old one.
            AmbientUtils.SetAmbient(grids, Ambient);
            // The link is created lazily, so it is only rebound when it already exists.
            if (link != null) 
            {
                link.Init(this, (ILinkHost)ambient);
            }
        }

        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            SetAmbient(ambient);
        }

        /// <summary>
        /// Gets/sets the level of disabled repainting. 0 means that repaint is enabled. Every increase of 
        /// <see cref="RepaintDisable"/> must be followed by a decrease after the modification is finished.
        /// </summary>
        protected int RepaintDisable {
            get {
                return repaintDisable;
            }
            set {
                // No bounds check here; callers must pair each increment with a decrement, or
                // repainting stays off.
                repaintDisable = value;
            }
        }

        ///<summary>Invalidates the underlying <see cref="IAmbientDisplay"/> instance.</summary>
        protected void Repaint()
        {
            if (ambient != null && repaintDisable == 0)
            {
                ambient.Repaint();
            }
        }

        /// <summary>
        /// Repaints with the given <paramref name="flags"/>.
        /// </summary>
        /// <param name="flags">repaint flags</param>
        protected void Repaint(RepaintFlags flags)
        {
            if (ambient != null && repaintDisable == 0)
            {
                ambient.Repaint(flags);
            }
        }

        internal IAmbient Ambient {
            get {
                return ambient;
            }
        }

        /// <summary>
        /// Serializes section to the given <paramref name="persistence"/> object.
        /// </summary>
        /// <param name="persistence">persist object</param>
        protected void SerializeSectionBase (IPersistBase persistence) {
            // Grids and link are always written, while the text color is written only when the
            // file carries colors and styles.
            FileContents content = (FileContents) persistence.FileContents;
            // The result is assigned back because reading may return a new instance instead of
            // updating the existing one.
            grids = (Grids) persistence.Serialize("Grids", grids, "Grids", ObjFlags.None);
            this.link = (Link) persistence.Serialize("Link", this.link, null, ObjFlags.None);
            if ((content & FileContents.ColorsAndStyles) != 0) 
            {
                textColor.Serialize ("TextColor", persistence);
            }
        }

        /// <summary>
        /// Gets/sets the title text color for the axis. Use the Color.Empty to restore the Ambient color.
        /// By default, DravoTec adjusts the text color depending on the <see cref="BaseChart.BackColor"/> or the axis <see cref="ColorRect.Color2"/>
        /// settings.
        /// </summary>
        [
        NotifyParentProperty(true),
        EldevexDescription("AxisSectionBase.TextColor"),
        ]
        public Color TextColor {
            get {
                return textColor.Get(ambient);
            }
            set {
                // Setting Color.Empty returns the color to the ambient default.
                textColor.Set(value);
                Repaint();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeTextColor() {
            // Only an explicitly set color is written by the designer; an inherited one is left
            // out.
            return !textColor.IsFromAmbient;
        }

        /// <summary>
        /// Gets <see cref="Grids"/> details for this axis.
        /// </summary>
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        NotifyParentProperty(true),
        EldevexDescription("AxisSectionBase.Grid")
        ]
        public Grids Grids {
            get {
                return grids;
            }
        }

        /// <summary>
        /// Gets the <see cref="Link"/> properties for this axis. The properties are meaningful only if <see cref="Link.Enabled"/> is true.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Link Link {
            get {
                if (link == null) 
                {
                    // Created on first access so sections that never use a link hold none; this
                    // needs the ambient to be an ILinkHost.
                    link = new Link(this, (ILinkHost)this.Ambient, false);
                }
                return link;
            }
        }

        HitType IHitTestElement.HitType {
            get {
                return HitType.None;
            }
        }

        object IHitTestElement.ContextData {
            get {
                return null;
            }
        }

        int IUIObject.GetCommandMenu()
        {
            return -1;
        }

        void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled)
        {
        }

        string IUIObject.GetString(UIString kind)
        {
            return null;
        }

        object IUIObject.GetValue(UIValue kind)
        {
            switch (kind) 
            {
                case UIValue.Doc_LinkObject:
                    // The raw field is returned, so this yields null instead of creating a link.
                    return link;
                case UIValue.Gal_TextColor:
                    return this.TextColor;
            }
            return null;
        }

        internal void HandleCommand(object sender, CommandsEventArgs e)
        {
            switch ((CommandId)e.nID)
            {
                case CommandId.TextColor:
                    Color b = TextColor;
                    // Only the palette's RGB is taken; the current alpha is carried over so
                    // transparency survives a palette pick.
                    TextColor = ChartUtils.ApplyAlpha(b.A, Ambient.GetPaletteColor(e.nID2));
                    break;
                case CommandId.AxisGrid:
                    // Toggles only the major grid; minor grid visibility is untouched.
                    this.Grids.Major.Visible = !this.Grids.Major.Visible;
                    break;
                default:
                    // Unknown commands are flagged to continue so another handler can process
                    // them.
                    e.bContinue = true;
                    break;
            }
        }

        bool IUIObject.MouseTrack(int x, int y)
        {
            return false;
        }
    }
}
