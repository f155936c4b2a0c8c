/*
 * Declares the managed side of a native spectrometer driver. PT50030dll maps each method to an
 * export of Driver.dll through P/Invoke, and the small constant classes hold field sizes, array
 * limits, error bits and validity flags used around those calls. The exports without a serial act
 * on a current meter held inside the native library, which switchSpectraMeters or setCurrentMeter
 * changes. The BySerial exports name their target with a serial string on every call. GetPN trims
 * a part-number string to 7, 8 or 9 characters.
 */
using System;
using System.Runtime.InteropServices;

namespace LorleTor
{
    /// <summary>
    /// Static, non-generic class, which is what lets GetPN be called with extension syntax on a
    /// LorleTor instance.
    /// </summary>
    public static class LorleTorExtention
    {
        /// <summary>
        /// Trims pn to a prefix whose length depends on whether the characters at indexes 7 and 8
        /// are the digit '0': 9 when both differ from '0', 8 when only index 7 does, and 7 when
        /// index 7 is '0'.
        /// </summary>
        public static string GetPN(this LorleTor wrapper, string pn)
        {
            // Null or empty input is handed back unchanged, so a caller passing null gets null
            // back.
            if (string.IsNullOrEmpty(pn))
                return pn;

            // Strings shorter than 8 have no index 7 to test and are returned whole; this guard
            // keeps pn[7] below in range.
            if (pn.Length < 8)
                return pn;

            // The length test comes first and && short-circuits, so an exactly 8-character string
            // never reads pn[8]; for example "ABCDEFG12X" has '1' and '2' at indexes 7 and 8 and
            // yields "ABCDEFG12".
            if (pn.Length > 8 && pn[7] != '0' && pn[8] != '0')
                return pn.Substring(0, 9);

            // Reached when index 7 is not '0' but index 8 is '0' or absent: "ABCDEFG10X" gives
            // "ABCDEFG1", and the 8-character "ABCDEFG1" comes back as itself.
            if (pn[7] != '0')
                return pn.Substring(0, 8);

            // Index 7 is '0', so only the first seven characters are kept whatever follows:
            // "ABCDEFG05" gives "ABCDEFG".
            return pn.Substring(0, 7);
        }
    }

    /// <summary>
    /// Holds window-message numbers built by adding an offset to the USER base.
    /// </summary>
    public class message
    {
        // message.h: Defines the message codes
        public const int USER = 0x00004000;
        /// <summary>
        /// Evaluates at compile time to 0x4000 + 700 = 16384 + 700 = 17084; as a const it is copied
        /// into each caller at build time, so a change to USER only reaches other assemblies once
        /// they are rebuilt.
        /// </summary>
        public const int WM_TEST = USER + 700;
    }

    /// <summary>
    /// Fixed limits named for the calibration-factor arrays and the spectrum buffer; being const
    /// they cannot change at run time, unlike MaxIntegrationTime below.
    /// </summary>
    public class PT50030struct
    {
        public const int MAX_LINEAR_FACTOR_NUM = 100;
        public const int MAX_WAVE_FACTOR_NUM = 30;
        /// <summary>
        /// Shape and dark limits share the value 5000, while the linear and wave limits are 100 and
        /// 30.
        /// </summary>
        public const int MAX_SHAPE_FACTOR_NUM = 5000;
        public const int MAX_DARK_FACTOR_NUM = 5000;
        /// <summary>
        /// 4096 is 2^12; an array created as new int[SPECTRUM_SIZE] has indexes 0 to 4095.
        /// </summary>
        public const int SPECTRUM_SIZE = 4096;

