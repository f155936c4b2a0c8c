/*
 * Plain data holder for a background measurement with its samples, averaging count, integration
 * time, correction flags and pixel count.
 */
namespace DomainArchive.ViewModel.Irradiance
{
    public class FrmIrradianceBackgrondViewModel
    {
        public double[] Data { get; set; }

        public int Average { get; set; }

        public int IntegrationTime { get; set; }

        public bool IsWaveShapeCorrect { get; set; }

        public bool IsNonlinearCorrect { get; set; }

        public int PixelCount { get; set; }
    }
}
