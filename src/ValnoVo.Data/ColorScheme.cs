/*
 * ColorScheme is an abstract supplier of the colours and images used to draw the surrounding UI.
 * ImageState selects the variant of the previous and next images it returns.
 */
using System.Drawing;

namespace ValnoVo.Data
{
    public enum ImageState
    {
        Normal,
        Disabled,
        Hover
    }

    public abstract class ColorScheme
    {
        public abstract Color OuterBorder { get; }
        public abstract Color OuterFrom { get; }
        public abstract Color OuterTo { get; }
        public abstract Color TasksBorder { get; }
        public abstract Color LabelColor { get; }
        public abstract Color LinkColor { get; }
        public abstract Color TasksBackground { get; }
        public abstract Color HostControlFrom { get; }
        public abstract Color HostControlTo { get; }
        public abstract Color ToolsFrom { get; }
        public abstract Color ToolsMedium{ get; }
        public abstract Color ToolsTo { get; }

        public abstract Image WizardImage { get; }
        public abstract Image PropertiesImage { get; }
        public abstract Image GradientBottom { get; }

        public abstract Image GadgetArea { get; }

        /// <summary>
        /// One image is returned per state, so a caller switches images on hover or when disabled
        /// just by passing a different ImageState.
        /// </summary>
        public abstract Image GadgetPrev(ImageState state);
        public abstract Image GadgetNext(ImageState state);

        public abstract Image ConnectionArea { get; }
        public abstract Image ConnectionTop { get; }
    }
}
