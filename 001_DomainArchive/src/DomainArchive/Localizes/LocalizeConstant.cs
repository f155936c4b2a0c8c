namespace DomainArchive.Localizes
{
    /// <summary>
    /// Each value equals its constant's name and is passed to ILocalize as a lookup key. The
    /// string, not the C# name, has to match the provider's resources, so changing a value without
    /// changing the resource makes that lookup miss. DEVICE_STATE alone ends with an underscore
    /// because it works as a prefix for GetString(name, int): GetString(DEVICE_STATE, 3) looks up
    /// "DEVICE_STATE_3". IrradianceService builds its failure messages and AlterException texts
    /// from several of these keys.
    /// </summary>
    public static class LocalizeConstant
    {
        /// <summary>
        /// 标题-Y坐标
        /// </summary>
        public const string IRRADIANCE_UNIT_Y_TITLE = "IRRADIANCE_UNIT_Y_TITLE";

        /// <summary>
        /// 标题-X坐标
        /// </summary>
        public const string IRRADIANCE_UNIT_X_TITLE = "IRRADIANCE_UNIT_X_TITLE";

        /// <summary>
        /// 标题-Y坐标
        /// </summary>
        public const string SPECTRUM_UNIT_Y_TITLE = "SPECTRUM_UNIT_Y_TITLE";

        /// <summary>
        /// 暂未连接设备
        /// </summary>
        public const string DEVICE_DISCONNECTED = "DEVICE_DISCONNECTED";

        /// <summary>
        /// 设备状态
        /// </summary>
        public const string DEVICE_STATE = "DEVICE_STATE_";

        /// <summary>
        /// 取消光谱采集
        /// </summary>
        public const string ACQUIRE_CANCEL = "ACQUIRE_CANCEL";

        /// <summary>
        /// 系统异常
        /// </summary>
        public const string SYSTEM_EXCEPTION = "SYSTEM_EXCEPTION";

        /// <summary>
        /// 信息
        /// </summary>
        public const string INFO = "INFO";

        /// <summary>
        /// Shape校正数据不存在
        /// </summary>
        public const string IRRADIANCE_SHAPE_CALIBRATION_NOT_FOUND = "IRRADIANCE_SHAPE_CALIBRATION_NOT_FOUND";

        /// <summary>
        /// 标准光源数据，未配置内部路径
        /// </summary>
        public const string IRRADIANCE_STANDARD_NOT_FOUND = "IRRADIANCE_STANDARD_NOT_FOUND";

        /// <summary>
        /// 标准光源波长范围不足以校正当前光谱数据
        /// </summary>
        public const string IRRADIANCE_CALIBRATION_WAVELENGTH_EXCEED = "IRRADIANCE_CALIBRATION_WAVELENGTH_EXCEED";

        /// <summary>
        /// 确认保存
        /// </summary>
        public const string CONFIRM_SAVE_TITLE = "CONFIRM_SAVE_TITLE";

        /// <summary>
        /// 新设备SN码对应配置数据已存在，是否覆盖
        /// </summary>
        public const string CONFIRM_SAVE_CONTENT = "CONFIRM_SAVE_CONTENT";

        /// <summary>
        /// 操作成功
        /// </summary>
        public const string OPERATE_SUCCESS = "OPERATE_SUCCESS";

        /// <summary>
        /// Spectrum Backgroud为空
        /// </summary>
        public const string IRRADIANCE_BACKGROUND_SPECTRUM_NULL = "IRRADIANCE_BACKGROUND_SPECTRUM_NULL";

        /// <summary>
        /// Shape校正参数
        /// </summary>
        public const string IRRADIANCE_CALIBRATION_NOT_FOUND = "IRRADIANCE_CALIBRATION_NOT_FOUND";

        /// <summary>
        /// 未选择文件
        /// </summary>
        public const string FILE_PATH_EMPTY = "FILE_PATH_EMPTY";

        /// <summary>
        /// 文件不存在
        /// </summary>
        public const string FILE_NO_EXIST = "FILE_NO_EXIST";

        /// <summary>
        /// 文件夹不存在
        /// </summary>
        public const string FOLDER_NO_EXIST = "FOLDER_NO_EXIST";

        /// <summary>
        /// 导入的文件格式错误，不适用于该设备
        /// </summary>
        public const string IRRADIANCE_INVALID_CALIBRATION_COEFF = "IRRADIANCE_INVALID_CALIBRATION_COEFF";

        /// <summary>
        /// 无效参数
        /// </summary>
        public const string INVALID_PARAMETER = "INVALID_PARAMETER";
    }

}
