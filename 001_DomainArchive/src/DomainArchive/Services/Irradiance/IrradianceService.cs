/*
 * Converts raw spectrum counts into irradiance and manages the per-pixel shape-correction
 * coefficients that can scale the result. The coefficients live in one static array shared by
 * every instance. They come from a device file through LoadCoeffAsync, from a user CSV through
 * ImportCoeffAsync, or from CalcCoeffAsync's comparison against standard.dat followed by
 * SaveCoeffAsync. InitAfterNewConnected clears them after a device change, so the next
 * shape-corrected CalcIrradiance reloads the file named after the device serial. Files are
 * two-column CSV rows of pixel index and value, written in invariant culture.
 */
using DomainArchive.Configurations;
using DomainArchive.Localizes;
using DomainArchive.Model.Error;
using DomainArchive.Utils;
using LorleTor;
using Gallavio.Common.Logger;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DomainArchive.Services.Iirradiance
{
    public class IrradianceService : Base.BaseService, IIrradianceService
    {
        /// <summary>
        /// Null means no coefficients are loaded; when set, entry i scales pixel i in
        /// CalcIrradiance.
        /// </summary>
        private static double[] CALIBRATION_COEFF = default(double[]);

        public static float Angle { get; set; }

        public static int AngleUnit { get; set; }

        public static bool ShapeCorrect { get; set; }

        public static string DeviceSN { get; set; }

        public static int PixelCount { get; set; }

        private IUserCfg _userCfg;

        /// <summary>
        /// Dropping the coefficients forces a reload for the new device. The serial and pixel count
        /// are refreshed only when a device is connected; otherwise they keep their previous
        /// values.
        /// </summary>
        public static void InitAfterNewConnected(LorleTor.LorleTor wrapper, bool isDeviceConnected)
        {
            CALIBRATION_COEFF = null;
            if (isDeviceConnected)
            {
                DeviceSN = wrapper.getProductSN();
                PixelCount = wrapper.GetCCDSize(wrapper.getProductPN());
            }
        }

        public static bool HasCalibrationCoeff()
        {
            return CALIBRATION_COEFF != null;
        }

        public IrradianceService(IUserCfg userCfg, ILogger logger, ILocalize localize) : base(logger, localize)
        {
            this._userCfg = userCfg;
        }

        /// <summary>
        /// First ensures coefficients exist when shape correction is requested, then subtracts the
        /// background. It then divides by integration time and applies the angle cosine and a fixed
        /// factor, and finally scales each pixel by its coefficient if requested.
        /// </summary>
        public async Task<double[]> CalcIrradiance(IrradianceCalcParameter parameter)
        {
            if (CALIBRATION_COEFF == null && parameter.IsShapeCorrect)
            {
                // The Data length is the expected pixel count. A failed load leaves the array
                // null, which the next check turns into an AlterException.
                await LoadCoeffAsync(parameter.DeviceSN, parameter.Data.Length).ConfigureAwait(false);
                if (CALIBRATION_COEFF == null)
                {
                    throw new AlterException(_localize.GetString(LocalizeConstant.IRRADIANCE_CALIBRATION_NOT_FOUND));
                }
            }

            //Backgroud处理
            if (parameter.Background != null)
            {
                // Loops over Background's length, so Background must not be longer than Data. The
                // subtraction writes into parameter.Data, which changes the caller's array.
                for (var i = 0; i < parameter.Background.Length; i++)
                {
                    parameter.Data[i] = parameter.Data[i] - parameter.Background[i];
                }
            }

            var rate = new double[parameter.Data.Length];

            double tsp = parameter.IntegrationTime;
            // Unit 1 divides by 1000 (200 becomes 0.2), unit 0 keeps the value, and any other unit
            // throws. A zero time makes the later division give infinities or NaN.
            if (parameter.IntegrationTimeUnit == 1)
            {
                tsp = tsp / 1000.0;
            }
            else if (parameter.IntegrationTimeUnit != 0 && parameter.IntegrationTimeUnit != 1)
            {
                throw new AlterException("Unsupport integration time unit!");
            }

            for (var i = 0; i < parameter.Data.Length; i++)
            {
                // Unit 0 treats Angle as degrees and converts it to radians; unit 1 uses it as
                // radians. Example: count 1000 at 60 degrees with tsp 0.2 gives 1000 × 0.5 / 0.2 ×
                // 0.1882195082 ≈ 470.55. Other units throw on the first pixel, so an empty Data
                // never throws here.
                if (parameter.AngleUnit == 0)
                {
                    rate[i] = parameter.Data[i] * Math.Cos(parameter.Angle * Math.PI / 180) / tsp * 0.1882195082;
                }
                else if (parameter.AngleUnit == 1)
                {
                    rate[i] = parameter.Data[i] * Math.Cos(parameter.Angle) / tsp * 0.1882195082;
                }
                else
                {
                    throw new Exception("Invalid angle unit!");
                }

                if (parameter.IsShapeCorrect)
                {
                    // Coefficients already in memory are not rechecked against Data's length, so
                    // they must cover every pixel.
                    rate[i] = rate[i] * CALIBRATION_COEFF[i];
                }
            }

            return rate;
        }

        /// <summary>
        /// Writes the in-memory coefficients as index,value rows. It returns false with a message
        /// when the target folder is missing or no coefficients are loaded; a bare file name counts
        /// as a missing folder because its directory is empty.
        /// </summary>
        public async Task<Tuple<bool, string>> ExportCoeffAsync(string filePath)
        {
            var directory = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(directory))
            {
                return Tuple.Create(false, _localize.GetString(LocalizeConstant.FOLDER_NO_EXIST));
            }

            if (CALIBRATION_COEFF == null)
            {
                return Tuple.Create(false, _localize.GetString(LocalizeConstant.IRRADIANCE_CALIBRATION_NOT_FOUND));
            }

            var rows = new List<List<string>>();
            for (var i = 0; i < CALIBRATION_COEFF.Length; i++)
            {
                var row = new List<string>();
                row.Add(i.ToString());
                row.Add(CALIBRATION_COEFF[i].ToString(CultureInfo.InvariantCulture));
                rows.Add(row);
            }

            // CsvUtil only appends, so an existing file is removed first to keep old rows out.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            await CsvUtil.WriteAppendAsync(filePath, rows);

            return Tuple.Create(true, _localize.GetString(LocalizeConstant.OPERATE_SUCCESS));
        }

        /// <summary>
        /// Reads only column 1 of each row, so malformed numbers or short rows throw. On a count
        /// mismatch the current coefficients stay. On success they replace them in memory only,
        /// without writing the device file.
        /// </summary>
        public async Task<Tuple<bool, string>> ImportCoeffAsync(string filePath, int pixelCount)
        {
            if (!File.Exists(filePath))
            {
                return Tuple.Create(false, _localize.GetString(LocalizeConstant.FILE_NO_EXIST));
            }

            var data = await CsvUtil.ReadAsync(filePath);
            var result = new List<double>();

            for (var r = 0; r < data.Count; r++)
            {
                result.Add(double.Parse(data[r][1], CultureInfo.InvariantCulture));
            }

            if (result.Count != pixelCount)
            {
                return Tuple.Create(false, _localize.GetString(LocalizeConstant.IRRADIANCE_INVALID_CALIBRATION_COEFF));
            }

            CALIBRATION_COEFF = result.ToArray();

            return Tuple.Create(true, _localize.GetString(LocalizeConstant.OPERATE_SUCCESS));
        }

        /// <summary>
        /// Builds one coefficient per wavelength as standard irradiance divided by measured
        /// irradiance. Both wavelength lists must be ascending, since the range check uses only
        /// their ends and BinarySearch needs sorted data. The irradiance list must be at least as
        /// long as the wavelength list, and the result is not stored.
        /// </summary>
        public async Task<Tuple<bool, string, List<double>>> CalcCoeffAsync(List<double> wavelength, List<double> irradiance)
        {
            var res = await LoadStandardIrradianceAsync();
            var sw = res.Item1;
            var si = res.Item2;

            // The measured range must lie inside the standard range. This also keeps the insertion
            // point of every miss between 1 and the last index, so index - 1 below is valid.
            if (sw.First() > wavelength.First() || sw.Last() < wavelength.Last())
            {
                throw new AlterException(_localize.GetString(LocalizeConstant.IRRADIANCE_CALIBRATION_WAVELENGTH_EXCEED));
            }

            var coeff = new List<double>();

            for (var i = 0; i < wavelength.Count; i++)
            {
                var xi = 1.0;
                var index = sw.BinarySearch(wavelength[i]);
                if (index < 0)
                {
                    // A miss returns the complement of the first larger entry, and the value is
                    // interpolated linearly between that entry and the one before. Example: sw
                    // 400,410 with si 1.0,2.0, wavelength 405 and measured 3.0 give index 1, slope
                    // 0.1, standard 1.5 and coefficient 0.5.
                    index = ~index;
                    var slope = (si[index] - si[index - 1]) / (sw[index] - sw[index - 1]);
                    xi = (si[index - 1] + slope * (wavelength[i] - sw[index - 1])) / irradiance[i];
                }
                else
                {
                    xi = si[index] / irradiance[i];
                }

                coeff.Add(xi);
            }

            return Tuple.Create<bool, string, List<double>>(true, string.Empty, coeff);
        }

        /// <summary>
        /// Makes the coefficients current, then stores them as {deviceSN}.dat in the calibration
        /// folder, where LoadCoeffAsync looks for them. The folder must already exist, and the
        /// count is not checked.
        /// </summary>
        public async Task<Tuple<bool, string>> SaveCoeffAsync(List<double> coeff, string deviceSN)
        {
            CALIBRATION_COEFF = coeff.ToArray();
            var res = new List<List<string>>();
            for (var i = 0; i < coeff.Count; i++)
            {
                var t = new List<string>();
                t.Add(i.ToString(CultureInfo.InvariantCulture));
                t.Add(coeff[i].ToString(CultureInfo.InvariantCulture));

                res.Add(t);
            }

            var filePath = Path.Combine(_userCfg.IrradianceCalibrationPath, string.Format("{0}.dat", deviceSN));

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            await CsvUtil.WriteAppendAsync(filePath, res);

            return Tuple.Create<bool, string>(true, string.Empty);
        }

        /// <summary>
        /// Reads column 1 of {deviceSN}.dat. A missing file, or a row count different from
        /// pixelCount, returns false and leaves the current coefficients unchanged.
        /// </summary>
        public async Task<Tuple<bool, string>> LoadCoeffAsync(string deviceSN, int pixelCount)
        {
            var filePath = Path.Combine(_userCfg.IrradianceCalibrationPath, string.Format("{0}.dat", deviceSN));

            if (!File.Exists(filePath))
            {
                return Tuple.Create(false, _localize.GetString(LocalizeConstant.IRRADIANCE_SHAPE_CALIBRATION_NOT_FOUND));
            }

            var data = await CsvUtil.ReadAsync(filePath);
            var result = new double[data.Count];

            for (var r = 0; r < data.Count; r++)
            {
                result[r] = double.Parse(data[r][1], CultureInfo.InvariantCulture);
            }

            if (result.Length != pixelCount)
            {
                return Tuple.Create(false, _localize.GetString(LocalizeConstant.IRRADIANCE_INVALID_CALIBRATION_COEFF));
            }

            CALIBRATION_COEFF = result;

            return Tuple.Create(true, _localize.GetString(LocalizeConstant.OPERATE_SUCCESS));
        }

        /// <summary>
        /// Reads standard.dat as wavelength in column 0 and irradiance in column 1, in file order.
        /// Unlike the coefficient loaders, a missing file throws.
        /// </summary>
        private async Task<Tuple<List<double>, List<double>>> LoadStandardIrradianceAsync()
        {
            var filePath = Path.Combine(_userCfg.IrradianceCalibrationPath, "standard.dat");

            if (!File.Exists(filePath))
            {
                throw new AlterException(_localize.GetString(LocalizeConstant.IRRADIANCE_STANDARD_NOT_FOUND));
            }

            var data = await CsvUtil.ReadAsync(filePath);

            var si = new List<double>();
            var sw = new List<double>();

            for (var i = 0; i < data.Count; i++)
            {
                var item = data[i];
                sw.Add(double.Parse(item[0], CultureInfo.InvariantCulture));
                si.Add(double.Parse(item[1], CultureInfo.InvariantCulture));
            }

            return Tuple.Create(sw, si);
        }
    }

    /// <summary>
    /// Input for CalcIrradiance. Data's length doubles as the expected coefficient count, and
    /// DeviceSN picks the coefficient file.
    /// </summary>
    public class IrradianceCalcParameter
    {
        public double[] Data { get; set; }

        public double[] Background { get; set; }

        public int IntegrationTime { get; set; }

        public int IntegrationTimeUnit { get; set; }

        public float Angle { get; set; }

        public int AngleUnit { get; set; }

        public bool IsShapeCorrect { get; set; }

        public string DeviceSN { get; set; }
    }
}
