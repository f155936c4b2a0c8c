/*
 * Estimates and removes a slowly varying baseline from a signal, and finds where a signal peaks.
 * The baseline is built over 20 passes. Each pass pads the current estimate by repeating its end
 * values and takes a centred moving average. It then lowers every baseline point lying above its
 * local average to that average, so peaks erode while the floor stays. The window widens by 4 each
 * pass, and the result is the input minus the baseline, clamped at zero.
 */
namespace LorleTor.Algorithms
{
    internal class AlgorithmCommon
    {
        /// <summary>
        /// Only the first length samples are read, and length must be at least 1 because the
        /// padding reads element 0.
        /// </summary>
        public static double[] BaselineCorrection(double[] origin_signal, int length)
        {
            int m = length;
            int w = 7;
            double[] signal_base = new double[length];
            double[] signal_right = new double[length];
            for (int i = 0; i < signal_base.Length; i++)
            {
                signal_base[i] = origin_signal[i];
            }
            for (int i = 0; i < signal_right.Length; i++)
            {
                signal_right[i] = origin_signal[i];
            }
            // Window widths run 7, 11, ..., 83 over the 20 passes; w_left is at least 3, so t2 is
            // always set before it is read.
            for (int i = 0; i < 20; i++)
            {
                int w_left = (w - 1) / 2;
                double[] t2 = null;
                for (int j = 0; j < w_left; j++)
                {
                    // Each step adds one copy of the first and last value, so after w_left steps
                    // t2 has m + w - 1 entries and a window of w starting at any index 0..m-1
                    // fits.
                    t2 = new double[signal_right.Length + 2];
                    t2[0] = signal_right[0];
                    for (int l = 0; l < signal_right.Length; l++)
                    {
                        t2[1 + l] = signal_right[l];
                    }
                    t2[t2.Length - 1] = signal_right[m - 1];
                    signal_right = t2;
                }
                double[] signal_correction = new double[m];
                for (int num = 0; num < m; num++)
                {
                    double[] signal_tmp = new double[w];
                    for (int j = 0; j < signal_tmp.Length; j++)
                    {
                        signal_tmp[j] = t2[j + num];
                    }
                    double b = 0.0;
                    for (int j = 0; j < signal_tmp.Length; j++)
                    {
                        b += signal_tmp[j];
                    }
                    double a = b / signal_tmp.Length;
                    signal_correction[num] = a;
                }
                double[] ln = new double[m];
                for (int k = 0; k < ln.Length; k++)
                {
                    ln[k] = signal_base[k] - signal_correction[k];
                }
                for (int k = 0; k < m; k++)
                {
                    // Example: an isolated 10 among zeros with w = 7 averages to about 1.43 and
                    // drops to it, while points at or below their average are kept.
                    if (ln[k] > 0)
                    {
                        signal_base[k] = signal_correction[k];
                    }
                }
                w += 4;
                signal_right = signal_base;
            }

            double[] out1 = new double[m];
            for (int k = 0; k < m; k++) { out1[k] = origin_signal[k] - signal_base[k]; if (out1[k] < 0) { out1[k] = 0; } }
            return out1;
        }



        /// <summary>
        /// Returns the first index of the largest value, or -1 for an empty array.
        /// </summary>
        public static int find_max(double[] array)
        {
            int l = -1;
            if (array.Length != 0)
            {
                double max = array[0];
                l = 0;
                for (int i = 0; i < array.Length; i++)
                {
                    if (max < array[i])
                    {
                        l = i;
                        max = array[i];
                    }
                }
            }
            return l;
        }
    }
}
