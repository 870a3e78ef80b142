/*
 * Defines the IDispatch event interface that ActiveGadget names as its COM event source, so that
 * script hosts can handle GadgetResize.
 */
using System.Runtime.InteropServices;

namespace ValnoVo
{
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ChartEvents
    {
        /// <summary>
        /// COM sinks receive this dispatch ID whenever ActiveGadget raises its same-named
        /// GadgetResize event.
        /// </summary>
        [DispId(1610743808)]
        void GadgetResize();
    }
}