        /// <summary>
        /// A static field rather than a const, so it starts at 65535 and any code may overwrite it
        /// while running; it is separate from DeviceParameter.MaxIntegrationTime, which starts at
        /// 0.
        /// </summary>
        public static int MaxIntegrationTime = 65535;
    }
    /// <summary>
    /// Field lengths for the device information strings; the Byte[] get and set exports below pass
    /// only a pointer, so nothing in their signatures carries an array length across the call.
    /// </summary>
    public class PT50030INFSize
    {
        public const int PRODUCT_SIZE = 12;
        public const int PRODUCTDATE_SIZE = 8;
        /// <summary>
        /// PN_SIZE is 11, longer than the at most 9 characters GetPN keeps from a part number.
        /// </summary>
        public const int PN_SIZE = 11;
        public const int VER_SIZE = 12;
        public const int HVER_SIZE = 5;
        public const int SN_SIZE = 16;
        public const int TEMP_SIZE = 5;
        /// <summary>
        /// Pixel and gain fields are each given a size of 1.
        /// </summary>
        public const int PIXEL_SIZE = 1;
        public const int GAIN_SIZE = 1;
    }
    /// <summary>
    /// Status flags: each nonzero value from 0x01 to 0x20 is a single bit of its own, so several
    /// can be ORed together and tested with a mask such as (flags &amp; RLCFS_ERRORFLAG) != 0.
    /// </summary>
    public class ErrorFlag
    {
        /// <summary>
        /// Zero has no bit set, so success is tested by equality with 0, not by masking.
        /// </summary>
        public const int INIT_SUCCESS = 0x00;  // 初始化成功的标志位
        public const int THREAD_ERRORFLAG = 0x01; // 线程SWThreadProc返回失败的标志位
        public const int GAIT_ERRORFLAG = 0x02; // Gait函数类返回失败的标志
        /// <summary>
        /// The store, load, write and read config-file bits are 0x04, 0x08, 0x10 and 0x20 in that
        /// order.
        /// </summary>
        public const int RSCFS_ERRORFLAG = 0x04; // RamStoreConfigFile函数返回失败的标志
        public const int RLCFS_ERRORFLAG = 0x08; // RamLoadConfigFile函数返回失败的标志
        public const int RWCFS_ERRORFLAG = 0x10; // RamWriteConfigFile函数返回失败的标志
        public const int RDCFS_ERRORFLAG = 0x20; // RamReadConfigFile函数返回失败的标志

        /// <summary>
        /// 0x30 equals RWCFS_ERRORFLAG | RDCFS_ERRORFLAG (0x10 | 0x20), so it is not a bit of its
        /// own: a combined value of 0x30 reads the same whether it came from this constant or from
        /// those two bits together.
        /// </summary>
        public const int DEVICE_DISCONNECT_ERRORFLAG = 0x30; // 设备断开连接的标志
    }
    /// <summary>
    /// Two-state marker, 1 for valid spectrum data and 0 for invalid; any other value matches
    /// neither constant.
    /// </summary>
    public class SpectrumDataValidFlag
    {
        public const int SPECTRUMDATA_VALID = 0x01;
        public const int SPECTRUMDATA_INVALID = 0x00;
    }

    /// <summary>
    /// Internal class, since no access modifier is given; its static auto-property reads 0 until
    /// some code assigns it.
    /// </summary>
    class DeviceParameter
    {
        public static int MaxIntegrationTime { get; set; }
    }

