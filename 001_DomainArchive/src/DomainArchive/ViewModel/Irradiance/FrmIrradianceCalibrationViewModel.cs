/*
 * Plain data holder for a calibration measurement with its background, wavelengths, irradiance
 * values and integration time unit.
 */
namespace DomainArchive.ViewModel.Irradiance
{
    public class FrmIrradianceCalibrationViewModel
    {
        public int IntegrationTimeUnit { get; set; }

        public double[] Background { get; set; }

        public double[] Data { get; set; }

        public double[] Wavelength { get; set; }

        public double[] Irradiance { get; set; }
    }
}
