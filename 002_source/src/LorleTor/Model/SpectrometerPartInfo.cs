/*
 * Describes a detector pixel window; UsedPixelCount is inclusive, so StartPixel 10 and EndPixel 19
 * give 10, and Gain defaults to 1.
 */
namespace LorleTor.Model
{
    public class SpectrometerPartInfo
    {
        public int TotalPixelCount { get; set; }
        public int StartPixel { get; set; }
        public int EndPixel { get; set; }
        public int UsedPixelCount => EndPixel - StartPixel + 1;
		public float Gain { get; set; } = 1;
	}
}
