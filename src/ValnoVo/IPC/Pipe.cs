/*
 * Declares interop and messaging types for inter-process channels: a sequential header of padding,
 * a window-show value and four pointer fields, a text-and-bytes channel contract, and a message
 * descriptor with size, handle and validity.
 */
namespace ValnoVo.IPC
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Win32.SafeHandles;

    /// <summary>
    /// Sequential layout keeps fields in declaration order; each IntPtr is 4 or 8 bytes by process
    /// bitness, so the struct's size differs between 32-bit and 64-bit.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct SharedHeader
    {
        byte _padding1;
        byte _padding2;
        ushort _showWindow;
        IntPtr stdout;
        IntPtr stdin;
        IntPtr stderr;
        IntPtr lpReserved;
    }

    internal interface IMessageChannel : IDisposable
    {
        int Id { get; }
        void Open();
        void Close();
        string ReadText();
        byte[] ReadBytes();
        void WriteText(string text);
        void WriteBytes(byte[] data);
        ValnoVo.IChartPointFormatter Reply();
    }

    internal struct MessageInfo
    {
        public int Size;
        public IntPtr Handle;
        public bool IsValid;
    }
}
