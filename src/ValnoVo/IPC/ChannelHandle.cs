/*
 * Pairs a native window handle with a command category for interprocess messages; constructors
 * without those arguments use -1 and ChartCmdNothing.
 */
using System;

namespace ValnoVo.IPC
{
  internal sealed class ChannelHandle
  {
    #region Fields
    public IntPtr Handle;
    public CommandType Kind;
    #endregion

    #region Methods

    public ChannelHandle(int hwnd, CommandType category)
    {
      this.Handle = new System.IntPtr(hwnd);
      this.Kind = category;
    }

    public ChannelHandle(int hwnd)
    {
      this.Handle = new System.IntPtr(hwnd);
      this.Kind = CommandType.ChartCmdNothing;
    }

    public ChannelHandle()
    {
      this.Handle = new System.IntPtr(-1);
      this.Kind = CommandType.ChartCmdNothing;
    }

    #endregion
  }
}