    /// <summary>
    /// Internal holder of extern declarations only; each is bound to Driver.dll on its first call,
    /// so a missing library or export shows up as DllNotFoundException or
    /// EntryPointNotFoundException at that call rather than at startup.
    /// </summary>
    class PT50030dll
    {
        /// <summary>
        /// No CharSet or CallingConvention is given on any import here, so the defaults apply
        /// throughout: String arguments cross as ANSI strings, and bool or Boolean parameters and
        /// results marshal as 4-byte Win32 BOOL values.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern byte openSpectraMeter();	//Initial the control window after initialization
        [DllImport("Driver.dll")]
        public static extern byte findSpectraMeter();
        [DllImport("Driver.dll")]
        public static extern byte closeSpectraMeter();
        /// <summary>
        /// initialize returns Int32, while open, find and close return a byte; these results are
        /// handed to the caller unconverted.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern Int32 initialize();
        /// <summary>
        /// SetWnd and GetWnd pass a window handle as a bare IntPtr, so the handle is not tied to
        /// the lifetime of any managed object.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern byte SetWnd(IntPtr hWnd);//初始化main传递进来的句柄 
        [DllImport("Driver.dll")]
        public static extern IntPtr GetWnd();//得到main主窗口的句柄
        /// <summary>
        ///以外部触发模式的积分时间下，测量拉曼光谱
        /// </summary>
        /// <param name="integrationtimeMicros">积分时间=实际积分时间/外部触发
        /// 使用外部触发时积分时间*外触时间=实际积分时间
        ///按下开光按钮积分时间0毫秒-实际积分时间毫秒</param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern byte getSpectrumLaman(int integrationtimeMicros);
        /// <summary>
        /// 以外部触发模式下，关灯测量拉曼光谱
        /// </summary>
        /// <param name="integrationtimeMicros">积分时间=实际积分时间/外部触发</param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern byte getDarkLaman(int integrationtimeMicros);
        //获取扩展端口触发的光谱(lamda350用函数)
        /// <summary>
        /// 测量光谱（lamada350使用该函数）
        /// </summary>
        /// <param name="integrationtimeMicros">积分时间 单位毫秒</param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern byte getExtTrigSpectrum(int integrationtimeMicros);
        /// <summary>
        /// 测量光谱(活化800用函数)
        /// </summary>
        /// <param name="integrationtimeMicros">积分时间 单位微秒</param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern byte getSpectrum(int integrationtimeMicros);

        /// <summary>
        /// 测量暗光谱拟合数据
        /// </summary>
        /// <param name="integrationtimeMicros">积分时间 单位微秒</param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern bool getDarkSpectrum(int integrationtimeMicros);
        /// <summary>
        /// 读取全局的光谱数据
        /// </summary>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Spectrumsp ReadSpectrum();
        /// <summary>
        /// 读取光谱数据(未计算的原始数据)
        /// </summary>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Spectrumsp getSpectrumdata();

        /// <summary>
        /// startScan takes an integrationTime with no unit in its name; nearby exports differ,
        /// getExtTrigSpectrum being documented in milliseconds and getSpectrum in microseconds
        /// although both call the parameter integrationtimeMicros, so a unit cannot be inferred
        /// from the name here.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern bool startScan(int integrationTime);

        /// <summary>
        /// Takes no arguments and acts on whichever meter the calls without a serial currently
        /// target.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern byte ResetFirmware();
        /// <summary>
        /// 测量多次得到的光谱做平均
        /// </summary>
        /// <param name="num">平均次数</param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern byte setAverage(int num);

        /// <summary>
        /// Pixel accumulation is set from an Int32 but read back through a byte buffer, so the two
        /// sides do not share a type.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern byte setPixelAccumulation(int num);

        /// <summary>
        /// A byte[] is blittable, so the marshaller pins it and passes its address; bytes the
        /// native code writes during the call appear directly in the caller's array.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern byte readPixelAccumulation(Byte[] dataout);

        [DllImport("Driver.dll")]
        public static extern byte setGain(int gain);

        /// <summary>
        /// Like readPixelAccumulation, the gain is set as an int and read back into a
        /// caller-supplied byte buffer.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern byte readGain(Byte[] dataout);

        /// <summary>
        /// Returns void, so the caller receives no status from this call.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern void stopexttrig();

        [DllImport("Driver.dll")]
        public static extern int getpd();

        [DllImport("Driver.dll")]
        public static extern int getSpectrumDataReadyFlag();

        /// <summary>
        /// No EntryPoint is given, so the method name itself is looked up in the DLL; the capital C
        /// here and the lowercase c in clearSpectrumDataReadyFlagBySerial must each match their
        /// export exactly.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern byte ClearSpectrumDataReadyFlag();

