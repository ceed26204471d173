/*
 * Declares structs that mirror the Win32 POINT, RECT and WINDOWPLACEMENT layouts so they can be
 * marshalled to native window-placement calls. LayoutKind.Sequential keeps the fields in
 * declaration order, so that order must not change. All three are marked Serializable.
 */
using System;
using System.Runtime.InteropServices;

namespace AlveMex.Designer.Services
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int X;
        public int Y;

        public POINT(int x, int y)
        {
            X = x;
            Y = y;
        }
    }


    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public RECT(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPLACEMENT
    {
        /// <summary>
        /// For the native window-placement calls, length must hold the struct's byte size before
        /// the struct is passed.
        /// </summary>
        public int length;
        public int flags;
        public int showCmd;
        public POINT minPosition;
        public POINT maxPosition;
        public RECT normalPosition;
    }
}
