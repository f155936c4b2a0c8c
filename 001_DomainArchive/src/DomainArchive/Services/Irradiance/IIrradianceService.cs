/*
 * Declares asynchronous irradiance calculation plus coefficient export, import, save, load and
 * calculation; every coefficient operation reports a success flag and a message string.
 */
namespace DomainArchive.Services.Iirradiance
{
    using Gallavio.Common.Logger;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IIrradianceService
    {
        Task<double[]> CalcIrradiance(IrradianceCalcParameter parameter);

        Task<Tuple<bool, string>> ExportCoeffAsync(string filePath);

        Task<Tuple<bool, string>> ImportCoeffAsync(string filePath, int pixelCount);

        Task<Tuple<bool, string>> SaveCoeffAsync(List<double> coeff, string deviceSN);

        Task<Tuple<bool, string>> LoadCoeffAsync(string deviceSN, int pixelCount);

        /// <summary>
        /// Besides the flag and message, also returns the coefficient list computed from the
        /// wavelength and irradiance lists.
        /// </summary>
        Task<Tuple<bool, string, List<double>>> CalcCoeffAsync(List<double> wavelength, List<double> irradiance);
    }
}
