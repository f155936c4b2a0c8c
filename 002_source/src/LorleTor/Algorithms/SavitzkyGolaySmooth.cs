/*
 * Smooths a signal by repeating a three-point moving average Iterator times, replicating the end
 * values so the output keeps the input length.
 */
namespace LorleTor.Algorithms
{
    internal class SavitzkyGolaySmooth
    {
        /// <summary>
        ///  迭代次数
        /// </summary>
        public int Iterator { get; set; }
        /// <summary>
        /// Savitzky-Golay 平滑
        /// </summary>
        public double[] Smoothing(double[] data)
        {
            // With no passes the same array is returned, not a copy.
            if (Iterator == 0)
            {
                return data;
            }
            // An empty array with Iterator above zero throws when the padding reads signal[0].
            int m = data.Length;
            double[] signal = new double[m];
            double[] temp = new double[m];
            double[] temp2 = new double[m];
            double[] temp3 = new double[m + 2];
            for (int i = 0; i < signal.Length; i++)
            {
                signal[i] = data[i];
            }

            for (int o = 0; o < Iterator; o++)
            {
                for (int k = 0; k < m; k++)
                {
                    temp3[k + 1] = signal[k];
                }
                // Example: [3, 6, 9] pads to [3, 3, 6, 9, 9] and averages to [4, 6, 8].
                temp3[0] = signal[0];
                temp3[m + 1] = signal[m - 1];

                for (int k = 0; k < m; k++)
                {
                    temp[k] = (temp3[k] + temp3[k + 1] + temp3[k + 2]) / 3;
                }
                for (int k = 0; k < m; k++)
                {
                    signal[k] = temp[k];
                }
            }
            for (int k = 0; k < m; k++)
            {
                temp2[k] = temp[k];
            }

            return temp2;
        }
    }
}
