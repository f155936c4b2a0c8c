/*
 * Checks IrradianceService end to end. It turns a raw spectrum minus its background into
 * irradiance, scaled by integration time, angle and optional per-pixel shape coefficients. It also
 * derives coefficients from a standard lamp, saves and loads them per device serial, exports and
 * imports them as CSV, and takes the serial and pixel count from a connected LorleTor wrapper. The
 * serial, pixel count and loaded coefficients live in static members, so the constructor and
 * Dispose both call InitAfterNewConnected(null, false) to clear them. Dispose also deletes the
 * .dat file saved for the test serial. The assembly-wide setting in LorleTorTests.cs stops these
 * tests from running in parallel over that shared state.
 */
using DomainArchive.Configurations;
using DomainArchive.Localizes;
using DomainArchive.Model.Error;
using DomainArchive.Services.Iirradiance;
using Gallavio.Common.Logger;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace SpectrometerToolkit.Tests
{
    public class IrradianceServiceTests : IDisposable
    {
        private const string SN = "TESTSN0000000001";

        private readonly UserCfg _userCfg = new UserCfg();
        private readonly Localize _localize = new Localize(new LocalizeProvider());
        private readonly IrradianceService _service;

        public IrradianceServiceTests()
        {
            // The same Localize instance is handed to the service, so the expected messages read
            // from it below match whatever language the service uses.
            this._localize.InitilizeLanguage(1);
            this._service = new IrradianceService(this._userCfg, new Logger<IrradianceService>(), this._localize);
            IrradianceService.InitAfterNewConnected(null, false);
        }

        public void Dispose()
        {
            File.Delete(Path.Combine(this._userCfg.IrradianceCalibrationPath, SN + ".dat"));
            IrradianceService.InitAfterNewConnected(null, false);
        }

        /// <summary>
        /// Every call uses a background of 10 on both pixels, so data of 110 and 210 leave 100 and
        /// 200 before any scaling.
        /// </summary>
        private Task<double[]> Calc(double[] data, int time, int timeUnit, float angle, int angleUnit, bool shape = false, string sn = SN)
        {
            return this._service.CalcIrradiance(new IrradianceCalcParameter
            {
                Data = data,
                Background = new[] { 10.0, 10.0 },
                IntegrationTime = time,
                IntegrationTimeUnit = timeUnit,
                Angle = angle,
                AngleUnit = angleUnit,
                IsShapeCorrect = shape,
                DeviceSN = sn
            });
        }

        [Fact]
        public async Task CalcIrradianceUnitsBackgroundAndShape()
        {
            // rate is the expected value for 100 counts at integration time 10 in unit 0 and angle
            // 0. Pixel 1 has 200 counts, so twice the rate is expected.
            var rate = 10 * 0.1882195082;
            var plain = await Calc(new[] { 110.0, 210.0 }, 10, 0, 0, 0);
            Assert.Equal(rate, plain[0], 9);
            Assert.Equal(2 * rate, plain[1], 9);
            // 10 in unit 0 and 10000 in unit 1 give the same result, so unit 1 is a thousand times
            // finer. Unit 2 is rejected with AlterException.
            Assert.Equal(rate, (await Calc(new[] { 110.0, 210.0 }, 10000, 1, 0, 0))[0], 9);
            // An angle of 60 in unit 0 and π/3 in unit 1 both halve the result, which fits a
            // cosine factor taking degrees and radians. The radian case is compared to fewer
            // places because π/3 is rounded to float.
            Assert.Equal(rate / 2, (await Calc(new[] { 110.0, 210.0 }, 10, 0, 60, 0))[0], 6);
            Assert.Equal(rate / 2, (await Calc(new[] { 110.0, 210.0 }, 10, 0, (float)(Math.PI / 3), 1))[0], 5);
            await Assert.ThrowsAsync<AlterException>(() => Calc(new[] { 110.0, 210.0 }, 10, 2, 0, 0));

            // With shape correction on and nothing loaded or saved yet for the serial, the call
            // fails with the calibration-not-found message.
            var missing = await Assert.ThrowsAsync<AlterException>(() => Calc(new[] { 110.0, 210.0 }, 10, 0, 0, 0, true));
            Assert.Equal(this._localize.GetString(LocalizeConstant.IRRADIANCE_CALIBRATION_NOT_FOUND), missing.Message);

            // After saving {2, 3} and clearing the static state, the shape-corrected call still
            // succeeds, so the coefficients are expected to be read from the saved file for the
            // serial. Pixel 0 becomes 2 × rate and pixel 1 becomes 3 × 2 × rate.
            await this._service.SaveCoeffAsync(new List<double> { 2, 3 }, SN);
            IrradianceService.InitAfterNewConnected(null, false);
            var corrected = await Calc(new[] { 110.0, 210.0 }, 10, 0, 0, 0, true);
            Assert.Equal(2 * rate, corrected[0], 9);
            Assert.Equal(6 * rate, corrected[1], 9);
        }

        [Fact]
        public async Task CalcCoeffAgainstTheStandardLamp()
        {
            // Each coefficient is expected to be a standard-lamp value over the measured count. At
            // 560 the expected 2.0 is 100 / 50. At 562.5 the expected value is the mean of two
            // standard values, divided by 50.
            var res = await this._service.CalcCoeffAsync(new List<double> { 560, 562.5 }, new List<double> { 50, 50 });
            Assert.True(res.Item1);
            Assert.Equal(2.0, res.Item3[0], 9);
            Assert.Equal((100.0 + 103.581627) / 2 / 50, res.Item3[1], 6);

            // A wavelength of 250 lies outside the standard lamp's range and fails the whole call.
            var exceed = await Assert.ThrowsAsync<AlterException>(() => this._service.CalcCoeffAsync(new List<double> { 250, 560 }, new List<double> { 1, 1 }));
            Assert.Equal(this._localize.GetString(LocalizeConstant.IRRADIANCE_CALIBRATION_WAVELENGTH_EXCEED), exceed.Message);

            // Pointing IrradianceCalibrationPath at the temp folder leaves the standard lamp file
            // missing there, so the call fails with the standard-not-found message.
            var elsewhere = new IrradianceService(new UserCfg { IrradianceCalibrationPath = Path.GetTempPath() }, new Logger<IrradianceService>(), this._localize);
            var standard = await Assert.ThrowsAsync<AlterException>(() => elsewhere.CalcCoeffAsync(new List<double> { 560 }, new List<double> { 1 }));
            Assert.Equal(this._localize.GetString(LocalizeConstant.IRRADIANCE_STANDARD_NOT_FOUND), standard.Message);
        }

        [Fact]
        public async Task SaveThenLoadBySN()
        {
            // Saving writes the file but loads nothing. After clearing, HasCalibrationCoeff stays
            // false until LoadCoeffAsync succeeds.
            await this._service.SaveCoeffAsync(new List<double> { 1.25, 1.5, 1.75 }, SN);
            IrradianceService.InitAfterNewConnected(null, false);
            Assert.False(IrradianceService.HasCalibrationCoeff());

            // A count other than the saved 3 values, and an unknown serial, are reported through
            // the tuple rather than thrown, and neither leaves coefficients loaded.
            var wrongCount = await this._service.LoadCoeffAsync(SN, 4);
            Assert.False(wrongCount.Item1);
            Assert.Equal(this._localize.GetString(LocalizeConstant.IRRADIANCE_INVALID_CALIBRATION_COEFF), wrongCount.Item2);
            var unknown = await this._service.LoadCoeffAsync("NO-SUCH-SN", 3);
            Assert.Equal(this._localize.GetString(LocalizeConstant.IRRADIANCE_SHAPE_CALIBRATION_NOT_FOUND), unknown.Item2);
            Assert.False(IrradianceService.HasCalibrationCoeff());

            var loaded = await this._service.LoadCoeffAsync(SN, 3);
            Assert.True(loaded.Item1);
            Assert.Equal(this._localize.GetString(LocalizeConstant.OPERATE_SUCCESS), loaded.Item2);
            Assert.True(IrradianceService.HasCalibrationCoeff());
        }

        [Fact]
        public async Task ExportThenImportInAnyCulture()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var file = Path.Combine(folder, "coeff.csv");
            // Export reports not-found while nothing is loaded, which depends on the constructor
            // having cleared the static state.
            var noCoeff = await this._service.ExportCoeffAsync(file);
            Assert.Equal(this._localize.GetString(LocalizeConstant.IRRADIANCE_CALIBRATION_NOT_FOUND), noCoeff.Item2);

            var culture = CultureInfo.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so exporting and importing 1.5 and 2.25
            // under it checks that the CSV round trip doesn't depend on the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                await this._service.SaveCoeffAsync(new List<double> { 1.5, 2.25 }, SN);
                Assert.True((await this._service.ExportCoeffAsync(file)).Item1);
                // Exporting again to the same file also succeeds.
                Assert.True((await this._service.ExportCoeffAsync(file)).Item1);
                IrradianceService.InitAfterNewConnected(null, false);
                var imported = await this._service.ImportCoeffAsync(file, 2);
                Assert.True(imported.Item1);
                // Imported coefficients are used even for an unknown serial. With equal counts on
                // both pixels, the ratio of the results equals 2.25 / 1.5.
                var rate = await Calc(new[] { 110.0, 110.0 }, 10, 0, 0, 0, true, "NO-SUCH-SN");
                Assert.Equal(2.25 / 1.5, rate[1] / rate[0], 9);
            }
            finally
            {
                // The culture is restored in finally, so a failed assertion cannot leave de-DE in
                // place for later tests.
                CultureInfo.CurrentCulture = culture;
            }

            // The remaining failures come back as messages rather than exceptions. They are an
            // expected count of 3 against the 2 exported values, a missing file, and a missing
            // target folder.
            var wrongCount = await this._service.ImportCoeffAsync(file, 3);
            Assert.Equal(this._localize.GetString(LocalizeConstant.IRRADIANCE_INVALID_CALIBRATION_COEFF), wrongCount.Item2);
            var missingFile = await this._service.ImportCoeffAsync(Path.Combine(folder, "none.csv"), 2);
            Assert.Equal(this._localize.GetString(LocalizeConstant.FILE_NO_EXIST), missingFile.Item2);
            var missingFolder = await this._service.ExportCoeffAsync(Path.Combine(folder, "none", "coeff.csv"));
            Assert.Equal(this._localize.GetString(LocalizeConstant.FOLDER_NO_EXIST), missingFolder.Item2);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void InitAfterNewConnectedTakesSNAndPixelCount()
        {
            // Opens the unit USB-SIM-0001 in the same order as the LorleTor tests. Passing the
            // wrapper with true makes the service read the serial and a pixel count of 2048 from
            // it.
            var wrapper = new LorleTor.LorleTor();
            wrapper.openSpectraMeter();
            wrapper.switchSpectraMeters("USB-SIM-0001");
            wrapper.initialize();
            IrradianceService.InitAfterNewConnected(wrapper, true);
            Assert.Equal(wrapper.getProductSN(), IrradianceService.DeviceSN);
            Assert.Equal(2048, IrradianceService.PixelCount);
        }
    }
}
