namespace DravoTec.WinForms {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using DravoTec.WinForms.Internal;

    /// <summary>
    /// The point label settings of a series, a point or the whole chart. Every value is read and
    /// written through the owner's attribute table, so unset values fall back like the owner's.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PointLabelAttributes {
        private PointAttributes owner;

        internal PointLabelAttributes(PointAttributes owner) {
            this.owner = owner;
        }

        private object Get(AttributeCode code) {
            return this.owner.GetAttribute(code, true);
        }

        private void Set(AttributeCode code, object value, RepaintFlags flags) {
            this.owner.SetAttribute(code, value);
            this.owner.Repaint(flags);
        }

        [NotifyParentProperty(true)]
        public bool Visible {
            get { return (bool)Get(AttributeCode.PointLabels_Visible); }
            set { Set(AttributeCode.PointLabels_Visible, value, RepaintFlags.UpdateData | RepaintFlags.Scales); }
        }

        [NotifyParentProperty(true)]
        public short Angle {
            get { return (short)Get(AttributeCode.PointLabels_Angle); }
            set { Set(AttributeCode.PointLabels_Angle, value, RepaintFlags.UpdateData); }
        }

        [NotifyParentProperty(true)]
        public StringAlignment Alignment {
            get { return (StringAlignment)Get(AttributeCode.PointLabels_Alignment); }
            set { Set(AttributeCode.PointLabels_Alignment, value, RepaintFlags.UpdateData); }
        }

        [NotifyParentProperty(true)]
        public StringAlignment LineAlignment {
            get { return (StringAlignment)Get(AttributeCode.PointLabels_LineAlignment); }
            set { Set(AttributeCode.PointLabels_LineAlignment, value, RepaintFlags.UpdateData); }
        }

        [NotifyParentProperty(true)]
        public Font Font {
            get { return (Font)Get(AttributeCode.PointLabels_Font); }
            set { Set(AttributeCode.PointLabels_Font, value, RepaintFlags.UpdateData); }
        }

        [NotifyParentProperty(true)]
        public Color TextColor {
            get { return (Color)Get(AttributeCode.PointLabels_TextColor); }
            set { Set(AttributeCode.PointLabels_TextColor, value.IsEmpty && !(owner is GlobalAttributes) ? null : value, RepaintFlags.UpdateData); }
        }

        [NotifyParentProperty(true)]
        public Color BackColor {
            get { return (Color)Get(AttributeCode.PointLabels_BackColor); }
            set { Set(AttributeCode.PointLabels_BackColor, value.IsEmpty && !(owner is GlobalAttributes) ? null : value, RepaintFlags.UpdateData); }
        }

        [NotifyParentProperty(true)]
        public Color BorderColor {
            get { return (Color)Get(AttributeCode.PointLabels_BorderColor); }
            set { Set(AttributeCode.PointLabels_BorderColor, value.IsEmpty && !(owner is GlobalAttributes) ? null : value, RepaintFlags.UpdateData); }
        }

        [NotifyParentProperty(true)]
        public short BorderWidth {
            get { return (short)Get(AttributeCode.PointLabels_BorderWidth); }
            set { Set(AttributeCode.PointLabels_BorderWidth, value, RepaintFlags.UpdateData); }
        }

        [NotifyParentProperty(true)]
        public Point Offset {
            get { return (Point)Get(AttributeCode.PointLabels_Offset); }
            set { Set(AttributeCode.PointLabels_Offset, value, RepaintFlags.UpdateData); }
        }

        [NotifyParentProperty(true)]
        public string Format {
            get { return (string)Get(AttributeCode.PointLabels_Format); }
            set { Set(AttributeCode.PointLabels_Format, value, RepaintFlags.UpdateData); }
        }

        [NotifyParentProperty(true)]
        public bool RichText {
            get { return (bool)Get(AttributeCode.PointLabels_RichText); }
            set { Set(AttributeCode.PointLabels_RichText, value, RepaintFlags.UpdateData); }
        }

        public override string ToString() {
            return string.Empty;
        }
    }
}
