/*
 * Native layouts for a device list: an integer length beside up to ten descriptors, each an inline
 * 128-character ANSI serial string.
 */
using System.Runtime.InteropServices;

namespace LorleTor
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct device_descriptor
    {
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public string serial;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct spectrum_device_info
    {
        public int length;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public device_descriptor[] descriptor;
    }
}
