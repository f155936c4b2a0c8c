/*
 * Holds a spectrum as integer pixel values and a validity flag, with one-byte packing.
 */
using LorleTor.Model;
using LorleTor.Services;
using System.Runtime.InteropServices;

namespace LorleTor
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Spectrum
    {
        public int[] array;

        public int valid_flag;
    }
}