        /// <summary>
        /// 设置积分时间
        /// </summary>
        /// <param name="timeMicros">积分时间 单位微秒</param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern byte setIntegrationTime(int timeMicros);
        /// <summary>
        /// 读取暗电流相关系数
        /// </summary>
        /// <param name="fdir"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern DarkFactorArraysp ReadDarkFactorFromFile(String fdir);
        /// <summary>
        /// 读取铱系数(谱形校正)
        /// </summary>
        /// <param name="fdir"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern FactorArraysp ReadShapeFactorFromFile(String fdir);
        /// <summary>
        /// 读取线性度系数
        /// </summary>
        /// <param name="fdir"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern FactorArraysp ReadLinearFactorFromFile(String fdir);
        /// <summary>
        /// 读取波长系数
        /// </summary>
        /// <param name="fdir"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern FactorArraysp ReadWaveFactorFromFile(String fdir);
        /// <summary>
        /// 将暗电流系数写入固件
        /// </summary>
        /// <param name="darkarraysp"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern byte writeDarkCoefficientsToSpectrometer(DarkFactorArraysp darkarraysp);
        /// <summary>
        /// 从固件读取暗电流系数
        /// </summary>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern DarkFactorArraysp readDarkCoefficientsFromSpectrometer();
        /// <summary>
        /// 将暗电流系数写入全局变量下原始数据被暗光谱减
        /// </summary>
        /// <param name="darkarraysp"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern void setDarkCorrectionCoefficient(DarkFactorArraysp darkarraysp);
        /// <summary>
        /// 从全局变量下获取暗电流系数
        /// </summary>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern DarkFactorArraysp getDarkCorrectionCoefficient();
        /// <summary>
        /// 将谱形系数写入设备
        /// </summary>
        /// <param name="shapearraysp"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern byte writeShapeCoefficientsToSpectrometer(FactorArraysp shapearraysp);
        /// <summary>
        /// 从设备中读取谱形系数
        /// </summary>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern FactorArraysp readShapeCoefficientsFromSpectrometer();
        /// <summary>
        /// 将谱形系数写入全局变量中
        /// </summary>
        /// <param name="shapearraysp"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern void setShapeCorrectionCoefficient(FactorArraysp shapearraysp);
        /// <summary>
        /// 从全局变量中获取谱形系数
        /// </summary>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern FactorArraysp getShapeCorrectionCoefficient();
        /// <summary>
        /// 将线性度系数写入设备
        /// </summary>
        /// <param name="lineararraysp"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern byte writeNonlinearityCoefficientsToSpectrometer(FactorArraysp lineararraysp);
        /// <summary>
        /// 从设备中读取线性度系数
        /// </summary>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern FactorArraysp readNonlinearityCoefficientsFromSpectrometer();
        /// <summary>
        /// 将线性度系数写入全局变量中
        /// </summary>
        /// <param name="lineararraysp"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern void setNonlinearityCorrectionCoefficient(FactorArraysp lineararraysp);
        /// <summary>
        /// 从全局变量中获取线性度系数
        /// </summary>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern FactorArraysp getNonlinearityCorrectionCoefficient();
        /// <summary>
        /// 将波长系数写入设备
        /// </summary>
        /// <param name="wavearraysp"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern byte writeWavelengthCoefficientsToSpectrometer(FactorArraysp wavearraysp);
        /// <summary>
        /// 从固件读取波长系数
        /// </summary>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern FactorArraysp readWavelengthCoefficientsFromSpectrometer();
        /// <summary>
        /// 将波长系数写入全局变量
        /// </summary>
        /// <param name="wavearraysp"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern void setWavelengthCorrectionCoefficient(FactorArraysp wavearraysp);
        /// <summary>
        /// 从全局变量中获取波长系数
        /// </summary>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern FactorArraysp getWavelengthCorrectionCoefficient();

