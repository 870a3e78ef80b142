/*
 * Supplies two fixed colour themes, blue and brown, as ColorScheme subclasses.
 * GadgetNavigationScheme maps an ImageState to the previous and next gadget images, and both
 * themes inherit that mapping unchanged. Each theme overrides its colour properties with constant
 * RGB values and its image properties with theme-specific resources. None of the classes hold
 * fields, so every getter depends only on constants and Resources.
 */
using System.Drawing;
using ValnoVo.Data;

namespace ValnoVo.Configuration
{
    /// <summary>
    /// A theme deriving from this class gets the prev and next gadget images without overriding
    /// them.
    /// </summary>
    abstract class GadgetNavigationScheme : ColorScheme
    {
        public override Image
            GadgetPrev(ImageState state)
        {
            // Any state other than Disabled, Normal or Hover falls through to null, so callers must
            // handle a missing image.
            switch (state)
            {
                // Neither theme overrides GadgetPrev or GadgetNext, so these images are the same
                // in blue and brown.
                case ImageState.Disabled:
                    return Resources.GadgetPrevDisabled;

                case ImageState.Normal:
                    return Resources.GadgetPrev;

                case ImageState.Hover:
                    return Resources.GadgetPrevHover;

            }
            return null;
        }

        public override Image
            GadgetNext(ImageState state)
        {
            // This follows the same mapping as GadgetPrev, using the Next images, and
            // also returns null for other states.
            switch (state)
            {
                case ImageState.Disabled:
                    return Resources.GadgetNextDisabled;

                case ImageState.Normal:
                    return Resources.GadgetNext;

                case ImageState.Hover:
                    return Resources.GadgetNextHover;

            }
            return null;
        }
    }

    /// <summary>
    /// Blue theme. OuterBorder and TasksBorder return the same value, so changing one does not
    /// change how the other looks.
    /// </summary>
    class BlueColorScheme : GadgetNavigationScheme
    {
        public override Color OuterBorder
        {
            // Blue uses the same (117, 144, 186) for OuterBorder and TasksBorder, while in the
            // brown theme the two borders differ: (153, 149, 136) and (172, 168, 153).
            get { return Color.FromArgb(117, 144, 186); }
        }

        public override Color OuterFrom
        {
            // OuterFrom to OuterTo runs from a light blue (215, 229, 247) to a deeper one (164,
            // 197, 237).
            get { return Color.FromArgb(215, 229, 247); }
        }

        public override Color OuterTo
        {
            get { return Color.FromArgb(164, 197, 237); }
        }

        public override Color TasksBorder
        {
            get { return Color.FromArgb(117, 144, 186); }
        }

        public override Color LabelColor
        {
            // LabelColor, LinkColor and TasksBackground have the same values in both themes. To
            // change them everywhere, edit both classes.
            get { return Color.FromArgb(87, 87, 87); }
        }

        public override Color LinkColor
        {
            get { return Color.FromArgb(49, 106, 197); }
        }

        public override Color TasksBackground
        {
            get { return Color.FromArgb(250, 249, 244); }
        }

        public override Color HostControlFrom
        {
            // HostControlFrom (159, 190, 231) is darker than either Outer colour, and
            // HostControlTo (92, 130, 180) is darker in each component than OuterBorder.
            get { return Color.FromArgb(159, 190, 231); }
        }

        public override Color HostControlTo
        {
            get { return Color.FromArgb(92, 130, 180); }
        }

        public override Color ToolsFrom
        {
            // The three Tools values step down slightly in each component: (227, 235, 247), then
            // (217, 224, 244), then (205, 218, 240).
            get { return Color.FromArgb(227, 235, 247); }
        }

        public override Color ToolsMedium
        {
            get { return Color.FromArgb(217, 224, 244); }
        }

        public override Color ToolsTo
        {
            get { return Color.FromArgb(205, 218, 240); }
        }

        public override Image WizardImage
        {
            get
            {
                // Each image property returns a Blue_ prefixed resource, and the brown theme
                // returns the Brown_ counterpart of each, so a theme following this pattern
                // supplies six images of its own.
                return Resources.Blue_Wizard;
            }
        }

        public override Image PropertiesImage
        {
            get
            {
                return Resources.Blue_Settings;
            }
        }

        public override Image GradientBottom
        {
            get
            {
                return Resources.Blue_WizardGradientBottom;
            }
        }

        public override Image GadgetArea
        {
            get
            {
                return Resources.Blue_GadgetArea;
            }
        }

        public override Image ConnectionArea
        {
            get
            {
                return Resources.Blue_ConnectionArea;
            }
        }

        public override Image ConnectionTop
        {
            get
            {
                return Resources.Blue_ConnectionTop;
            }
        }
    }

    /// <summary>
    /// Brown theme. OuterTo, HostControlFrom and ToolsTo all return the same colour, so
    /// hovered and disabled items look alike in this theme.
    /// </summary>
    class BrownColorScheme : GadgetNavigationScheme
    {
        public override Color OuterBorder
        {
            get { return Color.FromArgb(153, 149, 136); }
        }

        public override Color OuterFrom
        {
            get { return Color.FromArgb(237, 235, 230); }
        }

        public override Color OuterTo
        {
            get { return Color.FromArgb(204, 199, 186); }
        }

        public override Color TasksBorder
        {
            // Here TasksBorder (172, 168, 153) is lighter in each component than OuterBorder (153,
            // 149, 136).
            get { return Color.FromArgb(172, 168, 153); }
        }

        public override Color LabelColor
        {
            get { return Color.FromArgb(87, 87, 87); }
        }

        public override Color LinkColor
        {
            get { return Color.FromArgb(49, 106, 197); }
        }

        public override Color TasksBackground
        {
            get { return Color.FromArgb(250, 249, 244); }
        }

        public override Color HostControlFrom
        {
            // The hover colour matches OuterTo, so a hovered item looks the same as a
            // mid-tone background.
            get { return Color.FromArgb(204, 199, 186); }
        }

        public override Color HostControlTo
        {
            // HostControlTo (101, 98, 88) is roughly half of each HostControlFrom component, a far
            // wider spread than the blue theme's host-control pair.
            get { return Color.FromArgb(101, 98, 88); }
        }

        public override Color ToolsFrom
        {
            // ToolsFrom uses the same (250, 249, 244) as TasksBackground, so the tools range
            // starts at the task background colour in this theme.
            get { return Color.FromArgb(250, 249, 244); }
        }

        public override Color ToolsMedium
        {
            // ToolsMedium (227, 224, 215) lies between ToolsFrom and ToolsTo in every component:
            // 250 > 227 > 204, 249 > 224 > 199 and 244 > 215 > 186.
            get { return Color.FromArgb(227, 224, 215); }
        }

        public override Color ToolsTo
        {
            get { return Color.FromArgb(204, 199, 186); }
        }

        public override Image WizardImage
        {
            get
            {
                return Resources.Brown_Wizard;
            }
        }

        public override Image PropertiesImage
        {
            get
            {
                return Resources.Brown_Settings;
            }
        }

        public override Image GradientBottom
        {
            get
            {
                return Resources.Brown_WizardGradientBottom;
            }
        }

        public override Image GadgetArea
        {
            get
            {
                return Resources.Brown_GadgetArea;
            }
        }

        public override Image ConnectionArea
        {
            get
            {
                return Resources.Brown_ConnectionArea;
            }
        }

        public override Image ConnectionTop
        {
            get
            {
                // Like the other five image getters, this returns the Brown_ counterpart of the
                // matching blue resource.
                return Resources.Brown_ConnectionTop;
            }
        }
    }
}
