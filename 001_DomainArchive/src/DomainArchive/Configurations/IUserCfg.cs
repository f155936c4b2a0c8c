/*
 * Describes the user settings shared between UserCfgService, which writes them, and
 * IrradianceService, which reads the calibration folder from them. Most members are read-write,
 * but CfgFilePath, ShowIrradiance and IrradianceCalibrationPath are read-only through this
 * interface.
 */
namespace DomainArchive.Configurations
{
    public interface IUserCfg
    {
        int Language { get; set; }

        string SaveFilePrefix { get; set; }

        string SaveFileDelimit { get; set; }

        string SaveFileDate { get; set; }

        int SaveFileSequenceWidth { get; set; }

        int SaveFileSequence { get; set; }

        /// <summary>
        /// Path of the configuration file that UserCfgService reloads and rewrites on every save.
        /// </summary>
        string CfgFilePath { get; }

        bool ShowIrradiance { get; }

        /// <summary>
        /// Folder that IrradianceService reads standard.dat and the per-device coefficient files
        /// from.
        /// </summary>
        string IrradianceCalibrationPath { get; }

        bool IrradianceShapeCorrect { get; set; }

        float IrradianceAngle { get; set; }

        int IrradianceAngleUnit { get; set; }

        bool ExternalTrigger { get; set; }

        int ExternalTriggerStopType { get; set; }

        int ExternalTriggerStopAfter { get; set; }

        string ExternalTriggerStopTimeUnit { get; set; }

        int AcquireInterval { get; set; }

        bool IsTimeSerialAcquire { get; set; }

        int TimeSerialInitDelay { get; set; }

        string TimeSerialInitDelayUnit { get; set; }

        int TimeSerialDurationType { get; set; }

        int TimeSerialDurationTime { get; set; }

        string TimeSerialDurationTimeUnit { get; set; }

        int TimeSerialDurationAcquireCount { get; set; }

        int ConcernPointCount { get; set; }

        /// <summary>
        /// Five fixed wavelength slots, numbered 0 to 4.
        /// </summary>
        float ConcernPointWavelength0 { get; set; }

        float ConcernPointWavelength1 { get; set; }

        float ConcernPointWavelength2 { get; set; }

        float ConcernPointWavelength3 { get; set; }

        float ConcernPointWavelength4 { get; set; }
    }
}
