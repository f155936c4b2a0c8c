// Example: joins DomainArchive and LorleTor and runs one measurement.
// Arguments: integration time in microseconds (default 10000), incidence angle in degrees (default 0).
using DomainArchive.Configurations;
using DomainArchive.Localizes;
using DomainArchive.Services.Iirradiance;
using DomainArchive.Utils;
using Gallavio.Common.Logger;
using System;
using System.Globalization;
using System.IO;
using System.Linq;

// One UserCfg instance is shared by UserCfgService, the irradiance service and the request below,
// and its Language picks the localized messages.
var userCfg = new UserCfg { CfgFilePath = Path.Combine(AppContext.BaseDirectory, @"Resource/UserCfg.ini") };
var userCfgService = new UserCfgService(userCfg);
var localize = new Localize(new LocalizeProvider());
localize.InitilizeLanguage(userCfg.Language);
var logger = new Logger<Program>();
var irradianceService = new IrradianceService(userCfg, logger, localize);

// Created before the try so that the finally block can close it whichever step fails.
var wrapper = new LorleTor.LorleTor();
try
{
    wrapper.openSpectraMeter();
    wrapper.initialize();
    var pn = wrapper.getProductPN();
    // The pixel count comes from the product PN, and the Take(pixelCount) calls below trim the
    // wavelength and power arrays to it.
    var pixelCount = wrapper.GetCCDSize(pn);
    Console.WriteLine($"PN {pn}, SN {wrapper.getProductSN()}, {pixelCount} pixels");
    IrradianceService.InitAfterNewConnected(wrapper, true);

    // Invariant culture makes '.' the decimal separator on every locale. Malformed text throws
    // FormatException, which is caught below; an integer out of range throws OverflowException and
    // goes to the general handler instead.
    var integrationTime = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 10000;
    var angle = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 0f;
    userCfgService.Save("IrradianceAngle", angle);

    wrapper.getSpectrum(integrationTime);
    var raw = wrapper.ReadSpectrum().array.Select(x => (double)x).ToArray();
    var wavelength = wrapper.getWavelength().Take(pixelCount).ToArray();
    var power = wrapper.getdata1(raw, 0, true, true, true, 1).Take(pixelCount).ToArray();

    var peak = power.MaxIndex();
    // These lines pick a window of up to 21 pixels centred on the peak index and clipped at both
    // ends. With 2048 pixels, peak 5 gives from 0 and count 16, and peak 2040 gives from 2030 and
    // count 18.
    var from = Math.Max(0, peak - 10);
    var count = Math.Min(pixelCount, peak + 11) - from;
    var centroid = wrapper.CalcCentroid(
        wavelength.Skip(from).Take(count).Select(x => (double)x).ToArray(),
        power.Skip(from).Take(count).Select(x => (double)x).ToArray());
    var chroma = wrapper.getchroma(wavelength, power, pixelCount, 1);
    var irradiance = await irradianceService.CalcIrradiance(new IrradianceCalcParameter
    {
        Data = power.Select(x => (double)x).ToArray(),
        IntegrationTime = integrationTime,
        IntegrationTimeUnit = 1,
        Angle = userCfg.IrradianceAngle,
        AngleUnit = 0,
        IsShapeCorrect = userCfg.IrradianceShapeCorrect,
        DeviceSN = IrradianceService.DeviceSN
    });

    Console.WriteLine($"Peak {wavelength[peak]:F2} nm, centroid {centroid:F2} nm");
    Console.WriteLine($"Chromaticity x {chroma[0]:F4}, y {chroma[1]:F4}");
    // The irradiance result is indexed by the same pixel as the power peak.
    Console.WriteLine($"Irradiance at the peak {irradiance[peak]:F4}");
    return 0;
}
catch (FormatException)
{
    Console.WriteLine(localize.GetString(LocalizeConstant.INVALID_PARAMETER));
    return 1;
}
catch (Exception ex)
{
    logger.Error(ex);
    Console.WriteLine(localize.GetFormatString(LocalizeConstant.SYSTEM_EXCEPTION, ex));
    return 1;
}
finally
{
    // Runs after success and after either handler, so the close is attempted even when opening the
    // meter failed.
    wrapper.closeSpectraMeter();
}