        /// <summary>
        /// 得到实际的积分时间
        /// </summary>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Int32 getActualIntegrationTime();
        /// <summary>
        /// 最小积分时间
        /// </summary>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Int32 getIntegrationTimeBase();   //最小积分时间
        /// <summary>
        /// 积分时间的最小步长
        /// </summary>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Int32 getIntegrationTimeIncrement();
        /// <summary>
        /// 最大积分时间
        /// </summary>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Int32 getIntegrationTimeMaximum();
        /// <summary>
        /// 得到最小积分时间
        /// </summary>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Int32 getIntegrationTimeMinimum();
        /// <summary>
        /// 激光和光源控制：设置GPIO使能位，高低四位控制不同的亮度(可选)
        /// </summary>
        /// <param name="enabledata"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern byte setGPIOEnable(Int32 enabledata);
        /// <summary>
        /// 氙灯（则曼1000(可选)
        /// </summary>
        /// <param name="enable"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern byte setLAMPEnable(byte enable);
        /// <summary>
        /// 得到廠家名稱 only for PT50030
        /// </summary>
        /// <param name="dataout">廠家</param>
        /// <returns></returns> 
        [DllImport("Driver.dll")]
        public static extern byte getManufacturers(Byte[] dataout);
        /// <summary>
        /// For set calls the array is read through the pointer; only the address crosses, no
        /// length.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern byte setProductDate(Byte[] dataoin);
        /// <summary>
        /// This attribute binds to getProductDate declared after the doc comment, since attributes
        /// apply to the next member declaration.
        /// </summary>
        [DllImport("Driver.dll")]
        /// <summary>
        /// 得到生產日期 only for PT50030
        /// </summary>
        /// <param name="dataout"></param>
        /// <returns></returns>
        public static extern byte getProductDate(Byte[] dataout);
        /// <summary>
        /// 設置生產料號 only for PT50030
        /// </summary>
        /// <param name="dataoin"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern byte setProductPN(Byte[] dataoin);
        /// <summary>
        /// Fills the caller's buffer with the part number as bytes; turning it into a string, for
        /// example for GetPN, is left to the caller.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern byte getProductPN(Byte[] dataout);
        [DllImport("Driver.dll")]
        public static extern byte setHardwareVersion(Byte[] dataoin);
        /// <summary>
        /// The setter is named setHardwareVersion while the getter is getVersion; each binds to the
        /// export of exactly that name.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern byte getVersion(Byte[] dataout);
        [DllImport("Driver.dll")]
        public static extern byte setProductSN(Byte[] dataoin);
        /// <summary>
        /// Serial numbers, like part numbers, travel as raw byte buffers in both directions rather
        /// than as String.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern byte getProductSN(Byte[] dataout);
        /// <summary>
        /// Slit size and CCD frequency go in and come back as plain Int32 values, so no buffer is
        /// involved.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern byte setSlitSize(Int32 slitsize);
        [DllImport("Driver.dll")]
        public static extern Int32 getSlitSize();
        [DllImport("Driver.dll")]
        public static extern byte setCCDFrequency(Int32 frequency);
        [DllImport("Driver.dll")]
        public static extern Int32 getCCDFrequency();

        /// <summary>
        /// Temperatures come back through caller-supplied byte buffers; getCCDTecTemperature
        /// returns a byte status while getCaseTEMP returns a BOOL, so their results are tested
        /// differently.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern byte getCCDTecTemperature(Byte[] dataout);
        [DllImport("Driver.dll")]
        public static extern bool getCaseTEMP(Byte[] dataout);

        //得到电路板的温度 (only for PT50030)
        [DllImport("Driver.dll")]
        public static extern byte getCircuitboardTemperature(Byte[] dataout);
        /// <summary>
        /// The TEC temperature is set as an Int32 but read through a byte buffer, so the two
        /// directions do not share a representation.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern byte setCCDTecTemperature(Int32 CCD_Temp);

        /// <summary>
        /// Laser power is passed as an Int32 with no unit in the name.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern byte setLDPower(Int32 LD_Power);
        //讀取角度 only for PT50030
        [DllImport("Driver.dll")]
        public static extern byte readAngle(Byte[] dataout);

        /// <summary>
        /// Takes a single Byte, so a caller converting a larger int has to cast, and an unchecked
        /// cast keeps only the low 8 bits (300 becomes 44).
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern byte setXianDeng(Byte VoltageValue);//氙灯频率(活化800)
        /// <summary>
        /// The blank line between this attribute and setDelayLDTime does not matter; the attribute
        /// still applies to that method.
        /// </summary>
        [DllImport("Driver.dll")]

        public static extern byte setDelayLDTime(Int32 timeMicros);//設置延迟開激光時間

