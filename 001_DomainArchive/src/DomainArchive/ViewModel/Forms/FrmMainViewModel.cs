/*
 * Holds main-form state: an end time and a count for time-series acquisition, and five
 * concern-point pixel slots.
 */
using System;

namespace DomainArchive.ViewModel.Forms
{
    public class FrmMainViewModel
    {
        public DateTime TimeSerialAcquireEnd { get; set; }

        public int TimeSerialAcquireCount { get; set; }

        public int ConcernPointPixel0 { get; set; }

        public int ConcernPointPixel1 { get; set; }

        public int ConcernPointPixel2 { get; set; }

        public int ConcernPointPixel3 { get; set; }

        public int ConcernPointPixel4 { get; set; }
    }
}
