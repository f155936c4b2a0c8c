/*
 * Drives the LorleTor wrapper against the units with serials USB-SIM-0001 and USB-SIM-0002. It
 * covers connection and identity fields, integration time and other settings, acquisition and the
 * ready flag, and correction coefficients on the unit and in the SDK. It also checks the
 * wavelength axis, the order of the processing steps, colour values, per-serial calls,
 * water-analysis settings, pixel ranges, the centroid, sub-spectrometer parts and custom data.
 * xUnit builds a new instance for each test, so the constructor opens the meter, selects the first
 * serial and initializes before every test. Tests that change a device setting write the old value
 * back, because later tests and new wrapper instances see the same settings.
 */
using LorleTor;
using LorleTor.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpectrometerToolkit.Tests
{
    public class LorleTorTests
    {
        private const string FirstSerial = "USB-SIM-0001";
        private const string SecondSerial = "USB-SIM-0002";

        private readonly LorleTor.LorleTor _wrapper;

        public LorleTorTests()
        {
            this._wrapper = new LorleTor.LorleTor();
            this._wrapper.openSpectraMeter();
            this._wrapper.switchSpectraMeters(FirstSerial);
            // initialize copies the unit's coefficients into the SDK;
            // CorrectionCoefficientsToTheUnitAndTheSdk relies on it to see values written to the
            // unit.
            this._wrapper.initialize();
        }

        [Fact]
        public void ConnectAndInitialize()
        {
            Assert.True(this._wrapper.findSpectraMeter());
            Assert.Equal(ErrorFlag.INIT_SUCCESS, this._wrapper.initialize());
            // The dark table has one row per pixel, 2048 here, the same as GetCCDSize returns for
            // the unit's PN.
            Assert.Equal(2048, this._wrapper.getDarkCorrectionCoefficient().GetLength(0));

            var pn = this._wrapper.getProductPN();
            Assert.Equal(11, pn.Length);
            Assert.Equal(16, this._wrapper.getProductSN().Length);
            Assert.Equal(2048, this._wrapper.GetCCDSize(pn));

            // SetWnd stores the handle as given and GetWnd returns it, so no real window is
            // needed.
            Assert.True(this._wrapper.SetWnd(new IntPtr(42)));
            Assert.Equal(new IntPtr(42), this._wrapper.GetWnd());
            Assert.True(this._wrapper.closeSpectraMeter());
        }

        [Fact]
        public void IdentitySettersCheckTheirLengths()
        {
            var sn = this._wrapper.getProductSN();
            // A serial that isn't 16 characters is refused and leaves the stored one unchanged.
            // The original serial is written back afterwards.
            Assert.False(this._wrapper.setProductSN("TOO-SHORT"));
            Assert.Equal(sn, this._wrapper.getProductSN());
            Assert.True(this._wrapper.setProductSN("SN12345678901234"));
            Assert.Equal("SN12345678901234", this._wrapper.getProductSN());
            this._wrapper.setProductSN(sn);

            // A date with hyphens is refused while the eight-digit form is stored. A 7-character
            // PN and a 2-character hardware version are refused.
            Assert.False(this._wrapper.setProductDate("2026-12-10"));
            Assert.True(this._wrapper.setProductDate("20261210"));
            Assert.Equal("20261210", this._wrapper.getProductDate());
            Assert.False(this._wrapper.setProductPN("ATP5020"));
            Assert.False(this._wrapper.setHardwareVersion("H1"));

            Assert.True(this._wrapper.setCCDTecTemperature(-15));
            // The TEC temperature reads back as a string with one decimal place.
            Assert.Equal("-15.0", this._wrapper.getCCDTecTemperature());
            Assert.True(this._wrapper.setSlitSize(50));
            Assert.Equal(50, this._wrapper.getSlitSize());
            Assert.Equal(12, this._wrapper.getManufacturers().Length);
            Assert.Equal(12, this._wrapper.getVersion().Length);
            Assert.NotNull(this._wrapper.getCaseTEMP());
            Assert.Equal(5, this._wrapper.getCircuitboardTemperature().Length);
            Assert.Equal(2, this._wrapper.readAngle().Length);
        }

        [Fact]
        public void IntegrationTimeAboveTheMaximumThrows()
        {
            Assert.True(this._wrapper.setIntegrationTime(5000));
            Assert.Equal(5000, this._wrapper.getActualIntegrationTime());

            // One past the maximum throws ArgumentException from both setIntegrationTime and
            // getSpectrum, and the earlier 5000 stays in effect.
            var tooLong = this._wrapper.getIntegrationTimeMaximum() + 1;
            Assert.Throws<ArgumentException>(() => this._wrapper.setIntegrationTime(tooLong));
            Assert.Throws<ArgumentException>(() => this._wrapper.getSpectrum(tooLong));
            Assert.Equal(5000, this._wrapper.getActualIntegrationTime());

            Assert.True(this._wrapper.setGain(3));
            Assert.Equal(3, this._wrapper.readGain());
            Assert.True(this._wrapper.setPixelAccumulation(2));
            Assert.Equal(2, this._wrapper.readPixelAccumulation());
            Assert.True(this._wrapper.setXenonFrequency(5));
            Assert.Equal(5, this._wrapper.getXenonFrequency());
            // Accumulation goes back to 1 so later tests don't inherit 2.
            this._wrapper.setPixelAccumulation(1);

            Assert.True(this._wrapper.getIntegrationTimeMinimum() >= this._wrapper.getIntegrationTimeBase());
            Assert.True(this._wrapper.getIntegrationTimeIncrement() > 0);
            Assert.True(this._wrapper.getCCDFrequency() > 0);
            Assert.True(this._wrapper.setGPIOEnable(1));
            Assert.True(this._wrapper.setXianDeng(3));
            Assert.True(this._wrapper.setDelayLDTime(10));
            Assert.True(this._wrapper.setXenonLampVoltage(5));
            Assert.True(this._wrapper.setXenonLampDelay(10));
            Assert.True(this._wrapper.setLDPower(50));
            this._wrapper.setModelNum(2);
        }

        [Fact]
        public void AcquireAndRead()
        {
            // Frames are averaged over 4 until the test sets 1 again at its end.
            Assert.True(this._wrapper.setAverage(4));
            Assert.True(this._wrapper.getSpectrum(10000));
            // getSpectrum sets the ready flag to 1, and ReadSpectrum returns the frame with its
            // validity flag. The brightest pixel's index is kept so later frames are compared at
            // that pixel.
            Assert.Equal(1, this._wrapper.getSpectrumDataReadyFlag());
            var shortLit = this._wrapper.ReadSpectrum();
            Assert.Equal(SpectrumDataValidFlag.SPECTRUMDATA_VALID, shortLit.valid_flag);
            var peak = shortLit.array.ToList().IndexOf(shortLit.array.Max());
            var shortPeak = shortLit.array[peak];

            // Clearing sets the flag back to 0 before the next acquisition.
            Assert.True(this._wrapper.ClearSpectrumDataReadyFlag());
            Assert.Equal(0, this._wrapper.getSpectrumDataReadyFlag());

            // The longer time of 15000 is expected to raise the peak, and the ref overload of
            // ReadSpectrum returns the ready flag through flag.
            Assert.True(this._wrapper.getSpectrumLaman(15000));
            int flag = 0;
            Assert.True(this._wrapper.ReadSpectrum(ref flag)[peak] > shortPeak);
            Assert.Equal(1, flag);

            // A dark spectrum, a frame with the lamp disabled and getSpectrumTurnOffLamp are all
            // expected below the lit peak. The lamp is enabled again so later acquisitions are
            // lit.
            Assert.True(this._wrapper.getDarkSpectrum(10000));
            Assert.True(this._wrapper.getSpectrumdata().array[peak] < shortPeak);
            Assert.True(this._wrapper.setLAMPEnable(false));
            this._wrapper.getSpectrum(10000);
            Assert.True(this._wrapper.ReadSpectrum().array[peak] < shortPeak);
            this._wrapper.setLAMPEnable(true);

            Assert.True(this._wrapper.getExtTrigSpectrum(10000));
            this._wrapper.stopexttrig();
            Assert.True(this._wrapper.startScan(10000));
            Assert.True(this._wrapper.getDarkLaman(10000));
#pragma warning disable CS0612
            // getSpectrumTurnOffLamp is marked obsolete, so its warning is suppressed around this
            // one call.
            Assert.True(this._wrapper.getSpectrumTurnOffLamp(10000));
#pragma warning restore CS0612
            Assert.True(this._wrapper.ReadSpectrum().array[peak] < shortPeak);
            this._wrapper.setAverage(1);
        }

        [Fact]
        public void CorrectionCoefficientsToTheUnitAndTheSdk()
        {
            // The dark table is float[pixels, 2], and the unit's original is read first so it can
            // be written back at the end.
            var dark = this._wrapper.readDarkCoefficientsFromSpectrometer();
            var written = new float[2048, 2];
            written[7, 0] = 0.5f;
            written[7, 1] = 12f;
            // The row count must match the array: 2047 for a 2048-row array is refused, as are
            // three columns and a count of 10 given to the SDK setter.
            Assert.False(this._wrapper.writeDarkCoefficientsToSpectrometer(written, 2047));
            Assert.False(this._wrapper.writeDarkCoefficientsToSpectrometer(new float[2048, 3], 2048));
            Assert.False(this._wrapper.setDarkCorrectionCoefficient(written, 10));
            Assert.True(this._wrapper.writeDarkCoefficientsToSpectrometer(written, 2048));
            Assert.Equal(12f, this._wrapper.readDarkCoefficientsFromSpectrometer()[7, 1]);
            // Writing to the unit leaves the SDK copy as it was until initialize reloads it;
            // afterwards row 7, column 0 reads 0.5.
            Assert.NotEqual(12f, this._wrapper.getDarkCorrectionCoefficient()[7, 1]);
            this._wrapper.initialize();
            Assert.Equal(0.5f, this._wrapper.getDarkCorrectionCoefficient()[7, 0]);
            this._wrapper.writeDarkCoefficientsToSpectrometer(dark, 2048);

            // Shape, nonlinearity and wavelength coefficients round-trip through the unit with two
            // values, although the wavelength set read from it has four. Each original is read
            // first and written back.
            var shape = this._wrapper.readShapeCoefficientsFromSpectrometer();
            Assert.True(this._wrapper.writeShapeCoefficientsToSpectrometer(new float[] { 2f, 3f }));
            Assert.Equal(new float[] { 2f, 3f }, this._wrapper.readShapeCoefficientsFromSpectrometer());
            this._wrapper.writeShapeCoefficientsToSpectrometer(shape);

            var linear = this._wrapper.readNonlinearityCoefficientsFromSpectrometer();
            Assert.True(this._wrapper.writeNonlinearityCoefficientsToSpectrometer(new float[] { 1f, 0.001f }));
            Assert.Equal(new float[] { 1f, 0.001f }, this._wrapper.readNonlinearityCoefficientsFromSpectrometer());
            this._wrapper.writeNonlinearityCoefficientsToSpectrometer(linear);

            var wave = this._wrapper.readWavelengthCoefficientsFromSpectrometer();
            Assert.Equal(4, wave.Length);
            Assert.True(this._wrapper.writeWavelengthCoefficientsToSpectrometer(new float[] { 400f, 0.5f }));
            Assert.Equal(new float[] { 400f, 0.5f }, this._wrapper.readWavelengthCoefficientsFromSpectrometer());
            this._wrapper.writeWavelengthCoefficientsToSpectrometer(wave);

            // The SDK-side setters return the same arrays through their getters.
            Assert.True(this._wrapper.setShapeCorrectionCoefficient(new float[] { 4f }));
            Assert.Equal(new float[] { 4f }, this._wrapper.getShapeCorrectionCoefficient());
            Assert.True(this._wrapper.setNonlinearityCorrectionCoefficient(new float[] { 2f }));
            Assert.Equal(new float[] { 2f }, this._wrapper.getNonlinearityCorrectionCoefficient());
            Assert.True(this._wrapper.setWavelengthCorrectionCoefficient(new float[] { 300f, 1f }));
            Assert.Equal(new float[] { 300f, 1f }, this._wrapper.getWavelengthCorrectionCoefficient());

            // ReloadFactorArray takes the new length of the SDK's dark coefficients into the processing
            var shortDark = new float[10, 2];
            for (var i = 0; i < 10; i++)
            {
                shortDark[i, 1] = 100f;
            }
            // Ten rows with offset 100 and slope 0 are used. After ReloadFactorArray, pixel 5
            // drops from 1110 to 1010, while pixel 20 lies past the table and keeps 1110.
            this._wrapper.setDarkCorrectionCoefficient(shortDark, 10);
            this._wrapper.ReloadFactorArray();
            var frame = Enumerable.Repeat(1110.0, 4096).ToArray();
            var deducted = this._wrapper.getdata1(frame, 0, true, false, false, 1);
            Assert.Equal(1010f, deducted[5]);
            Assert.Equal(1110f, deducted[20]);
        }

        [Fact]
        public void WavelengthAxis()
        {
            // Three factors form a polynomial in the pixel index: pixel 10 gives 400 + 0.5 × 10 +
            // 0.001 × 10² = 405.1.
            this._wrapper.setWavelengthCorrectionCoefficient(new float[] { 400f, 0.5f, 0.001f });
            var wavelength = this._wrapper.getWavelength();
            Assert.Equal(400f, wavelength[0]);
            Assert.Equal(400f + 5f + 0.1f, wavelength[10], 3);

            // getWavelength2 is expected to read the first six factors as slopes and the last
            // seven as pixel positions, each pinned to a fixed wavelength. Between two positions
            // the axis runs from the left pin with that segment's slope; pixel 310 is 404.66 + 0.3
            // × 10.
            var factors = new float[] { 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 100f, 300f, 500f, 700f, 900f, 1100f, 1300f };
            this._wrapper.setWavelengthCorrectionCoefficient(factors);
            wavelength = this._wrapper.getWavelength2();
            // Before the first position the first slope runs backwards, so pixel 1 is 365.01 − 0.2
            // × 99 and pixel 0 is 0.2 lower. Past pixel 1300 the last slope continues, giving
            // 809.32 + 0.7 × 747 at pixel 2047.
            Assert.Equal(365.01f - 0.2f * 99, wavelength[1], 3);
            Assert.Equal(wavelength[1] - 0.2f, wavelength[0], 3);
            Assert.Equal(365.01f + 0.2f * 10, wavelength[110], 3);
            Assert.Equal(404.66f + 0.3f * 10, wavelength[310], 3);
            Assert.Equal(730.02f + 0.7f * 10, wavelength[1110], 3);
            Assert.Equal(809.32f + 0.7f * 747, wavelength[2047], 2);
        }

        [Fact]
        public void ProcessingStepsShowTheirEffect()
        {
            // Every pixel gets slope 0.01 and offset 100, so at integration time 1000 the dark
            // level is 0.01 × 1000 + 100 = 110. Shape is 1 everywhere except 2 at pixel 20.
            var dark = new float[4096, 2];
            for (var i = 0; i < 4096; i++)
            {
                dark[i, 0] = 0.01f;
                dark[i, 1] = 100f;
            }
            var shape = Enumerable.Repeat(1f, 4096).ToArray();
            shape[20] = 2f;
            this._wrapper.setDarkCorrectionCoefficient(dark, 4096);
            this._wrapper.setShapeCorrectionCoefficient(shape);
            // The coefficients go in through this._wrapper but are read through a new instance, so
            // the test expects them to be shared between instances. The new instance sets its own
            // integration time and nonlinearity.
            var wrapper = new LorleTor.LorleTor();
            wrapper.setIntegrationTime(1000);
            wrapper.setNonlinearityCorrectionCoefficient(new float[] { 1f, 0.001f });

            var frame = Enumerable.Repeat(1110.0, 4096).ToArray();
            // A single spike at pixel 2000, 1000 counts above the rest, shows how smoothing
            // spreads a value to its neighbours.
            frame[2000] = 2110;
            var iframe = frame.Select(x => (int)x).ToArray();

            // dark deduction lowers by k*t+b = 110, nonlinearity divides by 1+0.001x, shape 2 doubles
            Assert.Equal(1000f, wrapper.getdata1(frame, 0, true, false, false, 1)[10]);
            Assert.Equal(2000f, wrapper.getdata1(frame, 0, true, false, true, 1)[20]);
            Assert.Equal(500f, wrapper.getdata1(frame, 0, true, true, false, 1)[10]);
            // With both steps on, getdata1 doubles first and divides afterwards: 2000 / (1 + 0.001
            // × 2000) = 2000/3.
            Assert.Equal(2000f / 3f, wrapper.getdata1(frame, 0, true, true, true, 1)[20], 3);
            // getdata2 uses the other order: 1000 / (1 + 0.001 × 1000) = 500, then doubled to
            // 1000.
            Assert.Equal(1000f, wrapper.getdata2(frame, 0, true, true, true, 1)[20], 3);
            Assert.Equal(1110f, wrapper.getdata1(frame, 0, false, false, false, 1)[10]);
            // The second argument selects smoothing. Level 2 pulls the spike below its deducted
            // 2000 and lifts pixel 2002 above 1000.
            var smoothed = wrapper.getdata1(frame, 2, true, false, false, 1);
            Assert.True(smoothed[2000] < 2000f && smoothed[2002] > 1000f);
            // The last argument is expected to be 1 here; 2 throws ArgumentException.
            Assert.Throws<ArgumentException>(() => wrapper.getdata1(frame, 0, true, false, false, 2));

            // getPower follows the stored switches and always applies shape. With nonlinearity on,
            // 500 is doubled to 1000. Without nonlinearity, 1000 × 2 gives 2000. Without dark
            // deduction as well, 1110 × 2 gives 2220. Both switches are turned back on afterwards.
            Assert.Equal(1000f, wrapper.getPower(iframe, 0, 1)[20], 3);
            wrapper.setnonlinearcorrectstatus(false);
            Assert.Equal(2000f, wrapper.getPower(iframe, 0, 1)[20]);
            wrapper.setdeductdarkstatus(false);
            Assert.Equal(2220f, wrapper.getPower(iframe, 0, 1)[20]);
            wrapper.setdeductdarkstatus(true);
            wrapper.setnonlinearcorrectstatus(true);

            Assert.Equal(1000f, wrapper.getdata(frame, 0, true)[10]);
            // getFilterData only smooths, so pixel 1999 next to the spike rises above 1110.
            // dataProcess with every step off returns the raw value.
            Assert.True(wrapper.getFilterData(frame, 2)[1999] > 1110f);
            Assert.Equal(1110f, wrapper.dataProcess(iframe, 0, false, false, false)[10]);
            Assert.True(wrapper.dataProcess(iframe, 0, true, false, false)[10] < 1110f);
        }

        [Fact]
        public void ColourOfFlatAndNarrowSpectra()
        {
            // The 401 wavelengths run from 380 to 780 in steps of 1. A flat spectrum is expected
            // near the equal-energy point: x and y between 0.32 and 0.35, and X about equal to Y.
            var wavelength = Enumerable.Range(0, 401).Select(i => 380f + i).ToArray();
            var flat = Enumerable.Repeat(1f, 401).ToArray();
            var chroma = this._wrapper.getchroma(wavelength, flat, 401, 1);
            Assert.InRange(chroma[0], 0.32f, 0.35f);
            Assert.InRange(chroma[1], 0.32f, 0.35f);
            var cie = this._wrapper.getCIE1931(wavelength, flat, 401, 1);
            Assert.InRange(cie[0] / cie[1], 0.95f, 1.05f);

            // A narrow Gaussian at 520, width 3, lies close to the green edge of the colour space,
            // so y is expected above 0.6.
            var green = wavelength.Select(l => (float)Math.Exp(-Math.Pow((l - 520) / 3.0, 2))).ToArray();
            Assert.True(this._wrapper.getchroma(wavelength, green, 401, 1)[1] > 0.6f);
        }

        [Fact]
        public void SeveralSpectrometersBySerial()
        {
            var info = new spectrum_device_info();
            // findSpectraMeters fills info with both units, and the second serial is at index 1.
            this._wrapper.findSpectraMeters(ref info);
            Assert.Equal(2, info.length);
            Assert.Equal(SecondSerial, info.descriptor[1].serial);
            Assert.True(this._wrapper.openAllSpectroMeter());
            Assert.Equal(0, this._wrapper.initializeAll());
            // BySerial calls address a unit without changing the current one, which is why
            // getProductSN still differs from secondSN. switchSpectraMeters changes what the plain
            // getters read, so the test switches back to FirstSerial afterwards.
            Assert.True(this._wrapper.openSpectroMeterBySerial(SecondSerial));
            Assert.Equal(0, this._wrapper.initializeBySerial(SecondSerial));
            Assert.True(this._wrapper.findSpectraMeterBySerial(SecondSerial));

            var secondSN = this._wrapper.getProductSNBySerial(SecondSerial);
            Assert.NotEqual(this._wrapper.getProductSN(), secondSN);
            Assert.True(this._wrapper.switchSpectraMeters(SecondSerial));
            Assert.Equal(secondSN, this._wrapper.getProductSN());
            Assert.Equal(this._wrapper.getProductPN(), this._wrapper.getProductPNBySerial(SecondSerial));
            this._wrapper.switchSpectraMeters(FirstSerial);

            Assert.True(this._wrapper.setIntegrationTimeBySerial(SecondSerial, 2000));
            Assert.Equal(2000, this._wrapper.getActualIntegrationTimeBySerial(SecondSerial));
            Assert.True(this._wrapper.getIntegrationTimeMinimumBySerial(SecondSerial) < this._wrapper.getIntegrationTimeMaximumBySerial(SecondSerial));
            Assert.True(this._wrapper.writeWavelengthCoefficientsToSpectrometerBySerial(SecondSerial, new float[] { 500f, 0.25f }));
            // Coefficients {500, 0.25} give 500 + 0.25 × 10 = 502.5 at pixel 10.
            Assert.Equal(502.5f, this._wrapper.getWavelengthBySerial(SecondSerial)[10]);
            Assert.True(this._wrapper.setGPIOEnableBySerial(SecondSerial, 1));
            Assert.True(this._wrapper.setAverageBySerial(SecondSerial, 2));
            Assert.Equal(0, this._wrapper.getAttributeBySerial(SecondSerial));
            Assert.True(this._wrapper.setCCDTecTEMPBySerial(SecondSerial, -20));
            Assert.Equal("-20.0", this._wrapper.getCCDTecTEMPBySerial(SecondSerial));
            Assert.NotNull(this._wrapper.getCaseTEMPBySerial(SecondSerial));

            Assert.True(this._wrapper.getSpectrumBySerial(SecondSerial, 10000));
            Assert.Equal(1, this._wrapper.getSpectrumDataReadyFlagBySerial(SecondSerial));
            var lit = this._wrapper.readSpectrumBySerial(SecondSerial).array;
            Assert.True(this._wrapper.clearSpectrumDataReadyFlagBySerial(SecondSerial));
            Assert.Equal(0, this._wrapper.getSpectrumDataReadyFlagBySerial(SecondSerial));
            Assert.True(this._wrapper.getDarkSpectrumBySerial(SecondSerial, 10000));
            // The dark frame's maximum stays below the lit one, and dark deduction lowers pixel 10
            // of the lit data.
            Assert.True(this._wrapper.readSpectrumBySerial(SecondSerial).array.Max() < lit.Max());
            Assert.True(this._wrapper.dataProcessBySerial(SecondSerial, lit, 0, true, false, false)[10] < lit[10]);
            // An integration time of 0 is refused for an external-trigger acquisition.
            Assert.False(this._wrapper.getExtTrigSpectrumBySerial(SecondSerial, 0));
            Assert.True(this._wrapper.getExtTrigSpectrumBySerial(SecondSerial, 10000));
            this._wrapper.stopExtTrigBySerial(SecondSerial);
            Assert.True(this._wrapper.closeSpectroMeterBySerial(SecondSerial));
            Assert.True(this._wrapper.closeAllSpectroMeter());

            // An unknown serial gives false, null or -1, depending on the return type, instead of
            // throwing.
            Assert.False(this._wrapper.findSpectraMeterBySerial("NO-SUCH-UNIT"));
            Assert.False(this._wrapper.switchSpectraMeters("NO-SUCH-UNIT"));
            Assert.Null(this._wrapper.getProductPNBySerial("NO-SUCH-UNIT"));
            Assert.Null(this._wrapper.getProductSNBySerial("NO-SUCH-UNIT"));
            Assert.Equal(-1, this._wrapper.getActualIntegrationTimeBySerial("NO-SUCH-UNIT"));
            Assert.Null(this._wrapper.getWavelengthBySerial("NO-SUCH-UNIT"));
            Assert.Null(this._wrapper.dataProcessBySerial("NO-SUCH-UNIT", lit, 0, true, false, false));
            Assert.Null(this._wrapper.getCCDTecTEMPBySerial("NO-SUCH-UNIT"));
        }

        [Fact]
        public void WaterAnalysisTracePointsRoundTrip()
        {
            Assert.Equal(433, this._wrapper.getModbusInfo());
            Assert.True(this._wrapper.setIntegrationTimeWaterAnalysis(200));
            Assert.Equal(200, this._wrapper.getIntegrationTimeWaterAnalysis());
            Assert.True(this._wrapper.setAverageTimeWaterAnalysis(5));
            Assert.Equal(5, this._wrapper.getAverageTimeWaterAnalysis());

            // Four trace points go in. The read returns their count and a longer array whose first
            // unused slot holds 65535.
            Assert.True(this._wrapper.setTracePointWaterAnalysis(new[] { 0, 300, 1000, 2047 }));
            Assert.True(this._wrapper.getTracePointWaterAnalysis(out var length, out var points));
            Assert.Equal(4, length);
            Assert.Equal(new[] { 0, 300, 1000, 2047 }, points.Take(4));
            Assert.Equal(65535, points[4]);
        }

        [Fact]
        public void UsedPixelRangeAndCCDSize()
        {
            // The default range covers pixels 0 to 2047 inclusive, so 2048. After setting 100 to
            // 1099, GetCCDSize gives 1099 − 100 + 1 = 1000, with or without the serial.
            Assert.Equal(0, this._wrapper.getUsedPixelStart());
            Assert.Equal(2047, this._wrapper.getUsedPixelEnd());
            Assert.Equal(2048, this._wrapper.GetCCDSize("ATP5100P001"));

            Assert.True(this._wrapper.setUsedPixel(100, 1099));
            Assert.Equal(1000, this._wrapper.GetCCDSize("ATP5100P001"));
            Assert.Equal(1000, this._wrapper.GetCCDSize("ATP5100P001", FirstSerial));
            // The ATP4000 PN still gives its own 3648 for the same serial, so the used range
            // doesn't change its size.
            Assert.Equal(3648, this._wrapper.GetCCDSize("ATP4000P001", FirstSerial));
            this._wrapper.setUsedPixel(500, 100);
            // A start above the end makes both overloads throw a plain Exception. Writing 0xffff
            // for both ends afterwards undoes the range for later tests.
            Assert.Throws<Exception>(() => this._wrapper.GetCCDSize("ATP5100P001"));
            Assert.Throws<Exception>(() => this._wrapper.GetCCDSize("ATP5100P001", FirstSerial));
            this._wrapper.setUsedPixel(0xffff, 0xffff);

            // The cast wraps after 255, so the 512 bytes repeat 0 to 255 twice.
            var amplifier = Enumerable.Range(0, 512).Select(i => (byte)i).ToArray();
            Assert.True(this._wrapper.setPixelAmplifier(amplifier));
            Assert.True(this._wrapper.getPixelAmplifier(out var read, 512));
            Assert.Equal(amplifier, read);
            // Lengths 0 and 4097 throw ArgumentException.
            Assert.Throws<ArgumentException>(() => this._wrapper.getPixelAmplifier(out read, 0));
            Assert.Throws<ArgumentException>(() => this._wrapper.getPixelAmplifier(out read, 4097));
        }

        [Fact]
        public void CentroidOfAPeak()
        {
            var wavelength = Enumerable.Range(0, 101).Select(i => 500.0 + i).ToArray();
            // A Gaussian peak at 550.3 sits on a baseline of 200. The centroid must land within
            // 0.2 of the peak, and the intensity array must come back unmodified.
            var intensity = wavelength.Select(l => 200 + 5000 * Math.Exp(-Math.Pow((l - 550.3) / 4, 2))).ToArray();
            var before = intensity.ToArray();
            Assert.InRange(this._wrapper.CalcCentroid(wavelength, intensity), 550.1, 550.5);
            Assert.Equal(before, intensity);
            // Arrays of different lengths and a null wavelength array both give 0 rather than
            // throw.
            Assert.Equal(0, this._wrapper.CalcCentroid(wavelength, intensity.Take(50).ToArray()));
            Assert.Equal(0, this._wrapper.CalcCentroid(null, intensity));
        }

        [Fact]
        public void SubSpectrometersFallBackUntilConfigured()
        {
            var parts = new List<SpectrometerPartInfo>();
            // Before any configuration, two parts are reported, of 2048 and 512 pixels.
            Assert.True(this._wrapper.getSubSpectrometerCfg(out var count, parts));
            Assert.Equal(2, count);
            Assert.Equal(new[] { 2048, 512 }, parts.Select(p => p.TotalPixelCount));

            var configured = new List<SpectrometerPartInfo>
            {
                new SpectrometerPartInfo { StartPixel = 10, EndPixel = 2000, Gain = 1.5f },
                new SpectrometerPartInfo { StartPixel = 0, EndPixel = 511, Gain = 2.5f },
                new SpectrometerPartInfo { StartPixel = 5, EndPixel = 300, Gain = 0.5f }
            };
            Assert.True(this._wrapper.setSubSpectrometerCfg(configured));
            // parts is cleared first so the second read's entries aren't mixed with the earlier
            // two.
            parts.Clear();
            Assert.True(this._wrapper.getSubSpectrometerCfg(out count, parts));
            Assert.Equal(3, count);
            // All three configured parts come back in the order given, with their gains and pixel
            // bounds.
            Assert.Equal(new[] { 1.5f, 2.5f, 0.5f }, parts.Select(p => p.Gain));
            Assert.Equal(new[] { 10, 0, 5 }, parts.Select(p => p.StartPixel));
            Assert.Equal(new[] { 2000, 511, 300 }, parts.Select(p => p.EndPixel));

            Assert.True(this._wrapper.setCurrentMeter(1));
            Assert.True(this._wrapper.refreshAfterCurrentMeterChange());
        }

        [Fact]
        public void CustomDataWithinItsBounds()
        {
            // i × 7 is cut to a byte, so the values wrap within 0 to 255.
            var written = Enumerable.Range(0, 1024).Select(i => (byte)(i * 7)).ToArray();
            Assert.True(this._wrapper.writeCustomData(written, 1024));
            var read = new byte[1024];
            Assert.True(this._wrapper.readCustomData(read, 1024));
            Assert.Equal(written, read);

            // A length of 0, 1025 bytes and a null buffer are all refused.
            Assert.False(this._wrapper.writeCustomData(written, 0));
            Assert.False(this._wrapper.writeCustomData(new byte[1025], 1025));
            Assert.False(this._wrapper.readCustomData(null, 10));
        }

        [Theory]
        [InlineData("ATP5020P001", "ATP5020P")]
        [InlineData("ATP5020PA01", "ATP5020PA")]
        [InlineData("ATP50200001", "ATP5020")]
        [InlineData("ATP50", "ATP50")]
        [InlineData("", "")]
        public void GetPNShortensAPN(string pn, string expected)
        {
            // The expected values keep a leading part of the PN. The last two cases show that a
            // short PN and an empty string come back unchanged.
            Assert.Equal(expected, this._wrapper.GetPN(pn));
        }
    }
}
