using System;
using System.Runtime.InteropServices;

namespace Valsato.Lib
{
    #region Const

    /// <summary>
    /// Sequential layout keeps the field order of the Win32 SHFILEINFO structure. 260 and 80 are
    /// its fixed character buffer sizes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SHFILEINFO
    {
        public IntPtr HIcon;
        public IntPtr IIcon;
        public uint DWAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string SZDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string SZTypeName;
    };

    /// <summary>
    /// Represents a icon size
    /// </summary>
    public enum IconSize
    {
        Large,
        Small,
    }
    #endregion

}
