/*
 * Computes an intensity-weighted mean wavelength of a spectrum. Intensities are smoothed with
 * three averaging passes, shifted down by their mean, clamped at zero and baseline-corrected. Only
 * points above 35% of the corrected maximum are then weighted by their corrected intensity, and
 * null or mismatched inputs give 0.
 */
using LorleTor.Algorithms;
using System;

namespace LorleTor.Services
{
    class SpectrumCentroid
    {
        private SavitzkyGolaySmooth _savitzkyGolaySmooth;
        public SpectrumCentroid()
        {
           
            _savitzkyGolaySmooth = new SavitzkyGolaySmooth();
            _savitzkyGolaySmooth.Iterator = 3;
           
        }

        public Double CalcCentroid(double[] wavelength, double[] intensity)
        {
            if (wavelength == null || intensity == null)
            {
                return 0;
            }
           
            if (wavelength.Length != intensity.Length)
            {
                return 0;
            }
            // Smoothing returns a new array for three passes, so the in-place changes below leave
            // the caller's intensity untouched.
            double[] smoothedData = _savitzkyGolaySmooth.Smoothing(intensity);
            MinusMeans(smoothedData);
            double[] correctedData = AlgorithmCommon.BaselineCorrection(smoothedData, smoothedData.Length);
            return DoCalcCentroid(wavelength, correctedData);
        }

        /// <summary>
        /// Works in place; example: [1, 2, 6] has mean 3 and becomes [0, 0, 3].
        /// </summary>
        private void MinusMeans(double[] smoothedData)
        {
            int length = smoothedData.Length;
            double sum = 0;
            double mean = 0;
            for (int i = 0; i < length; i++)
            {
                sum += smoothedData[i];
            }
            mean = sum / length;
            for (int i = 0; i < length; i++)
            {
                smoothedData[i] = smoothedData[i] - mean;
                if (smoothedData[i] < 0)
                {
                    smoothedData[i] = 0;
                }
            }
        }

        private double DoCalcCentroid(double[] wavelength, double[] intensity)
        {
            int len = intensity.Length;
            int itemcount = 0;
            double[] y = new double[len];
            double[] x = new double[len];
            int maxindex = AlgorithmCommon.find_max(intensity);
            // Example: intensities [0, 10, 4, 2] at wavelengths 500..503 give threshold 3.5, keep
            // 10 and 4, and a centroid of 7018 / 14 ≈ 501.29.
            double thres = intensity[maxindex] * 0.35;
            for (int i = 0; i < len; i++)
            {
                if (intensity[i] > thres)
                {
                    y[itemcount] = intensity[i];
                    x[itemcount] = wavelength[i];
                    itemcount++;
                }
            }
            double numerator = 0;
            double denominator = 0;
            for (int i = 0; i < itemcount; i++)
            {
                numerator += x[i] * y[i];
                denominator += y[i];
            }
            // An all-zero spectrum keeps no point, since nothing exceeds a threshold of 0, and so
            // yields 0.
            double centroid = denominator == 0 ? 0 : numerator / denominator;
            return centroid;
        }
    }
}
