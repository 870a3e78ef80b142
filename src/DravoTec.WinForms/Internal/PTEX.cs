using System;

namespace DravoTec.WinForms.Internal
{
    /// <summary>
    /// Side bits Top, Left, Right and Bottom may be combined; Rect is all four sides, 0x000F.
    /// </summary>
    [Flags]
    /// <exclude/>
    public enum BorderCoreFlag
    {
        /// <exclude/>
        Top                   = 0x0001,
        /// <exclude/>
        Left                  = 0x0002,
        /// <exclude/>
        Right                 = 0x0004,
        /// <exclude/>
        Bottom                = 0x0008,
        /// <exclude/>
        Rect                  = (0x0001 | 0x0002 | 0x0004 | 0x0008),
        /// <exclude/>
        Mono                  = 0x0010,
        /// <exclude/>
        Middle                = 0x0020,
        /// <exclude/>
        Adjust                = 0x0080,
        /// <exclude/>
        Swap                  = 0x0100
    };

    /// <summary>
    /// Each variant keeps its base bit (Inner 0x1 or Outer 0x2) and adds a style bit, so testing
    /// against Inner or Outer still matches derived values such as RaisedInner.
    /// </summary>
    [Flags]
    /// <exclude/>
    public enum BorderCoreType
    {
        /// <exclude/>
        Inner              = 0x0001,
        /// <exclude/>
        Outer		          = 0x0002,
        /// <exclude/>
        Flat		          = 0x0004,
        /// <exclude/>
        RaisedInner        =          0x0001 | 0x0020,
        /// <exclude/>
        SunkenInner        =          0x0001 | 0x0010,
        /// <exclude/>
        RaisedOuter        =          0x0002 | 0x0080,
        /// <exclude/>
        SunkenOuter        =                          0x0002 | 0x0040,
        /// <exclude/>
        DarkOuter          = (0x0002 | 0x0004 | 0x0100),
        /// <exclude/>
        LightOuter         = (0x0002 | 0x0004 | 0x0200),
        // The two layers of a raised 3D frame (outer and inner), as the plot area's frame uses.
        /// <exclude/>
        Fill               = RaisedOuter,
        /// <exclude/>
        RoundEdge          = RaisedInner
    };
}