        /// <summary>
        /// Model number is sent alone here, while SetDeviceProperty below sends it together with
        /// the part number and maximum integration time.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern byte setModelNum(Int32 modelNum);

        /// <summary>
        /// Sends pn as an ANSI string together with the model number and maximum integration time
        /// in one call, and returns a BOOL.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern bool SetDeviceProperty(String pn, Int32 modelNum, Int32 maximumIntegration);

       
        //测量光谱，离散点恒流，没有信号采集
        [DllImport("Driver.dll")]
        public static extern byte getSpectrumTurnOffLamp(Int32 integrationtimeMicros);

        /// <summary>
        /// ref passes the caller's variable by address so native code can fill it in place, and C#
        /// requires that variable to be assigned before the call.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern void findSpectraMeters(ref spectrum_device_info device_info);  

        /* 按物理序列断对光谱仪进行切换，是切换driver里面进行操作的终端的
        只会切换功能函数里面不带By Serial的函数，即以前的函数目前还是保留，新增的函数不会被切换。
        输入数据：serial（物理端序列）
       返回数据true表示成功切换。*/
        [DllImport("Driver.dll")]
        public static extern bool switchSpectraMeters(String serail);//切换到那台光谱仪的函数

        /// <summary>
        /// Takes the serial as an ANSI string and returns a BOOL.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern bool findSpectraMeterBySerial(String serial);

        /// <summary>
        /// Voltage is a single byte, so 255 is the largest value that can be passed.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern bool setXenonLampVoltage(byte voltage);

        /// <summary>
        /// Delay is an Int32 with no unit in the name.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern bool setXenonLampDelay(Int32 delay);

        /// <summary>
        /// Returns a plain int; getAttributeBySerial is the serial form.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern int getAttribute();

        /// <summary>
        /// Returns a raw native pointer, not a managed array, and no length is part of the
        /// signature; reading the result needs Marshal.Copy with a count the caller already knows.
        /// The Int32[] input is pinned for the call, and the three flags cross as 4-byte BOOLs.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern IntPtr dataProcess(Int32[] original_data, int smoothLevel, bool deductDark, bool nonlinearCorrect, bool waveShapeCorret);

        /// <summary>
        /// 关闭所有光谱仪
        /// </summary>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Boolean closeAllSpectroMeter();

        /// <summary>
        /// 关闭单个光谱仪
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Boolean closeSpectroMeterBySerial(String serial);

        /// <summary>
        /// 打开所有光谱仪
        /// </summary>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Boolean openAllSpectroMeter();

        /// <summary>
        /// 打开单个光谱仪
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Boolean openSpectroMeterBySerial(String serial);

        /// <summary>
        /// 将传入参数的光谱仪通讯初始化（可选函数,若不更改,则缺省为0）
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Int32 initializeBySerial(String serial);

        /// <summary>
        /// 将所有光谱仪通讯初始化（）（可选函数,若不更改,则缺省为0）
        /// </summary>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Int32 initializeAll();

        /// <summary>
        /// 返回产品料号
        /// </summary>
        /// <param name="serial"></param>
        /// <param name="dataout"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Boolean getProductPNBySerial(String serial, Byte[] dataout);

        /// <summary>
        /// 返回产品序列号
        /// </summary>
        /// <param name="serial"></param>
        /// <param name="dataout"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Boolean getProductSNBySerial(String serial, Byte[] dataout);
        /// <summary>
        /// 获取积分时间
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Int32 getActualIntegrationTimeBySerial(String serial);//stm32获得积分时间

        /// <summary>
        /// Maximum and minimum integration times come from separate calls, each naming the serial
        /// again.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern Int32 getIntegrationTimeMaximumBySerial(String serial);

        [DllImport("Driver.dll")]
        public static extern Int32 getIntegrationTimeMinimumBySerial(String serial);

        /// <summary>
        /// Returns a raw pointer with no length, as dataProcess does, so the wavelengths must be
        /// copied out with a count known to the caller.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern IntPtr getWavelengthBySerial(String serial);

