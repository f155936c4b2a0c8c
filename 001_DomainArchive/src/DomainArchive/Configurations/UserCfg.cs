/*
 * In-memory user settings that UserCfgService changes by reflection and mirrors into the
 * configuration file. Unlike the interface, every property here has a setter, including
 * CfgFilePath, ShowIrradiance and IrradianceCalibrationPath.
 */
using System;
using System.IO;

namespace DomainArchive.Configurations
{
    public class UserCfg : IUserCfg
    {
        public int Language { get; set; }

        public string SaveFilePrefix { get; set; }

        public string SaveFileDelimit { get; set; }

        public string SaveFileDate { get; set; }

        public int SaveFileSequence { get; set; }

        public int SaveFileSequenceWidth { get; set; }

        public string CfgFilePath { get; set; }

        public bool ShowIrradiance { get; set; }

        /// <summary>
        /// Defaults to a folder under the application base directory. IrradianceService writes
        /// per-device coefficient files here and reads them and standard.dat back from it.
        /// </summary>
        public string IrradianceCalibrationPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Resource/data/irradiance/shape_correct");

        public bool IrradianceShapeCorrect { get; set; }

        public float IrradianceAngle { get; set; }

        public int IrradianceAngleUnit { get; set; }

        public bool ExternalTrigger { get; set; }

        public int ExternalTriggerStopType { get; set; }

        public int ExternalTriggerStopAfter { get; set; }

        public string ExternalTriggerStopTimeUnit { get; set; }

        public int AcquireInterval { get; set; }

        public bool IsTimeSerialAcquire { get; set; }

        /// <summary>
        /// Time-series defaults are a 500 ms delay, a 500 ms duration and 10 acquisitions. Other
        /// numbers start at zero and other strings at null.
        /// </summary>
        public int TimeSerialInitDelay { get; set; } = 500;

        public string TimeSerialInitDelayUnit { get; set; } = "ms";

        public int TimeSerialDurationType { get; set; }

        public int TimeSerialDurationTime { get; set; } = 500;

        public string TimeSerialDurationTimeUnit { get; set; } = "ms";

        public int TimeSerialDurationAcquireCount { get; set; } = 10;

        public int ConcernPointCount { get; set; }

        public float ConcernPointWavelength0 { get; set; }

        public float ConcernPointWavelength1 { get; set; }

        public float ConcernPointWavelength2 { get; set; }

        public float ConcernPointWavelength3 { get; set; }

        public float ConcernPointWavelength4 { get; set; }
    }
}
