using System;
using System.Drawing;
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
        public int IIcon;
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

    /// <summary>
    /// The shell's icon for a file extension (Win32 SHGetFileInfo); null where the shell has none.
    /// </summary>
    internal static class IconHandler
    {
        const uint SHGFI_ICON = 0x100;
        const uint SHGFI_LARGEICON = 0x0;
        const uint SHGFI_SMALLICON = 0x1;
        const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        const uint FILE_ATTRIBUTE_NORMAL = 0x80;

        [DllImport("shell32.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        static extern bool DestroyIcon(IntPtr hIcon);

        public static Icon GetIcon(string extension, IconSize size)
        {
            SHFILEINFO info = new SHFILEINFO();
            uint flags = SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | (size == IconSize.Small ? SHGFI_SMALLICON : SHGFI_LARGEICON);
            SHGetFileInfo(extension, FILE_ATTRIBUTE_NORMAL, ref info, (uint)Marshal.SizeOf(info), flags);
            if (info.HIcon == IntPtr.Zero)
                return null;
            // The icon is copied, so that the shell's handle can be released at once.
            Icon icon = (Icon)Icon.FromHandle(info.HIcon).Clone();
            DestroyIcon(info.HIcon);
            return icon;
        }
    }
}