        /// <summary>
        /// Takes enable bits as an Int32 and reports success as a BOOL, unlike the byte result of
        /// setGPIOEnable.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern Boolean setGPIOEnableBySerial(String serial, Int32 enabledata);

        /// <summary>
        /// Boolean result, whereas setIntegrationTime without a serial returns a byte.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern Boolean setIntegrationTimeBySerial(String serial, int timeMicros);
        /// <summary>
        /// 设置开灯时积分时间
        /// </summary>
        /// <param name="serial"></param>
        /// <param name="integrationtimeMicros"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Boolean getSpectrumBySerial(String serial, int integrationtimeMicros);//测量光谱，开灯，可采集处理数据

        /// <summary>
        /// 设置关灯时积分时间
        /// </summary>
        /// <param name="serial"></param>
        /// <param name="integrationtimeMicros"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Boolean getDarkSpectrumBySerial(String serial, int integrationtimeMicros);//测量光谱，离散点恒流，没有信号采集

        /// <summary>
        /// 获取光谱数据
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Spectrumsp readSpectrumBySerial(String serial);//读取全局数据

        /// <summary>
        /// 获取光谱是否准备好重新测量
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Int32 getSpectrumDataReadyFlagBySerial(String serial);//读取全局标识的光谱是否能重新采集测量

        /// <summary>
        /// Returns Int32 like getAttribute, but for the meter named by serial rather than the
        /// current one.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern Int32 getAttributeBySerial(String serial);//获得光谱仪属性(全局),光谱仪是否可以连接 为0 表示可以连接 -1表示不可以连接， 可用于上层UI界面得到光谱仪的连接状态、

        /// <summary>
        /// Lowercase c, unlike ClearSpectrumDataReadyFlag; each name must match its export exactly.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern Boolean clearSpectrumDataReadyFlagBySerial(String serial);
        /// <summary>
        /// 设置平均次数
        /// </summary>
        /// <param name="serial"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Boolean setAverageBySerial(String serial, Int32 num);
        /// <summary>
        /// 最终获取光谱数据
        /// </summary>
        /// <param name="serial"></param>
        /// <param name="original_data"></param>
        /// <param name="smoothLevel"></param>
        /// <param name="deductDark"></param>
        /// <param name="nonlinearCorrect"></param>
        /// <param name="waveShapeCorret"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern  IntPtr dataProcessBySerial(String serial, Int32[] original_data, int smoothLevel, bool deductDark, bool nonlinearCorrect, bool waveShapeCorret);//最终返回的平滑后的数据
        /// <summary>
        /// 設置TEC制冷
        /// </summary>
        /// <param name="serial"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Boolean setCCDTecTEMPBySerial(String serial, Int32 num);
        /// <summary>
        /// 讀取TEC制冷
        /// </summary>
        /// <param name="serial"></param>
        /// <param name="dataout"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Boolean getCCDTecTEMPBySerial(String serial, Byte[] dataout);

        /// <summary>
        /// Returns Boolean where writeWavelengthCoefficientsToSpectrometer without a serial returns
        /// a byte.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern Boolean writeWavelengthCoefficientsToSpectrometerBySerial(String serial, FactorArraysp wavearraysp);
        /// <summary>
        /// Start and end are separate calls with the serial repeated; setUsedPixel below sets both
        /// in one call for the current meter.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern Int32 getUsedPixelStartBySerial(String serial);
        [DllImport("Driver.dll")]
        public static extern Int32 getUsedPixelEndBySerial(String serial);
        /// <summary>
        /// 獲取光譜
        /// </summary>
        /// <param name="serial"></param>
        /// <param name="integrationTime"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern Boolean getExtTrigSpectrumBySerial(String serial, Int32 integrationTime);
        /// <summary>
        /// Returns void, so stopping gives the caller no status.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern void stopExtTrigBySerial(String serial);

        /// <summary>
        /// Same buffer pattern as getCaseTEMP, with the serial naming the meter.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern Boolean getCaseTEMPBySerial(String serial, Byte[] dataout);

