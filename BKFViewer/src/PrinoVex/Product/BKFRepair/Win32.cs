/*
 * Declares the shell32 SHGetFileInfo call and the struct it fills: an icon handle, an icon index,
 * attributes, and display and type names.
 */
using System;
using System.Runtime.InteropServices;

namespace PrinoVex.Product.BKFRepair
{
    /// <summary>
    /// The field order and the fixed 260- and 80-character buffers must match the native structure.
    /// CharSet.Auto on both the struct and the call keeps their character width in step.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct SHFILEINFO
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }

    /// <summary>
    /// Shell calls of Windows.
    /// </summary>
    public static class Win32
    {
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);
    }
}
