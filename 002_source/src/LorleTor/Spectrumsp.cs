/*
 * Raw-pointer struct layouts passed to the native sp.dll calls; the memory each pointer refers to
 * must stay valid and fixed for the whole call.
 */
using LorleTor.Model;

namespace LorleTor
{
    internal struct Spectrumsp
    {
        public unsafe int* array;

        public int valid_flag;
    }

    internal struct FactorArraysp
    {
        public int iFactorLenth;

        public unsafe float* Factor;
    }

    internal struct DarkFactorArraysp
    {
        public int iFactorLenth;
        public unsafe s_DARK_FACTOR* SDarkFactor;
    }

    internal struct s_DARK_FACTOR
    {
        public float k;

        public float b;
    }
}
