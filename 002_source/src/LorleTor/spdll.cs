/*
 * Declares sp.dll functions for spectrum processing and calibration. Going by their parameter
 * names, the arrays feed each other in turn: raw counts, dark-corrected counts, denoised values,
 * power, linearised power, and colour values, with wavelengths filled by wavelenthCalibration.
 */
using System.Runtime.InteropServices;

namespace LorleTor
{
    internal class spdll
    {
        /// <summary>
        /// The int and float arrays are blittable, so they are pinned for the call and values the
        /// native code writes into them show up in the managed arrays; no array length is passed
        /// except len in the last two.
        /// </summary>
        [DllImport("sp.dll")]
        public static extern void deductDark(int[] original, DarkFactorArraysp darkFactorStru, int[] original_dark, int integrationtime, int pixaddnum);
        [DllImport("sp.dll")]
        public static extern void gaussFilter(int[] original_dark, float[] denoised_dark, int sigma_selected);
        [DllImport("sp.dll")]
        public static extern void wavelenthCalibration(float[] lamda, FactorArraysp waveFactorStru);
        [DllImport("sp.dll")]
        public static extern void shapeCalibration(float[] denoised_dark, float[] power, FactorArraysp shapeFactorStru, int pixaddnum);
        [DllImport("sp.dll")]
        public static extern void linearCalibration(float[] power, float[] power_linear, FactorArraysp linearFactorStru);
        [DllImport("sp.dll")]
        public static extern void setlinearpowerarray(FactorArraysp linearFactorStru);
        [DllImport("sp.dll")]
        public static extern void linearCalibration_search(float[] power, float[] power_linear, int pixaddnum);
        [DllImport("sp.dll")]
        public static extern void chromaTrans(float[] lamda, float[] power_linear, float[] xyz, int len);
        [DllImport("sp.dll")]
        public static extern void CIE1931(float[] lamda, float[] power_linear, float[] XYZ, int len);

    }
}