        /// <summary>
        /// 電流光譜用函數
        /// 原始光谱减掉暗光谱（背景光谱）得到去除背景光谱的光谱
        /// </summary>
        /// <param name="original"></param>
        /// <param name="darkFactorStru"></param>
        /// <param name="original_dark"></param>
        /// <param name="integrationtime">積分時間  微秒</param>
        [DllImport("Driver.dll")]
        public static extern void deductDark(Int32[] original, DarkFactorArraysp darkFactorStru, Int32[] original_dark, Int32 integrationtime);

        #region 水质分析函数

        /// <summary>
        /// 用于知道返回光谱仪所使用的协议
        /// </summary>
        /// <returns>返回433 表示modbus</returns>
        [DllImport("Driver.dll")]
        public static extern Int32 getModbusInfo();

        /// <summary>
        /// Water-analysis integration time is read and written as an Int32; the setter reports
        /// success as a BOOL.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern Int32 getIntegrationTimeWaterAnalysis();

        [DllImport("Driver.dll")]
        public static extern bool setIntegrationTimeWaterAnalysis(Int32 value);

        /// <summary>
        /// Average count has its own getter and setter, separate from setAverage and
        /// setAverageBySerial.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern Int32 getAverageTimeWaterAnalysis();//获得平均次数

        [DllImport("Driver.dll")]
        public static extern bool setAverageTimeWaterAnalysis(Int32 value);//设置平均次数

        /// <summary>
        /// The getter passes only the buffer, while setTracePointWaterAnalysis passes a length too,
        /// so on read the caller's array size is not sent across.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern bool getTracePointWaterAnalysis(Byte[] pValue);

        [DllImport("Driver.dll")]
        public static extern bool setTracePointWaterAnalysis(Byte[] pValue, Int32 length);

        /// <summary>
        /// These getters act on the current meter; getUsedPixelStartBySerial and
        /// getUsedPixelEndBySerial are the serial forms.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern Int32 getUsedPixelStart();

        [DllImport("Driver.dll")]
        public static extern Int32 getUsedPixelEnd();

        /// <summary>
        /// Sets start and end together in one call.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern bool setUsedPixel(Int32 start, Int32 end);

        /// <summary>
        /// Both amplifier calls pass the array with an explicit length, which is the only bound the
        /// native side receives.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern bool setPixelAmplifier(Byte[] pValue, Int32 length);

        [DllImport("Driver.dll")]
        public static extern bool getPixelAmplifier(Byte[] pValue, Int32 length);

        /// <summary>
        /// 用于多通道切换光谱仪
        /// </summary>
        /// <param name="meterIndex"></param>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern bool setCurrentMeter(byte meterIndex);

        /// <summary>
        /// 切换光谱仪后调用该函数刷新参数
        /// </summary>
        /// <returns></returns>
        [DllImport("Driver.dll")]
        public static extern bool refreshAfterCurrentMeterChange();

        /// <summary>
        /// Count, read and write of the sub-spectrometer configuration all go through a byte buffer
        /// plus a length.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern bool getSubSpectrometerCount(Byte[] pValue, Int32 length);

        [DllImport("Driver.dll")]
        public static extern bool getSubSpectrometerCfg(Byte[] pValue, Int32 length);

        [DllImport("Driver.dll")]
        public static extern bool setSubSpectrometerCfg(Byte[] pValue, Int32 length);

        /// <summary>
        /// The frequency is returned directly as a byte rather than through a buffer.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern byte getXenonFrequency();

        /// <summary>
        /// Takes the frequency as a single byte, so the same 0 to 255 range that getXenonFrequency
        /// returns, and reports success as a BOOL.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern bool setXenonFrequency(byte frequency);

        /// <summary>
        /// count travels separately from the array, which crosses as a bare pointer; keeping count
        /// within data.Length is the caller's precondition.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern bool readCustomData(Byte[] data, Int32 count);//读取注料软件自定义数据

        /// <summary>
        /// Same rule as readCustomData: the array crosses as a bare pointer, so count must stay
        /// within data.Length.
        /// </summary>
        [DllImport("Driver.dll")]
        public static extern bool writeCustomData(Byte[] data, Int32 count);//写入注料软件自定义数据
        #endregion

    }
}
