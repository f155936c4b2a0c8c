/*
 * Wraps a native spectrometer interface (the PT50030dll calls) and a processing library (spdll) in
 * one class. It covers opening, closing and setting up the device, acquiring frames, moving
 * calibration coefficients in and out, and turning raw counts into corrected spectra. The
 * calibration coefficient sets, the dark-subtraction and nonlinearity flags, the last integration
 * time and several result buffers are static. Every instance therefore shares them, and a later
 * call overwrites what an earlier one returned. A typical sequence is open, initialize (which
 * loads coefficients and device limits), acquire a frame at an integration time, read it, then run
 * a processing path that subtracts dark using that recorded time. Methods ending in BySerial
 * address one of several devices by serial string and do not touch the static state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LorleTor.Services;

namespace LorleTor
{
    public class LorleTor
    {
        /// <summary>
        /// Shared frame object returned by ReadSpectrum() and getSpectrumdata. Both refill its
        /// array in place, so a caller holding an earlier result sees it change on the next read.
        /// Its array is allocated in the constructor.
        /// </summary>
        static Spectrum spectrum_data = new Spectrum();
        /// <summary>
        /// Filled by getWavelength and getWavelength2 and returned directly, so callers get this
        /// one shared array, not a copy.
        /// </summary>
        static float[] wavelengtharray = new float[PT50030struct.SPECTRUM_SIZE];
        /// <summary>
        /// Output buffer of getdata1, getdata2 and getPower, returned by reference; each of those
        /// calls overwrites the previous result.
        /// </summary>
        static float[] g_powerarray = new float[PT50030struct.SPECTRUM_SIZE];
        /// <summary>
        /// Working and output buffer of getFilterData and getdata, and an intermediate buffer of
        /// getdata2; it is also returned by reference.
        /// </summary>
        static float[] denoised_data = new float[PT50030struct.SPECTRUM_SIZE];
        /// <summary>
        /// Per-instance integer copy of the input, used by getdata1 and getdata2 both before dark
        /// subtraction and again before smoothing.
        /// </summary>
        private int[] data1 = new int[PT50030struct.SPECTRUM_SIZE];
        /// <summary>
        /// Receives the dark-subtracted counts in getdata1 and getdata2.
        /// </summary>
        private int[] original_dark1 = new int[PT50030struct.SPECTRUM_SIZE];
        private float[] linear_power1 = new float[PT50030struct.SPECTRUM_SIZE];
        private float[] linerdata1 = new float[PT50030struct.SPECTRUM_SIZE];
        /// <summary>
        /// Dark coefficient pairs used by every dark subtraction in this class. They are loaded
        /// from the native layer by the constructor, initialize and ReloadFactorArray.
        /// </summary>
        static DarkFactorArraysp darkfactorarraysp = new DarkFactorArraysp();
        /// <summary>
        /// Nonlinearity coefficients, reassigned by the constructor, initialize and
        /// setNonlinearityCorrectionCoefficient, and handed to spdll by setlinearpowerarray.
        /// </summary>
        static FactorArraysp linearfactorarraysp = new FactorArraysp();
        /// <summary>
        /// Shape coefficients passed to spdll.shapeCalibration in the getdata1, getdata2 and
        /// getPower paths; only the constructor and initialize reassign this field.
        /// </summary>
        static FactorArraysp shapefactorarraysp = new FactorArraysp();
        /// <summary>
        /// Wavelength coefficients, loaded alongside the others. getWavelength and getWavelength2
        /// fetch their own fresh copy rather than reading this field.
        /// </summary>
        static FactorArraysp wavefactorarraysp = new FactorArraysp();
        /// <summary>
        /// Read only by getPower. It is toggled by setdeductdarkstatus and forced back to true
        /// whenever a new instance is constructed.
        /// </summary>
        static bool g_bdeductdarkstate = true;
        static bool g_bnonlinearcorrectstate = true;
        /// <summary>
        /// Last integration time handed to an acquisition call or accepted by setIntegrationTime;
        /// dark subtraction uses it, so the frame being processed should come from the most recent
        /// acquisition. initialize seeds it from the device's actual time.
        /// </summary>
        static int g_integrationTime;

        /// <summary>
        /// Allocates the shared frame array and reloads all four coefficient sets from the native
        /// layer into the static fields. Because the flags are static, constructing a second
        /// instance also resets both correction flags for the first.
        /// </summary>
        public LorleTor()
        {
            spectrum_data.array = new int[PT50030struct.SPECTRUM_SIZE];
            darkfactorarraysp = PT50030dll.getDarkCorrectionCoefficient();
            shapefactorarraysp = PT50030dll.getShapeCorrectionCoefficient();
            linearfactorarraysp = PT50030dll.getNonlinearityCorrectionCoefficient();
            wavefactorarraysp = PT50030dll.getWavelengthCorrectionCoefficient();
            g_bdeductdarkstate = true;
            g_bnonlinearcorrectstate = true;
        }

        public int State { get; set; }

        /// <summary>
        /// Controls only getPower; getdata, getdata1, getdata2 and dataProcess take their own flag
        /// argument.
        /// </summary>
        public void setdeductdarkstatus(bool deductdarkstate)
        {
            g_bdeductdarkstate = deductdarkstate;
        }

        public void setnonlinearcorrectstatus(bool nonlinearcorrectstate)
        {
            g_bnonlinearcorrectstate = nonlinearcorrectstate;
        }
        /// <summary>
        /// Maps a nonzero native result to true and zero to false; the other byte- or int-returning
        /// wrappers below use the same mapping.
        /// </summary>
        public bool openSpectraMeter()            //Open the SpectraMeter, must be execute at first
        {
            if (PT50030dll.openSpectraMeter() != 0)
                return true;
            else
                return false;
        }

        public bool findSpectraMeter()
        {
            if (PT50030dll.findSpectraMeter() != 0)
                return true;
            else
                return false;
        }

        public bool closeSpectraMeter()           //Close the SpectraMeter, must be execute at last
        {
            if (PT50030dll.closeSpectraMeter() != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The order matters. The native initialize must run before the coefficients are re-read,
        /// InitilizeDeviceParm needs the device's PN, maximum time and attribute, and
        /// setlinearpowerarray must see the freshly loaded nonlinearity coefficients. The native
        /// result code is returned unchanged, whatever the later steps do.
        /// </summary>
        public int initialize()               //Initialize the parameter of SpectraMeter, must be execute at first
        {
            int debinfo = PT50030dll.initialize();
            darkfactorarraysp = PT50030dll.getDarkCorrectionCoefficient();
            shapefactorarraysp = PT50030dll.getShapeCorrectionCoefficient();
            linearfactorarraysp = PT50030dll.getNonlinearityCorrectionCoefficient();
            wavefactorarraysp = PT50030dll.getWavelengthCorrectionCoefficient();
            // Seeds the recorded integration time, so dark subtraction has a value before any
            // acquisition call sets one.
            g_integrationTime = PT50030dll.getActualIntegrationTime();
            
            InitilizeDeviceParm();
            setlinearpowerarray();

            return debinfo;
        }

        public bool SetWnd(IntPtr hWnd)
        {
           if (PT50030dll.SetWnd(hWnd) != 0)
                return true;
            else
                return false;
        }
        public IntPtr GetWnd()
        {
            IntPtr hWnd = PT50030dll.GetWnd();
            return hWnd;
        }

        private bool setCCDFrequency(int frequency)     //Set the CCDFrequency of the SpectraMeter
        {
            if (PT50030dll.setCCDFrequency(frequency) != 0)
                return true;
            else
                return false;
        }

        public int getCCDFrequency()           //Read out the CCDFrequency of the SpectraMeter
        {
            return PT50030dll.getCCDFrequency();
        }

        /// <summary>
        /// The integration time is recorded whether or not the native call succeeds; getDarkLaman
        /// below does the same.
        /// </summary>
        public bool getSpectrumLaman(int integrationtime)	//used by laman
        {
            byte debinfo = PT50030dll.getSpectrumLaman(integrationtime);
            g_integrationTime = integrationtime;
            if (debinfo != 0)
                return true;
            else
                return false;
        }

        public bool getDarkLaman(int integrationtime)	//used by laman
        {
            byte debinfo = PT50030dll.getDarkLaman(integrationtime);
            g_integrationTime = integrationtime;
            if (debinfo != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The upper limit is DeviceParameter.MaxIntegrationTime, which InitilizeDeviceParm sets
        /// during initialize; there is no lower-bound check here. The time is recorded even when
        /// the acquisition reports failure.
        /// </summary>
        public bool getSpectrum(int integrationtime)     //Acquisite a frame of spectrum for calculating
        {
            if (integrationtime > DeviceParameter.MaxIntegrationTime)
            {
                throw new ArgumentException($"Integration time:{integrationtime} great than {DeviceParameter.MaxIntegrationTime}.");
            }

            byte debinfo = PT50030dll.getSpectrum(integrationtime);
            g_integrationTime = integrationtime;

            if (debinfo != 0)
                return true;
            else
                return false;
        }

        public bool getDarkSpectrum(int integrationtime)  //Acquisite a frame of dark spectrum for calculating
        {
            // The native bool is returned as is, and the integration time is recorded regardless
            // of it.
            bool debinfo = PT50030dll.getDarkSpectrum(integrationtime);
            g_integrationTime = integrationtime;
            return debinfo;
        }

        /// <summary>
        /// Copies the native frame element by element into the shared spectrum_data and returns
        /// that shared object, so two calls return the same reference holding only the latest data.
        /// </summary>
        public Spectrum ReadSpectrum()            //Get the spectrum data
        {
            Spectrumsp spectrumspinfo = PT50030dll.ReadSpectrum();	
            spectrum_data.valid_flag = spectrumspinfo.valid_flag;
            unsafe
            {
                for (int i = 0; i < PT50030struct.SPECTRUM_SIZE; i++)
                {
                    spectrum_data.array[i] = spectrumspinfo.array[i];
                }
            }
            return spectrum_data;
        }

        /// <summary>
        /// Unlike the overload above, this returns a newly allocated array on each call and reports
        /// the validity flag through the ref parameter, so results from successive calls stay
        /// independent.
        /// </summary>
        public int[] ReadSpectrum(ref int data_valid_flag)            //Get the spectrum data
        {
            int[] array = new int[PT50030struct.SPECTRUM_SIZE];
            Spectrumsp spectrumspinfo = PT50030dll.ReadSpectrum();
            data_valid_flag = spectrumspinfo.valid_flag;
            unsafe
            {
                for (int i = 0; i < PT50030struct.SPECTRUM_SIZE; i++)
                {
                    array[i] = spectrumspinfo.array[i];
                }
            }
            return array;
        }

        /// <summary>
        /// Performs the same copy into the shared spectrum_data as ReadSpectrum(), but takes the
        /// frame from the native getSpectrumdata call.
        /// </summary>
        public Spectrum getSpectrumdata()
        {
            Spectrumsp spectrumspinfo = PT50030dll.getSpectrumdata();
            spectrum_data.valid_flag = spectrumspinfo.valid_flag;
            unsafe
            {
                for (int i = 0; i < PT50030struct.SPECTRUM_SIZE; i++)
                {
                    spectrum_data.array[i] = spectrumspinfo.array[i];
                }
            }
            return spectrum_data;
        }

        public bool startScan(int integrationTime)
        {
            return PT50030dll.startScan(integrationTime);
        }

        /// <summary>
        /// Records the integration time like the other acquisition calls, whatever the outcome.
        /// </summary>
        public bool getExtTrigSpectrum(int integrationtime)
        {
            byte retValue = PT50030dll.getExtTrigSpectrum(integrationtime);
            g_integrationTime = integrationtime;
            if (retValue != 0)
                return true;
            else
                return false;
        }
        public void stopexttrig()
        {
            PT50030dll.stopexttrig();
        }

        public bool setAverage(int num)         //Set the number of spectrums to average
        {
            if (PT50030dll.setAverage(num) != 0)
                return true;
            else
                return false;
        }

        public bool setPixelAccumulation(int num)    //Set the number of pixels to bin
        {
            if (PT50030dll.setPixelAccumulation(num) != 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Only the first byte of the PIXEL_SIZE buffer is returned, so the reported count lies
        /// between 0 and 255.
        /// </summary>
        public int readPixelAccumulation()    //Read out the number of pixels binned
        {
            byte[] pData = new byte[PT50030INFSize.PIXEL_SIZE];
            PT50030dll.readPixelAccumulation(pData);

            return pData[0];
        }

        public bool setGain(int gain)			//setGain
        {
            if (PT50030dll.setGain(gain) != 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// As with readPixelAccumulation, only byte 0 of the filled buffer is used, giving a value
        /// from 0 to 255.
        /// </summary>
        public int readGain()					//readGain
        {
            byte[] pData = new byte[PT50030INFSize.GAIN_SIZE];
            PT50030dll.readGain(pData);

            return pData[0];
        }

        /// <summary>
        /// Returns the raw two-byte buffer filled by the native call without interpreting it.
        /// </summary>
        public byte[] readAngle()      //Read out the angle and tilt angle of the SpectraMeter
        {
            byte[] pData = new byte[2];
            PT50030dll.readAngle(pData);

            return pData;
        }

        public bool setXianDeng(byte VoltageValue)  //Set the flash-bulb voltage
        {
            if (PT50030dll.setXianDeng(VoltageValue) != 0)
                return true;
            else
                return false;
        }

        public bool setDelayLDTime(int timeMicros)   //Set the flash-bulb delay time
        {
            if (PT50030dll.setDelayLDTime(timeMicros) != 0)
                return true;
            else
                return false;
        }

        public int getSpectrumDataReadyFlag()
        {
            return PT50030dll.getSpectrumDataReadyFlag();
        }
        public bool ClearSpectrumDataReadyFlag()
        {
            if (PT50030dll.ClearSpectrumDataReadyFlag() != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Values above the current maximum throw before the device is touched. The recorded time
        /// changes only when the device accepts the new value, so a failed call leaves dark
        /// subtraction using the previous time.
        /// </summary>
        public bool setIntegrationTime(int timeMicros)   //Set the integration time of the SpectraMeter
        {
            if (timeMicros > DeviceParameter.MaxIntegrationTime)
            {
                throw new ArgumentException($"Integration time:{timeMicros} great than {DeviceParameter.MaxIntegrationTime}.");
            }

            if (PT50030dll.setIntegrationTime(timeMicros) != 0)
            {
                g_integrationTime = timeMicros;
                return true;
            }
            else
                return false;
        }

        public int getActualIntegrationTime()  //Read out the actual integration time of the SpectraMeter
        {
            return PT50030dll.getActualIntegrationTime();
        }

        public int getIntegrationTimeBase()  //Read out the base unit of the integration time of the SpectraMeter
        {
            return PT50030dll.getIntegrationTimeBase();
        }

        public int getIntegrationTimeIncrement()  //Read out the step of the integration time of the SpectraMeter
        {
            return PT50030dll.getIntegrationTimeIncrement();
        }
        public int getIntegrationTimeMaximum()   //Read out the maximum of the integration time of the SpectraMeter
        {
            return PT50030dll.getIntegrationTimeMaximum();
        }
        public int getIntegrationTimeMinimum()    //Read out the minimum of the integration time of the SpectraMeter
        {
            return PT50030dll.getIntegrationTimeMinimum();
        }

        public bool setGPIOEnable(int status)
        {
            if (PT50030dll.setGPIOEnable(status) != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The native call takes a byte, so true becomes 1 and false becomes 0.
        /// </summary>
        public bool setLAMPEnable(bool status)  //Set the flash-bulb statu
        {
            byte data = 0;
            if (status)
                data = 1;
            if (PT50030dll.setLAMPEnable(data) != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The returned string always has 12 characters, one per buffer byte. Any padding bytes the
        /// device leaves are kept in it and are not trimmed.
        /// </summary>
        public string getManufacturers()               //Read out the manufactors of the SpectraMeter
        {
            byte[] pData = new byte[12];
            PT50030dll.getManufacturers(pData);
            return System.Text.Encoding.ASCII.GetString(pData);
        }

        /// <summary>
        /// The ASCII-encoded string must have exactly PRODUCTDATE_SIZE bytes; otherwise false is
        /// returned and the device is not called. Each character outside ASCII encodes as one '?'
        /// byte, so it still counts toward the length.
        /// </summary>
        public bool setProductDate(string str)   // Set the production date of the SpectraMeter
        {
            byte[] date = System.Text.Encoding.ASCII.GetBytes(str);
            if (date.GetLength(0) != PT50030INFSize.PRODUCTDATE_SIZE)
                return false;
            else
            {
                if (PT50030dll.setProductDate(date) != 0)
                    return true;
                else
                    return false;
            }
        }

        public string getProductDate()               //Read out the production date of the SpectraMeter
        {
            byte[] pData = new byte[PT50030INFSize.PRODUCTDATE_SIZE];
            PT50030dll.getProductDate(pData);
            return System.Text.Encoding.ASCII.GetString(pData);
        }

        /// <summary>
        /// Applies the same exact-length rule as setProductDate, checked against PN_SIZE.
        /// </summary>
        public bool setProductPN(string str)   // Set the product PN of the SpectraMeter
        {
            byte[] date = System.Text.Encoding.ASCII.GetBytes(str);
            if (date.GetLength(0) != PT50030INFSize.PN_SIZE)
                return false;
            else
            {
                if (PT50030dll.setProductPN(date) != 0)
                    return true;
                else
                    return false;
            }
        }

        public string getProductPN()               //Read out the product PN of the SpectraMeter
        {
            byte[] pData = new byte[PT50030INFSize.PN_SIZE];
            PT50030dll.getProductPN(pData);
            return System.Text.Encoding.ASCII.GetString(pData);
        }

        /// <summary>
        /// Applies the same exact-length rule, checked against HVER_SIZE; getVersion reads back a
        /// buffer of VER_SIZE bytes.
        /// </summary>
        public bool setHardwareVersion(string str)   // Set the hardware version of the SpectraMeter
        {
            byte[] date = System.Text.Encoding.ASCII.GetBytes(str);
            if (date.GetLength(0) != PT50030INFSize.HVER_SIZE)
                return false;
            else
            {
                if (PT50030dll.setHardwareVersion(date) != 0)
                    return true;
                else
                    return false;
            }
        }

        public string getVersion()               //Read out the version of the SpectraMeter
        {
            byte[] pData = new byte[PT50030INFSize.VER_SIZE];
            PT50030dll.getVersion(pData);
            return System.Text.Encoding.ASCII.GetString(pData);
        }

        /// <summary>
        /// Applies the same exact-length rule, checked against SN_SIZE.
        /// </summary>
        public bool setProductSN(string str)   // Set the product SN of the SpectraMeter
        {
            byte[] sn = System.Text.Encoding.ASCII.GetBytes(str);
            if (sn.GetLength(0) != PT50030INFSize.SN_SIZE)
                return false;
            else
            {
                if (PT50030dll.setProductSN(sn) != 0)
                    return true;
                else
                    return false;
            }
        }

        public string getProductSN()               //Read out the product SN of the SpectraMeter
        {
            byte[] pData = new byte[PT50030INFSize.SN_SIZE];
            PT50030dll.getProductSN(pData);
            return System.Text.Encoding.ASCII.GetString(pData);
        }
        public bool setSlitSize(int slitsize)   // Set slit size of the SpectraMeter
        {
           if (PT50030dll.setSlitSize(slitsize) != 0)
                    return true;
                else
                    return false;
        }
        
        public int getSlitSize()               //Read out the slit size of the SpectraMeter
        {
            return PT50030dll.getSlitSize();
        }

        /// <summary>
        /// Returns null when the native call reports zero; otherwise it returns the whole TEMP_SIZE
        /// buffer as ASCII text, padding included. getCircuitboardTemperature, by contrast, ignores
        /// the native result.
        /// </summary>
        public string getCCDTecTemperature()          //Read out the tecmperature of the CCD
        {
            byte[] pData = new byte[PT50030INFSize.TEMP_SIZE];
            byte debinfo = PT50030dll.getCCDTecTemperature(pData);
            if (debinfo == 0)
                return null;
            else
                return System.Text.Encoding.ASCII.GetString(pData);
        }

        public string getCircuitboardTemperature()    //Read out the temperature of the SpectraMeter's circuitboard
        {
            byte[] pData = new byte[PT50030INFSize.TEMP_SIZE];
            PT50030dll.getCircuitboardTemperature(pData);
            return System.Text.Encoding.ASCII.GetString(pData);
        }

        public bool setCCDTecTemperature(int CCD_Temp)  //Set the temperature of the CCD
        {
            if (PT50030dll.setCCDTecTemperature(CCD_Temp) != 0)
                return true;
            else
                return false;
        }

        public bool setLDPower(int LD_Power)          //Set the laser power
        {
            if (PT50030dll.setLDPower(LD_Power) != 0)
                return true;
            else
                return false;
        }

        //Dark Coefficient
        public bool writeDarkCoefficientsToSpectrometer(float[,] array, int length)   //Write user dark coefficients to the SpectraMeter
        {
            // The input must be exactly length rows by two columns, k then b in each row; any
            // other shape returns false without calling the device. Rows are flattened row-major,
            // so array[i,0] lands at farray[2i] and array[i,1] at farray[2i+1]; with three rows,
            // array[1,1] goes to index 3. The flat copy is placed in m*8 bytes of unmanaged memory
            // and viewed as an s_DARK_FACTOR pointer.
            DarkFactorArraysp factorarraysT = new DarkFactorArraysp();
            int m = array.GetLength(0);
            int n = array.GetLength(1);

            if (m == length && n == 2)
            {
                float[] farray = new float[m * n];
                IntPtr buf;
                for (int i = 0; i < m; i++)
                {
                    for (int j = 0; j < n; j++)
                    {
                        farray[j + i * n] = array[i, j];
                    }
                }
                buf = System.Runtime.InteropServices.Marshal.AllocHGlobal(m * 4 * 2);
                System.Runtime.InteropServices.Marshal.Copy(farray, 0, buf, m * n);
                factorarraysT.iFactorLenth = m;

                unsafe
                {
                    factorarraysT.SDarkFactor = (s_DARK_FACTOR*)buf;
                }
                byte debinfo = PT50030dll.writeDarkCoefficientsToSpectrometer(factorarraysT);
                // The unmanaged buffer is freed as soon as the native call returns, so it exists
                // only for the duration of that call.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(buf);

                if (debinfo != 0)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        public float[,] readDarkCoefficientsFromSpectrometer()  //Read out the user dark coefficients from the SpectraMeter
        {
            // Copies length pairs out of the native pointer, with k in column 0 and b in column 1,
            // mirroring the layout the write method flattens. A length of zero yields an empty
            // 0-by-2 array.
            DarkFactorArraysp factorarraysT = PT50030dll.readDarkCoefficientsFromSpectrometer();
            int length = factorarraysT.iFactorLenth;

            float[,] array = new float[length, 2];

            unsafe
            {
                for (int i = 0; i < length; i++)
                {
                    array[i, 0] = factorarraysT.SDarkFactor[i].k;
                    array[i, 1] = factorarraysT.SDarkFactor[i].b;
                }
            }
            return array;
        }

        public bool setDarkCorrectionCoefficient(float[,] array, int length)    //Set the user dark coefficients to the SDK
        {
            // Uses the same shape check and marshalling as writeDarkCoefficientsToSpectrometer,
            // but targets the SDK's in-memory coefficients. It returns true whenever the shape is
            // right, because the native result is not read. The static darkfactorarraysp is not
            // reassigned here; ReloadFactorArray does that.
            DarkFactorArraysp factorarraysT = new DarkFactorArraysp();
            int m = array.GetLength(0);
            int n = array.GetLength(1);

            if (m == length && n == 2)
            {
                float[] farray = new float[m * n];
                IntPtr buf;
                for (int i = 0; i < m; i++)
                {
                    for (int j = 0; j < n; j++)
                    {
                        farray[j + i * n] = array[i, j];
                    }
                }
                buf = System.Runtime.InteropServices.Marshal.AllocHGlobal(m * 4 * 2);
                System.Runtime.InteropServices.Marshal.Copy(farray, 0, buf, m * n);
                factorarraysT.iFactorLenth = m;

                unsafe
                {
                    factorarraysT.SDarkFactor = (s_DARK_FACTOR*)buf;
                }
                PT50030dll.setDarkCorrectionCoefficient(factorarraysT);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(buf);

                return true;
            }
            else
                return false;
        }

        public float[,] getDarkCorrectionCoefficient()   //Read out the user dark coefficients from the SDK
        {
            DarkFactorArraysp factorarraysT = PT50030dll.getDarkCorrectionCoefficient();
            int length = factorarraysT.iFactorLenth;
            float[,] array = new float[length, 2];

            unsafe
            {
                for (int i = 0; i < length; i++)
                {
                    array[i, 0] = factorarraysT.SDarkFactor[i].k;
                    array[i, 1] = factorarraysT.SDarkFactor[i].b;
                }
            }
            return array;
        }

        //Shape Coefficient
        public bool writeShapeCoefficientsToSpectrometer(float[] array)   //Write user shape coefficients to the SpectraMeter
        {
            // Copies the float array into length*4 bytes of unmanaged memory (four bytes per
            // float) and passes it as a pointer with its count. The buffer is freed once the
            // native call returns, and an empty array sends a count of zero.
            FactorArraysp factorarraysT = new FactorArraysp();
            int length = array.GetLength(0);
            factorarraysT.iFactorLenth = length;
            IntPtr buf = System.Runtime.InteropServices.Marshal.AllocHGlobal(length * 4);
            System.Runtime.InteropServices.Marshal.Copy(array, 0, buf, length);

            unsafe
            {
                factorarraysT.Factor = (float*)buf;
            }

            byte debinfo = PT50030dll.writeShapeCoefficientsToSpectrometer(factorarraysT);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buf);

            if (debinfo != 0)
                return true;
            else
                return false;
        }

        public float[] readShapeCoefficientsFromSpectrometer()    //Read out the user shape coefficients from the SpectraMeter
        {
            // Copies iFactorLenth floats from the native pointer into a new managed array; every
            // read and get coefficient method below follows the same pattern.
            FactorArraysp factorarraysT = PT50030dll.readShapeCoefficientsFromSpectrometer();
            int length = factorarraysT.iFactorLenth;
            float[] array = new float[length];
            unsafe
            {
                for (int i = 0; i < length; i++)
                {
                    array[i] = factorarraysT.Factor[i];
                }
            }
            return array;
        }

        public bool setShapeCorrectionCoefficient(float[] array)  //Set the user shape coefficients to the SDK
        {
            // Returns true unconditionally after the native call. The static shapefactorarraysp
            // used by processing is not reassigned here.
            FactorArraysp factorarraysT = new FactorArraysp();
            int length = array.GetLength(0);
            factorarraysT.iFactorLenth = length;
            IntPtr buf = System.Runtime.InteropServices.Marshal.AllocHGlobal(length * 4);
            System.Runtime.InteropServices.Marshal.Copy(array, 0, buf, length);

            unsafe
            {
                factorarraysT.Factor = (float*)buf;
            }

            PT50030dll.setShapeCorrectionCoefficient(factorarraysT);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buf);
            return true;
        }

        public float[] getShapeCorrectionCoefficient()    //Read out the user shape coefficients from the SDK
        {
            FactorArraysp factorarraysT = PT50030dll.getShapeCorrectionCoefficient();
            int length = factorarraysT.iFactorLenth;
            float[] array = new float[length];

            unsafe
            {
                for (int i = 0; i < length; i++)
                {
                    array[i] = factorarraysT.Factor[i];
                }
            }
            return array;
        }

        //Linear Coefficient
        public bool writeNonlinearityCoefficientsToSpectrometer(float[] array)   //Write user non-linearity coefficients to the SpectraMeter
        {
            FactorArraysp factorarraysT = new FactorArraysp();
            int length = array.GetLength(0);
            factorarraysT.iFactorLenth = length;
            IntPtr buf = System.Runtime.InteropServices.Marshal.AllocHGlobal(length * 4);
            System.Runtime.InteropServices.Marshal.Copy(array, 0, buf, length);

            unsafe
            {
                factorarraysT.Factor = (float*)buf;
            }

            byte debinfo = PT50030dll.writeNonlinearityCoefficientsToSpectrometer(factorarraysT);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buf);

            if (debinfo != 0)
                return true;
            else
                return false;
        }

        public float[] readNonlinearityCoefficientsFromSpectrometer()    //Read out the user non-linearity coefficients from the SpectraMeter
        {
            FactorArraysp factorarraysT = PT50030dll.readNonlinearityCoefficientsFromSpectrometer();
            int length = factorarraysT.iFactorLenth;
            float[] array = new float[length];

            unsafe
            {
                for (int i = 0; i < length; i++)
                {
                    array[i] = factorarraysT.Factor[i];
                }
            }
            return array;
        }

        public bool setNonlinearityCorrectionCoefficient(float[] array)    //Set the user non-linearity coefficients to the SDK
        {
            // Unlike the other SDK setters, this one immediately re-reads the nonlinearity
            // coefficients into the static field and calls setlinearpowerarray, both before the
            // unmanaged buffer is freed. Later processing therefore uses the new values without
            // another initialize.
            FactorArraysp factorarraysT = new FactorArraysp();
            int length = array.GetLength(0);
            factorarraysT.iFactorLenth = length;
            IntPtr buf = System.Runtime.InteropServices.Marshal.AllocHGlobal(length * 4);
            System.Runtime.InteropServices.Marshal.Copy(array, 0, buf, length);

            unsafe
            {
                factorarraysT.Factor = (float*)buf;
            }

            PT50030dll.setNonlinearityCorrectionCoefficient(factorarraysT);
            linearfactorarraysp = PT50030dll.getNonlinearityCorrectionCoefficient();
            setlinearpowerarray();
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buf);
            return true;
        }

        public float[] getNonlinearityCorrectionCoefficient()    //Read out the user non-linearity coefficients to the SDK
        {
            FactorArraysp factorarraysT = PT50030dll.getNonlinearityCorrectionCoefficient();
            int length = factorarraysT.iFactorLenth;
            float[] array = new float[length];

            unsafe
            {
                for (int i = 0; i < length; i++)
                {
                    array[i] = factorarraysT.Factor[i];
                }

            }
            return array;
        }

        //Wavelength Coefficient
        public bool writeWavelengthCoefficientsToSpectrometer(float[] array)   //Write user wavelength coefficients to the SpectraMeter
        {
            FactorArraysp factorarraysT = new FactorArraysp();
            int length = array.GetLength(0);
            factorarraysT.iFactorLenth = length;
            IntPtr buf = System.Runtime.InteropServices.Marshal.AllocHGlobal(length * 4);
            System.Runtime.InteropServices.Marshal.Copy(array, 0, buf, length);

            unsafe
            {
                factorarraysT.Factor = (float*)buf;
            }

            byte debinfo = PT50030dll.writeWavelengthCoefficientsToSpectrometer(factorarraysT);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buf);

            if (debinfo != 0)
                return true;
            else
                return false;
        }

        public float[] readWavelengthCoefficientsFromSpectrometer()    //Read out the user wavelength coefficients from the SpectraMeter
        {
            FactorArraysp factorarraysT = PT50030dll.readWavelengthCoefficientsFromSpectrometer();
            int length = factorarraysT.iFactorLenth;
            float[] array = new float[length];
            unsafe
            {
                for (int i = 0; i < length; i++)
                {
                    array[i] = factorarraysT.Factor[i];
                }
            }
            return array;
        }

        public bool setWavelengthCorrectionCoefficient(float[] array)    //Set the user wavelength coefficients to the SDK
        {
            // Returns true whatever the native call does. getWavelength and getWavelength2 query
            // the coefficients afresh, so they pick up the change on their next call.
            FactorArraysp factorarraysT = new FactorArraysp();
            int length = array.GetLength(0);
            factorarraysT.iFactorLenth = length;
            IntPtr buf = System.Runtime.InteropServices.Marshal.AllocHGlobal(length * 4);
            System.Runtime.InteropServices.Marshal.Copy(array, 0, buf, length);

            unsafe
            {
                factorarraysT.Factor = (float*)buf;
            }

            PT50030dll.setWavelengthCorrectionCoefficient(factorarraysT);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buf);
            return true;
        }

        public float[] getWavelengthCorrectionCoefficient()    //Read out the user wavelength coefficients from the SDK
        {
            FactorArraysp factorarraysT = PT50030dll.getWavelengthCorrectionCoefficient();
            int length = factorarraysT.iFactorLenth;
            float[] array = new float[length];

            unsafe
            {
                for (int i = 0; i < length; i++)
                {
                    array[i] = factorarraysT.Factor[i];
                }
            }
            return array;
        }

        //factor from file
        #region read factor from file

        private float[,] ReadDarkFactorFromFile(String fdir)
        {
            // The file path goes straight to the native reader. The coefficients come back in the
            // same pointer-plus-length form as the device reads and are copied the same way.
            DarkFactorArraysp factorarraysT = PT50030dll.ReadDarkFactorFromFile(fdir);
            int length = factorarraysT.iFactorLenth;
            float[,] array = new float[length, 2];

            unsafe
            {
                for (int i = 0; i < length; i++)
                {
                    array[i, 0] = factorarraysT.SDarkFactor[i].k;
                    array[i, 1] = factorarraysT.SDarkFactor[i].b;
                }
            }
            return array;
        }

        private float[] ReadShapeFactorFromFile(String fdir)
        {
            FactorArraysp factorarraysT = PT50030dll.ReadShapeFactorFromFile(fdir);
            int length = factorarraysT.iFactorLenth;
            float[] array = new float[length];
            unsafe
            {
                for (int i = 0; i < length; i++)
                {
                    array[i] = factorarraysT.Factor[i];
                }
            }
            return array;
        }

        private float[] ReadLinearFactorFromFile(String fdir)
        {
            FactorArraysp factorarraysT = PT50030dll.ReadLinearFactorFromFile(fdir);
            int length = factorarraysT.iFactorLenth;
            float[] array = new float[length];

            unsafe
            {
                for (int i = 0; i < length; i++)
                {
                    array[i] = factorarraysT.Factor[i];
                }
            }
            return array;
        }

        private float[] ReadWaveFactorFromFile(String fdir)
        {
            FactorArraysp factorarraysT = PT50030dll.ReadWaveFactorFromFile(fdir);
            int length = factorarraysT.iFactorLenth;
            float[] array = new float[length];

            unsafe
            {
                for (int i = 0; i < length; i++)
                {
                    array[i] = factorarraysT.Factor[i];
                }
            }
            return array;
        }

        #endregion
        //calculate wavelength array
        public float[] getWavelength()
        {
            // Fetches the current wavelength coefficients from the SDK and lets
            // spdll.wavelenthCalibration fill the shared wavelengtharray; the returned reference
            // is that static array.
            FactorArraysp wavefactorarrayst = PT50030dll.getWavelengthCorrectionCoefficient();
            spdll.wavelenthCalibration(wavelengtharray, wavefactorarrayst);
            return wavelengtharray;
        }

        public float[] getWavelength2()
        {
            // Builds the wavelength axis piecewise-linearly without spdll. Factor[0] to Factor[5]
            // are the per-segment steps, and Factor[6] to Factor[12] are pixel breakpoints,
            // truncated to int. Each segment starts from a fixed base value. The first segment
            // runs backwards from breakpoint Factor[6] down to pixel 1, and pixel 0 is
            // extrapolated one step further.
            int start = 0;
            int count = 0;
            FactorArraysp factorarraysT = PT50030dll.getWavelengthCorrectionCoefficient();

            unsafe
            {
                // Example: with Factor[6] = 100 and Factor[0] = 0.2, i = 0 writes pixel 100 =
                // 365.01 and i = 99 writes pixel 1 = 365.01 - 19.8 = 345.21. Pixel 0 then becomes
                // 345.21 - 0.2 = 345.01.
                count = (int)factorarraysT.Factor[6];
                for (int i = 0; i < count; i++)
                {
                    wavelengtharray[count - i] = 365.01f - factorarraysT.Factor[0] * i;
                }
                wavelengtharray[0] = wavelengtharray[1] - factorarraysT.Factor[0];

                // Each later segment starts at its breakpoint and fills up to, but not including,
                // the next breakpoint. This first forward segment rewrites pixel Factor[6] with
                // the same base value the backward loop gave it.
                start = (int)factorarraysT.Factor[6];
                count = (int)(factorarraysT.Factor[7] - factorarraysT.Factor[6]);
                for (int i = 0; i < count; i++)
                {
                    wavelengtharray[start + i] = 365.01f + factorarraysT.Factor[0] * i;
                }

                start = (int)factorarraysT.Factor[7];
                count = (int)(factorarraysT.Factor[8] - factorarraysT.Factor[7]);
                for (int i = 0; i < count; i++)
                {
                    wavelengtharray[start + i] = 404.66f + factorarraysT.Factor[1] * i;
                }

                start = (int)factorarraysT.Factor[8];
                count = (int)(factorarraysT.Factor[9] - factorarraysT.Factor[8]);
                for (int i = 0; i < count; i++)
                {
                    wavelengtharray[start + i] = 435.84f + factorarraysT.Factor[2] * i;
                }

                start = (int)factorarraysT.Factor[9];
                count = (int)(factorarraysT.Factor[10] - factorarraysT.Factor[9]);
                for (int i = 0; i < count; i++)
                {
                    wavelengtharray[start + i] = 491.6f + factorarraysT.Factor[3] * i;
                }

                start = (int)factorarraysT.Factor[10];
                count = (int)(factorarraysT.Factor[11] - factorarraysT.Factor[10]);
                for (int i = 0; i < count; i++)
                {
                    wavelengtharray[start + i] = 546.08f + factorarraysT.Factor[4] * i;
                }

                start = (int)factorarraysT.Factor[11];
                count = (int)(factorarraysT.Factor[12] - factorarraysT.Factor[11]);
                for (int i = 0; i < count; i++)
                {
                    wavelengtharray[start + i] = 730.02f + factorarraysT.Factor[5] * i;
                }

                // The final segment reuses the Factor[5] step and runs from Factor[12] up to index
                // 2047, because its count is 2048 minus the breakpoint.
                start = (int)factorarraysT.Factor[12];
                count = (int)(2048f - factorarraysT.Factor[12]);
                for (int i = 0; i < count; i++)
                {
                    wavelengtharray[start + i] = 809.32f + factorarraysT.Factor[5] * i;
                }
            }
            return wavelengtharray;
        }

        //process raw spectrum
        public float[] getFilterData(double[] original_data, int boxcar)
        {
            // original_data must hold at least SPECTRUM_SIZE values. With boxcar 0 the input is
            // copied unchanged into the shared denoised_data. Otherwise the values are truncated
            // to int and passed to spdll.gaussFilter with boxcar as its third argument. The
            // returned array is the static buffer, so the next call overwrites it.
            int[] ioriginal_data = new int[PT50030struct.SPECTRUM_SIZE];

            if (boxcar == 0)
            {
                for (int i = 0; i < PT50030struct.SPECTRUM_SIZE; i++)
                {
                    denoised_data[i] = (float)original_data[i];
                    ioriginal_data[i] = (int)original_data[i];
                }
            }
            else
            {
                for (int i = 0; i < PT50030struct.SPECTRUM_SIZE; i++)
                {
                    ioriginal_data[i] = (int)original_data[i];
                }
                spdll.gaussFilter(ioriginal_data, denoised_data, boxcar);
            }

            return denoised_data;
        }
        public float[] getdata(double[] original_data, int sigma_selected, bool deductdark)
        {
            // The loops copy original_data.Length elements. Shorter input leaves the tail of the
            // shared buffer as an earlier call wrote it, and input longer than SPECTRUM_SIZE
            // throws.
            int[] iorginal_data = new int[PT50030struct.SPECTRUM_SIZE];
            int[] idenoised_data = new int[PT50030struct.SPECTRUM_SIZE];

            if (sigma_selected == 0)
            {
                for (int i = 0; i < original_data.Length; i++)
                {
                    denoised_data[i] = (float)original_data[i];
                    iorginal_data[i] = (int)original_data[i];
                }
            }
            else
            {
                for (int i = 0; i < original_data.Length; i++)
                {
                    iorginal_data[i] = (int)original_data[i];
                }
                spdll.gaussFilter(iorginal_data, denoised_data, sigma_selected);
            }

            // When deductdark is set, denoised_data is rewritten from the dark-subtracted
            // unsmoothed integers, so in that case sigma_selected has no effect on the result.
            // This dark subtraction always uses pixel accumulation 1 and the recorded
            // g_integrationTime.
            if (deductdark)
            {
                deductDark(iorginal_data, darkfactorarraysp, idenoised_data, g_integrationTime, 1);

                for (int i = 0; i < original_data.Length; i++)
                {
                    denoised_data[i] = idenoised_data[i];
                }
            }
            return denoised_data;
        }

        public float[] getdata1(double[] original_data, int sigma_selected, bool deductdark, bool linear, bool wavecorretion, int pixaddnum)
        {
            // The stages run in this order: dark subtraction, shape calibration (wavecorretion),
            // clamping of negatives with nonlinearity correction (linear), then smoothing;
            // getdata2 smooths before shape calibration. deductDark throws if pixaddnum exceeds 1
            // while dark subtraction is requested. Results go to the shared g_powerarray.
            if (deductdark)
            {
                for (int i = 0; i < original_data.Length; i++)
                {
                    data1[i] = (int)original_data[i];
                }
                deductDark(data1, darkfactorarraysp, original_dark1, g_integrationTime, pixaddnum);
            }
            else
            {
                for (int i = 0; i < original_data.Length; i++)
                {
                    data1[i] = (int)original_data[i];
                }
                original_dark1 = data1;
            }

            for (int i = 0; i < original_data.Length; i++)
            {
                linerdata1[i] = original_dark1[i];
            }


            if (wavecorretion)
            {
                spdll.shapeCalibration(linerdata1, g_powerarray, shapefactorarraysp, pixaddnum);
                for (int i = 0; i < original_data.Length; i++)
                {
                    // Shape-corrected values are capped at 65535, so 70000 becomes 65535; negative
                    // values pass through until the linear step.
                    if (g_powerarray[i] > 65535)
                        g_powerarray[i] = 65535;
                }
            }
            else
            {
                for (int i = 0; i < original_data.Length; i++)
                {
                    g_powerarray[i] = linerdata1[i];
                }
            }

            if (linear)
            {
                for (int i = 0; i < original_data.Length; i++)
                {
                    // Negative values are zeroed before the nonlinearity search, so -12 after dark
                    // subtraction becomes 0. When linear is false they stay negative.
                    if (g_powerarray[i] < 0)
                        g_powerarray[i] = 0;
                }

                spdll.linearCalibration_search(g_powerarray, linear_power1, pixaddnum);
            }
            else
            {
                linear_power1 = g_powerarray;
            }

            if (sigma_selected == 0)
            {
                for (int i = 0; i < original_data.Length; i++)
                {
                    g_powerarray[i] = linear_power1[i];
                }
            }
            else
            {
                for (int i = 0; i < original_data.Length; i++)
                {
                    // Smoothing takes integers, so corrected values are truncated toward zero
                    // here; 1234.9 becomes 1234.
                    data1[i] = (int)linear_power1[i];
                }
                spdll.gaussFilter(data1, g_powerarray, sigma_selected);
            }
            return g_powerarray;
        }

        public float[] getdata2(Double[] original_data, int sigma_selected, bool deductdark, bool linear, bool wavecorretion, int pixaddnum)
        {
            // Runs the same stages as getdata1 in a different order: dark subtraction, clamping
            // with nonlinearity, smoothing, then shape calibration with a 65535 cap. Loops here
            // always run over SPECTRUM_SIZE, so original_data needs at least that many entries.
            // Results land in the shared g_powerarray.
            if (deductdark)
            {
                for (int i = 0; i < PT50030struct.SPECTRUM_SIZE; i++)
                {
                    data1[i] = (int)original_data[i];
                }
                deductDark(data1, darkfactorarraysp, original_dark1, g_integrationTime, pixaddnum);
            }
            else
            {
                for (int i = 0; i < PT50030struct.SPECTRUM_SIZE; i++)
                {
                    data1[i] = (int)original_data[i];
                }
                original_dark1 = data1;
            }

            for (int i = 0; i < PT50030struct.SPECTRUM_SIZE; i++)
            {
                linerdata1[i] = original_dark1[i];
            }

            if (linear)
            {
                for (int i = 0; i < PT50030struct.SPECTRUM_SIZE; i++)
                {
                    if (linerdata1[i] < 0)
                        linerdata1[i] = 0;
                }
                spdll.linearCalibration_search(linerdata1, linear_power1, pixaddnum);
            }
            else
            {
                linear_power1 = linerdata1;
            }

            if (sigma_selected == 0)
            {
                for (int i = 0; i < PT50030struct.SPECTRUM_SIZE; i++)
                {
                    denoised_data[i] = linear_power1[i];
                }
            }
            else
            {
                for (int i = 0; i < PT50030struct.SPECTRUM_SIZE; i++)
                {
                    data1[i] = (int)linear_power1[i];
                }
                spdll.gaussFilter(data1, denoised_data, sigma_selected);
            }

            if (wavecorretion)
            {
                spdll.shapeCalibration(denoised_data, g_powerarray, shapefactorarraysp, pixaddnum);
                for (int i = 0; i < PT50030struct.SPECTRUM_SIZE; i++)
                {
                    if (g_powerarray[i] > 65535)
                        g_powerarray[i] = 65535;
                }
            }
            else
            {
                for (int i = 0; i < PT50030struct.SPECTRUM_SIZE; i++)
                {
                    g_powerarray[i] = denoised_data[i];
                }
            }

            return g_powerarray;
        }

        public float[] dataProcess(int[] original_data, int smoothLevel, bool deductDark, bool nonlinearCorrect, bool waveShapeCorret)
        {
            // The whole pipeline runs natively. The result pointer is read as SPECTRUM_SIZE floats
            // into a new managed array, and null is returned if the native side gives a null
            // pointer. ToArray makes a second copy, so the caller's array is independent of native
            // memory.
            IntPtr ret = PT50030dll.dataProcess(original_data, smoothLevel, deductDark, nonlinearCorrect, waveShapeCorret);
            if (ret == IntPtr.Zero)
                return null;

            var result = new float[PT50030struct.SPECTRUM_SIZE];
            System.Runtime.InteropServices.Marshal.Copy(ret, result, 0, PT50030struct.SPECTRUM_SIZE);
            if (result == null || result.Length <= 0)
                return null;

            return result.ToArray();
        }

        //process raw spectrum
        public float[] getPower(int[] data, int sigma_selected, int pixaddnum)
        {
            // This method uses fresh local buffers, unlike the static ones, but the result still
            // goes into the shared g_powerarray. Dark subtraction and nonlinearity follow the
            // static flags set through setdeductdarkstatus and setnonlinearcorrectstatus. Shape
            // calibration always runs, and no clamping is applied. With the dark flag off, data
            // itself becomes the working array.
            int[] iorginal_data = new int[PT50030struct.SPECTRUM_SIZE];
            float[] denoised_data = new float[PT50030struct.SPECTRUM_SIZE];             //Denoised data
            float[] linear_power = new float[PT50030struct.SPECTRUM_SIZE];

            if (g_bdeductdarkstate == true)
            {
                deductDark(data, darkfactorarraysp, iorginal_data, g_integrationTime, pixaddnum);
            }
            else
            {
                iorginal_data = data;
            }

            if (sigma_selected == 0)
            {
                for (int i = 0; i < PT50030struct.SPECTRUM_SIZE; i++)
                {
                    denoised_data[i] = iorginal_data[i];
                }
            }
            else
            {
                spdll.gaussFilter(iorginal_data, denoised_data, sigma_selected);
            }

            if (g_bnonlinearcorrectstate == true)
            {
                spdll.linearCalibration_search(denoised_data, linear_power, pixaddnum);
            }
            else
            {
                linear_power = denoised_data;
            }

            spdll.shapeCalibration(linear_power, g_powerarray, shapefactorarraysp, pixaddnum);

            return g_powerarray;
        }

        //compute color
        public float[] getchroma(float[] wavelength, float[] power, int len, int pixaddnum)
        {
            // spdll.chromaTrans fills a new three-element array from the paired wavelength and
            // power arrays over len points.
            float[] rxyz = new float[3];
            spdll.chromaTrans(wavelength, power, rxyz, len);
            return rxyz;
        }

        //compute CIE1931
        public float[] getCIE1931(float[] wavelength, float[] power, int len, int pixaddnum)
        {
            // spdll.CIE1931 fills a new three-element array from the paired wavelength and power
            // arrays over len points.
            float[] cie = new float[3];
            spdll.CIE1931(wavelength, power, cie, len);
            return cie;
        }

        [Obsolete]
        public bool getSpectrumTurnOffLamp(int integrationtime)  //Acquisite a frame of spectrum for calculating
        {
            // The lamp-off acquisition applies the same upper-limit check as getSpectrum and
            // records the integration time the same way.
            if (integrationtime > DeviceParameter.MaxIntegrationTime)
            {
                throw new ArgumentException($"Integration time:{integrationtime} great than {DeviceParameter.MaxIntegrationTime}.");
            }

            byte debinfo = PT50030dll.getSpectrumTurnOffLamp(integrationtime);
            g_integrationTime = integrationtime;

            if (debinfo != 0)
                return true;
            else
                return false;
        }

        //Multiple Spectrometer
        public void findSpectraMeters(ref spectrum_device_info device_info)
        {
            // The native layer fills the caller's device_info structure in place.
            PT50030dll.findSpectraMeters(ref device_info);
        }

        public bool switchSpectraMeters(String serail)
        {
            return PT50030dll.switchSpectraMeters(serail);
        }

        public bool findSpectraMeterBySerial(String serial)
        {
            return PT50030dll.findSpectraMeterBySerial(serial);
        }

        public bool setXenonLampVoltage(byte voltage)
        {
            return PT50030dll.setXenonLampVoltage(voltage);
        }

        public bool setXenonLampDelay(int delay)
        {
            return PT50030dll.setXenonLampDelay(delay);
        }
        public int getAttribute()
        {
            // InitilizeDeviceParm tests bit 0 of this value to lift the integration-time limit.
            return PT50030dll.getAttribute();
        }

        private int[] deductDark(int[] original, int integrationtime, int pixaddnum)
        {
            // Convenience wrapper that allocates a fresh output array and uses the shared dark
            // coefficients.
            int[] original_dark = new int[PT50030struct.SPECTRUM_SIZE];
            deductDark(original, darkfactorarraysp, original_dark, integrationtime, pixaddnum);
            return original_dark;
        }

        //denoising
        private float[] gaussFilter(int[] original_dark, int sigma_selected)
        {
            // These private helpers allocate a new output array on each call instead of using the
            // static buffers.
            float[] denoised_data = new float[PT50030struct.SPECTRUM_SIZE];
            spdll.gaussFilter(original_dark, denoised_data, sigma_selected);
            return denoised_data;
        }

        //linear calibration
        private float[] linearCalibration(float[] power)
        {
            float[] linear_power = new float[PT50030struct.SPECTRUM_SIZE];
            // Uses the coefficient-based spdll.linearCalibration rather than the search variant
            // the public paths call.
            spdll.linearCalibration(power, linear_power, linearfactorarraysp);
            return linear_power;
        }

        private void setlinearpowerarray()
        {
            // Passes the current static nonlinearity coefficients to spdll; initialize and
            // setNonlinearityCorrectionCoefficient call it right after refreshing those
            // coefficients.
            spdll.setlinearpowerarray(linearfactorarraysp);
        }
        //Search for the best integration time, or pixaddnum
        private float[] linearCalibration_search(float[] power, int pixaddnum)
        {
            float[] linear_power = new float[PT50030struct.SPECTRUM_SIZE];
            spdll.linearCalibration_search(power, linear_power, pixaddnum);
            return linear_power;
        }

        //SNR improvemanet
        private float[] shapeCalibration(float[] denoised_dark, int pixaddnum)
        {
            float[] shape_power = new float[PT50030struct.SPECTRUM_SIZE];
            spdll.shapeCalibration(denoised_dark, shape_power, shapefactorarraysp, pixaddnum);
            return shape_power;
        }

        public void setModelNum(int modelNum)
        {
            PT50030dll.setModelNum(modelNum);
        }

        protected bool InitilizeDeviceParm()
        {
            // The PN is upper-cased and every "ATP" removed before the test, so "atp6500-X"
            // becomes "6500-X" and selects model 6500; any other PN leaves modelNum at 0. Padding
            // bytes from getProductPN stay in the string passed to the native layer.
            string pn = getProductPN().ToUpper().Replace("ATP", "");
            int modelNum = 0;

            if (pn.StartsWith("6500"))
            {
                modelNum = 6500;
            }

            int iMaxIntegrationTime = getIntegrationTimeMaximum();
            // The managed limit is never below 65535: a device maximum of 10000 gives 65535 here,
            // while 70000 stays 70000. The native layer still receives the raw device value.
            DeviceParameter.MaxIntegrationTime = iMaxIntegrationTime > 65535 ? iMaxIntegrationTime : 65535;

            int attr = getAttribute();
            // When attribute bit 0 is set, the managed limit rises to int.MaxValue, so getSpectrum
            // and setIntegrationTime no longer reject any value.
            if (IsBitSet(attr, 0))
            {
                //BIT0:是否支持callback采集
                DeviceParameter.MaxIntegrationTime = int.MaxValue;
            }

            return PT50030dll.SetDeviceProperty(pn, modelNum, iMaxIntegrationTime);
        }

        bool IsBitSet(int b, int pos)
        {
            // Example: for b = 5 (binary 101) this returns true for pos 0 and 2 and false for pos
            // 1.
            return (b & (1 << pos)) != 0;
        }

        public void ReloadFactorArray()
        {
            // Only the dark coefficients are refreshed; the shape, nonlinearity and wavelength
            // fields keep their values.
            darkfactorarraysp = PT50030dll.getDarkCorrectionCoefficient();
        }

        public bool closeAllSpectroMeter()
        {
            return PT50030dll.closeAllSpectroMeter();
        }

        public bool closeSpectroMeterBySerial(string serial)
        {
            return PT50030dll.closeSpectroMeterBySerial(serial);
        }
        public bool openAllSpectroMeter()
        {
            return PT50030dll.openAllSpectroMeter();
        }
        public bool openSpectroMeterBySerial(string serial)
        {
            return PT50030dll.openSpectroMeterBySerial(serial);
        }

        public int initializeBySerial(string serial)
        {
            return PT50030dll.initializeBySerial(serial);
        }

        public int initializeAll()
        {
            return PT50030dll.initializeAll();
        }

        public string getProductPNBySerial(string serial)
        {
            byte[] pData = new byte[PT50030INFSize.PN_SIZE];
            // Returns null when the native call fails; otherwise it returns PN_SIZE ASCII
            // characters, padding included.
            if (!PT50030dll.getProductPNBySerial(serial, pData))
            {
                return null;
            }
            return System.Text.Encoding.ASCII.GetString(pData);
        }

        public string getProductSNBySerial(string serial)
        {
            byte[] pData = new byte[PT50030INFSize.SN_SIZE];
            bool ret = PT50030dll.getProductSNBySerial(serial, pData);

            if (!ret)
            {
                return null;
            }
            return System.Text.Encoding.ASCII.GetString(pData);
        }

        public int getActualIntegrationTimeBySerial(string serial)
        {
            return PT50030dll.getActualIntegrationTimeBySerial(serial);
        }

        public int getIntegrationTimeMaximumBySerial(string serial)
        {
            return PT50030dll.getIntegrationTimeMaximumBySerial(serial);
        }
        public int getIntegrationTimeMinimumBySerial(string serial)
        {
            return PT50030dll.getIntegrationTimeMinimumBySerial(serial);
        }

        public float[] getWavelengthBySerial(string serial)
        {
            // Makes the same pointer-to-array copy as dataProcess and returns null for a null
            // pointer.
            IntPtr ptr = PT50030dll.getWavelengthBySerial(serial);
            if (ptr == IntPtr.Zero)
                return null;

            var pFloat = new float[PT50030struct.SPECTRUM_SIZE];
            System.Runtime.InteropServices.Marshal.Copy(ptr, pFloat, 0, PT50030struct.SPECTRUM_SIZE);
            if (pFloat == null || pFloat.Length <= 0)
                return null;
            return pFloat.ToArray();
        }

        public bool setGPIOEnableBySerial(string serial, int enabledata)
        {
            return PT50030dll.setGPIOEnableBySerial(serial, enabledata);
        }

        public bool setIntegrationTimeBySerial(string serial, int timeMicros)
        {
            return PT50030dll.setIntegrationTimeBySerial(serial, timeMicros);
        }

        public bool getSpectrumBySerial(string serial, int integrationtimeMicros)
        {
            return PT50030dll.getSpectrumBySerial(serial, integrationtimeMicros);
        }

        public bool getDarkSpectrumBySerial(string serial, int integrationtimeMicros)
        {
            return PT50030dll.getDarkSpectrumBySerial(serial, integrationtimeMicros);
        }
        public Spectrum readSpectrumBySerial(string serial)
        {
            // Builds a new Spectrum on each call, so unlike ReadSpectrum() the result is not
            // shared.
            Spectrumsp spu = PT50030dll.readSpectrumBySerial(serial);
            Spectrum SpuRet = new Spectrum();
            SpuRet.valid_flag = spu.valid_flag;
            SpuRet.array = new int[PT50030struct.SPECTRUM_SIZE];
            unsafe
            {
                for (int i = 0; i < PT50030struct.SPECTRUM_SIZE; i++)
                {
                    SpuRet.array[i] = spu.array[i];
                }
            }
            return SpuRet;
        }

        public int getSpectrumDataReadyFlagBySerial(string serial)
        {
            return PT50030dll.getSpectrumDataReadyFlagBySerial(serial);
        }

        public int getAttributeBySerial(string serial)
        {
            return PT50030dll.getAttributeBySerial(serial);
        }

        public bool clearSpectrumDataReadyFlagBySerial(string serial)
        {
            return PT50030dll.clearSpectrumDataReadyFlagBySerial(serial);
        }

        public bool setAverageBySerial(string serial, int num)
        {
            return PT50030dll.setAverageBySerial(serial, num);
        }

        public float[] dataProcessBySerial(string serial, int[] original_data, int smoothLevel, bool deductDark, bool nonlinearCorrect, bool waveShapeCorret)
        {
            IntPtr ret = PT50030dll.dataProcessBySerial(serial, original_data, smoothLevel, deductDark, nonlinearCorrect, waveShapeCorret);
            if (ret == IntPtr.Zero)
                return null;

            var result = new float[PT50030struct.SPECTRUM_SIZE];
            System.Runtime.InteropServices.Marshal.Copy(ret, result, 0, PT50030struct.SPECTRUM_SIZE);
            if (result == null || result.Length <= 0)
                return null;

            return result.ToArray();
        }

        public bool setCCDTecTEMPBySerial(string serial, int num)
        {
            return PT50030dll.setCCDTecTEMPBySerial(serial, num);
        }

        public string getCCDTecTEMPBySerial(string serial)
        {
            byte[] pData = new byte[PT50030INFSize.TEMP_SIZE];
            bool ret = PT50030dll.getCCDTecTEMPBySerial(serial, pData);

            if (!ret)
                return null;
            else
                return System.Text.Encoding.ASCII.GetString(pData);
        }

        public string getCaseTEMPBySerial(string serial)
        {
            byte[] pData = new byte[PT50030INFSize.TEMP_SIZE];
            bool ret = PT50030dll.getCaseTEMPBySerial(serial, pData);

            if (!ret)
                return null;
            else
                return System.Text.Encoding.ASCII.GetString(pData);
        }

        public bool writeWavelengthCoefficientsToSpectrometerBySerial(string serial, float[] array)   //Write user wavelength coefficients to the SpectraMeter
        {
            // Uses the same unmanaged-buffer marshalling as
            // writeWavelengthCoefficientsToSpectrometer, but returns the native bool result
            // directly.
            FactorArraysp factorarraysT = new FactorArraysp();
            int length = array.GetLength(0);
            factorarraysT.iFactorLenth = length;
            IntPtr buf = System.Runtime.InteropServices.Marshal.AllocHGlobal(length * 4);
            System.Runtime.InteropServices.Marshal.Copy(array, 0, buf, length);

            unsafe
            {
                factorarraysT.Factor = (float*)buf;
            }

            bool ret = PT50030dll.writeWavelengthCoefficientsToSpectrometerBySerial(serial, factorarraysT);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buf);

            return ret;
        }

        public bool getExtTrigSpectrumBySerial(string serial, int integrationTime)
        {
            // Non-positive times return false without reaching the device.
            if (integrationTime <= 0)
                return false;

            return PT50030dll.getExtTrigSpectrumBySerial(serial, integrationTime);
        }

        public void stopExtTrigBySerial(string serial)
        {
            PT50030dll.stopExtTrigBySerial(serial);
        }

        private void deductDark(int[] original, DarkFactorArraysp darkFactorStru, int[] original_dark, int integrationtime, int pixaddnum)
        {
            // Only pixel accumulation values up to 1 are accepted; anything larger throws, and
            // pixaddnum is not passed on to the native dark subtraction. getdata1, getdata2 and
            // getPower therefore throw for larger values whenever dark subtraction runs.
            if (pixaddnum > 1)
            {
                throw new ArgumentException($"Invalid {nameof(pixaddnum)} value.");
            }

            PT50030dll.deductDark(original, darkFactorStru, original_dark, integrationtime);
        }

        #region Water Analysis

        /// <summary>
        /// Modbus通讯功能,只读属性状态（RO）
        /// EP2000短焦:1100
        /// EP3000短焦:3257
        /// EP2000长焦:3358
        /// EP3000长焦:3458
        /// </summary>
        /// <returns></returns>
        public int getModbusInfo()
        {
            return PT50030dll.getModbusInfo();
        }

        /// <summary>
        /// 获取积分时间
        /// </summary>
        /// <returns></returns>
        public int getIntegrationTimeWaterAnalysis()
        {
            return PT50030dll.getIntegrationTimeWaterAnalysis();
        }

        /// <summary>
        /// 设置积分时间
        /// </summary>
        /// <param name="value">积分时间：10-1000</param>
        /// <returns></returns>
        public bool setIntegrationTimeWaterAnalysis(int value)
        {
            return PT50030dll.setIntegrationTimeWaterAnalysis(value);
        }

        /// <summary>
        /// 获取均值次数
        /// </summary>
        /// <returns></returns>
        public int getAverageTimeWaterAnalysis()
        {
            return PT50030dll.getAverageTimeWaterAnalysis();
        }

        /// <summary>
        /// 设置均值次数
        /// </summary>
        /// <param name="value">均值次数：1-30</param>
        /// <returns></returns>
        public bool setAverageTimeWaterAnalysis(int value)
        {
            return PT50030dll.setAverageTimeWaterAnalysis(value);
        }

        /// <summary>
        /// 获取监测点
        /// </summary>
        /// <param name="length">监测点数量</param>
        /// <param name="points">监测点（0和2047是固定的）</param>
        /// <returns></returns>
        public bool getTracePointWaterAnalysis(out int length, out int[] points)
        {
            // The device returns 20 bytes, read as ten big-endian 16-bit pixel numbers, where
            // 65535 marks an empty slot. On failure the outputs stay at length 0 and ten zeros.
            length = 0;
            points = new int[10];
            byte[] tmp = new byte[20];

            bool result = PT50030dll.getTracePointWaterAnalysis(tmp);
            if (!result)
                return result;

            // 解析数据
            for (int i = 0; i < 10; i++)
            {
                // Example: bytes 0x01 and 0xF4 give (1 << 8) + 244 = 500.
                points[i] = (tmp[i * 2] << 8) + tmp[i * 2 + 1];

                // For points 0, 500, 2047, 65535 and so on, the first three slots set length to 1,
                // 2 and 3, and the trailing 65535 entries leave it at 3.
                if (points[i] == 65535 && length == 0)
                    length = i;
                if (points[i] != 65535)
                    length = i + 1;
            }

            return true;
        }

        /// <summary>
        /// 设置监测点
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public bool setTracePointWaterAnalysis(int[] values)
        {
            // The 21-byte frame is pre-filled with 0xFF, so unused slots read back as 65535, which
            // getTracePointWaterAnalysis treats as empty. Byte 0 always claims ten slots
            // regardless of values.Length. More than ten values write past the buffer and throw
            // IndexOutOfRangeException.
            byte[] tmp = Enumerable.Repeat((byte)0xFF, 21).ToArray();
            tmp[0] = 10; // 监测点数量

            for (int i = 0; i < values.Length; i++)
            {
                int data = values[i];

                // Each value is stored high byte first after the count byte: 500 puts 0x01 at
                // index 2i+1 and 0xF4 at 2i+2. Bits above 16 are dropped.
                tmp[2 * i + 1] = (byte)((data & 0xFF00) >> 8);
                tmp[2 * i + 2] = (byte)(data & 0x00FF);
            }
            return PT50030dll.setTracePointWaterAnalysis(tmp, tmp.Length);
        }

        #endregion

        #region Water OEM

        /// <summary>
        /// 获取像素点起始位置
        /// </summary>
        /// <returns>没有设置时返回0</returns>
        public int getUsedPixelStart()
        {
            int startPixel = PT50030dll.getUsedPixelStart();
            // The device reports 0xFFFF when no start is set, and this is mapped to 0, so the
            // method never returns 0xFFFF.
            startPixel = startPixel == 0xffff ? 0 : startPixel;
            return startPixel;
        }

        /// <summary>
        /// 获取像素点结束位置
        /// </summary>
        /// <param name="defaultPixelEnd">当没有设置结束位置时采用默认结束位置</param>
        /// <returns>没有设置时返回默认结束位置</returns>
        public int getUsedPixelEnd(int defaultPixelEnd = 2047)
        {
            int endPixel = PT50030dll.getUsedPixelEnd();
            // An unset end, reported as 0xFFFF, becomes defaultPixelEnd, which is 2047 unless the
            // caller passes another value.
            endPixel = endPixel == 0xffff ? defaultPixelEnd : endPixel;//设备保留像素起点为-1（65535）表示全部有效，使用默认结束位置
            return endPixel;
        }

        /// <summary>
        /// 设置像素点起始结束位置，范围：0-2047
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public bool setUsedPixel(int start, int end)
        {
            return PT50030dll.setUsedPixel(start, end);
        }

        /// <summary>
        /// 设置放大倍数，Array Length:[BALADE700 = 340, EPP2000 = 512, EPP2000-M350C = 512, EPP2000-C25 = 512, EPP2000-UV-VIS = 256, EPP2000-NIR = 512]
        /// </summary>
        /// <param name="pValue"></param>
        /// <returns></returns>
        public bool setPixelAmplifier(byte[] pValue)
        {
            // The array length is sent as the count, so the caller must size the array for the
            // device.
            return PT50030dll.setPixelAmplifier(pValue, pValue.Length);
        }

        /// <summary>
        /// 读取放大倍数，长度：Length:[BALADE700 = 340, EPP2000 = 512, EPP2000-M350C = 512, EPP2000-C25 = 512, EPP2000-UV-VIS = 256, EPP2000-NIR = 512]
        /// </summary>
        /// <param name="pValue"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public bool getPixelAmplifier(out byte[] pValue, int length)
        {
            // Lengths outside 1 to 4096 throw before any allocation; otherwise a new buffer of
            // that size is handed to the device to fill.
            if (length < 1 || length > 4096)
            {
                throw new ArgumentException($"Invalid {nameof(length)}:{length}.");
            }

            pValue = new byte[length];
            return PT50030dll.getPixelAmplifier(pValue, pValue.Length);
        }

        /// <summary>
        /// 根据Pn号获取光谱仪CCD 像素点个数
        /// </summary>
        /// <param name="pn">光谱仪Pn字符串，如：EPP2000-C25-1008-005-SR
        /// </param>
        /// <param name="usbSn">USB的Sn</param>
        /// <returns></returns>
        public int GetCCDSize(string pn, string usbSn)
        {           
            // pn must have at least seven characters, or Substring throws. One character at index
            // 3 selects the family, and the four characters from index 3 pick the exceptions. A PN
            // whose code from index 3 is "2000" is in family "2" and gives 2048, while "1010"
            // gives 512.
            string ccdType = pn.Substring(3, 1);
            string ccdType4 = pn.Substring(3, 4);

            int pointNum = 2048;

            // Unknown families, and family-5 codes not listed below, keep the 2048 default.
            switch (ccdType)
            {
                case "1":
                    pointNum = 1024;
                    if (ccdType4 == "1010")
                        pointNum = 512;
                    break;
                case "2":
                    pointNum = 2048;
                    if (ccdType4 == "2100")
                        pointNum = 512;
                    break;
                case "3":
                    pointNum = 4096;
                    if (ccdType4 == "3030" || ccdType4 == "3330")
                        pointNum = 2048;
                    break;
                case "4":
                    pointNum = 3648;
                    break;
                case "5":
                    if (ccdType4 == "5000" || ccdType4 == "5020" || ccdType4 == "5001" || ccdType4 == "5330")
                    {
                        pointNum = 2048;
                    }                      
                    else if (ccdType4 == "5111" || ccdType4 == "5003")
                    {
                        pointNum = 2068;
                    }
                    else if (ccdType4 == "5520")
                    {
                        pointNum = 2068;
                    }
                    else if (ccdType4 == "5105")
                    {
                        pointNum = 3100;
                    }
                    else if (ccdType4 == "5100")//5100较为特殊，需要根据有效像素范围计算
                    {
                        // For code 5100 the size comes from the device's used-pixel range. Start 0
                        // and end 2047 give 2047 - 0 + 1 = 2048, and start 100 with end 1099 give
                        // 1000. An empty or inverted range throws.
                        int startPixel = getUsedPixelStart();
                        int endPixel = getUsedPixelEnd(2047);
                        if (startPixel == -1 || endPixel == -1 || startPixel >= endPixel)
                        {
                            throw new Exception($"Pixel Range from:{startPixel} to:{endPixel} invalid, please reset!");
                        }

                        pointNum = endPixel - startPixel + 1;
                    }
                    else if (ccdType4 == "5334" || ccdType4 == "5040" || ccdType4 == "5034")
                    {
                        pointNum = 4096;
                    }
                    break;
                case "6":
                    pointNum = 1024;
                    break;
                case "8":
                    pointNum = 512;
                    if (ccdType4 == "8600")
                    {
                        pointNum = 256;
                    }
                    break;
            }

            return pointNum;
        }

        /// <summary>
        /// 根据Pn号获取光谱仪CCD 像素点个数
        /// </summary>
        /// <param name="pn">光谱仪Pn字符串，如：EPP2000-C25-1008-005-SR
        /// </param>
        /// <returns></returns>
        public int GetCCDSize(string pn)
        {
            // Performs the same lookup as the two-argument overload, without the USB serial.
            string ccdType = pn.Substring(3, 1);
            string ccdType4 = pn.Substring(3, 4);

            int pointNum = 2048;

            switch (ccdType)
            {
                case "1":
                    pointNum = 1024;
                    if (ccdType4 == "1010")
                        pointNum = 512;
                    break;
                case "2":
                    pointNum = 2048;
                    if (ccdType4 == "2100")
                        pointNum = 512;
                    break;
                case "3":
                    pointNum = 4096;
                    if (ccdType4 == "3030" || ccdType4 == "3330")
                        pointNum = 2048;
                    break;
                case "4":
                    pointNum = 3648;
                    break;
                case "5":
                    if (ccdType4 == "5000" || ccdType4 == "5020" || ccdType4 == "5001" || ccdType4 == "5330")
                    {
                        pointNum = 2048;
                    }
                    else if (ccdType4 == "5111" || ccdType4 == "5003")
                    {
                        pointNum = 2068;
                    }
                    else if (ccdType4 == "5520")
                    {
                        pointNum = 2068;
                    }
                    else if (ccdType4 == "5105")
                    {
                        pointNum = 3100;
                    }
                    else if (ccdType4 == "5100")//5100较为特殊，需要根据有效像素范围计算
                    {
                        int startPixel = getUsedPixelStart();
                        int endPixel = getUsedPixelEnd(2047);
                        if (startPixel == -1 || endPixel == -1 || startPixel >= endPixel)
                        {
                            throw new Exception($"Pixel Range from:{startPixel} to:{endPixel} invalid, please reset!");
                        }

                        pointNum = endPixel - startPixel + 1;
                    }
                    else if (ccdType4 == "5334" || ccdType4 == "5040" || ccdType4 == "5034")
                    {
                        pointNum = 4096;
                    }
                    break;
                case "6":
                    pointNum = 1024;
                    break;
                case "8":
                    pointNum = 512;
                    if (ccdType4 == "8600")
                    {
                        pointNum = 256;
                    }
                    break;
            }

            return pointNum;
        }

        #endregion

        #region 亚像素算法(Centroid)

        /// <summary>
        /// Created on the first CalcCentroid call and reused for the life of this instance.
        /// </summary>
        private SpectrumCentroid _spectrumCentroid;
        private SpectrumCentroid SpectrumCentroid
        {
            get
            {
                if (_spectrumCentroid == null)
                {
                    _spectrumCentroid = new SpectrumCentroid();
                }
                return _spectrumCentroid;
            }
        }

        /// <summary>
        /// 亚像素算法
        /// </summary>
        /// <param name="wavelength"></param>
        /// <param name="intensity"></param>
        /// <returns></returns>
        public double CalcCentroid(double[] wavelength, double[] intensity)
        {
            return SpectrumCentroid.CalcCentroid(wavelength, intensity);
        }

        #endregion

        public string getCaseTEMP()
        {
            // Returns null if the native read fails; otherwise it returns the full TEMP_SIZE
            // buffer as ASCII text.
            byte[] pData = new byte[PT50030INFSize.TEMP_SIZE];
            bool ret = PT50030dll.getCaseTEMP(pData);

            if (!ret)
                return null;
            else
                return System.Text.Encoding.ASCII.GetString(pData);
        }

        public bool getSubSpectrometerCount(out int count, List<Model.SpectrometerPartInfo> spectrometerInfo)
        {
            // pData[0] is the part count. After it come 16-bit big-endian values: count total
            // pixel counts followed by count start/end pairs, count * 3 values in all. With count
            // 2 the values might be 2048, 512, 0, 2047, 0, 511. Parts are appended to the caller's
            // list, which is not cleared first.
            byte[] pData = new byte[100];
            bool ret = PT50030dll.getSubSpectrometerCount(pData, 100);
            count = pData[0];

            List<int> dataList = new List<int>();

            for (int i = 0; i < count * 3 && ret; i++)
            {
                int pixelValue = (pData[i * 2 + 1] << 8) + pData[i * 2 + 2];
                dataList.Add(pixelValue);
            }

            // On native failure the method still returns true and reports two parts of 2048 and
            // 512 pixels with full ranges.
            if (!ret)
            {
                count = 2;

                spectrometerInfo.Add(new Model.SpectrometerPartInfo()
                {
                    TotalPixelCount = 2048,
                    StartPixel = 0,
                    EndPixel = 2047
                });

                spectrometerInfo.Add(new Model.SpectrometerPartInfo()
                {
                    TotalPixelCount = 512,
                    StartPixel = 0,
                    EndPixel = 511
                });
                return true;
            }
            else
            {
                // If the last value read is 0, the ranges are treated as unset and each part spans
                // 0 to its total minus one, so a total of 512 gives 0 to 511. With count 0,
                // dataList is empty and LastOrDefault gives 0, so nothing is added.
                if (dataList.LastOrDefault() == 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        spectrometerInfo.Add(new Model.SpectrometerPartInfo()
                        {
                            TotalPixelCount = dataList[i],
                            StartPixel = 0,
                            EndPixel = dataList[i] - 1
                        });
                    }
                }
                else
                {
                    // The pairs follow the totals, so part i's start is value count + 2i and its
                    // end is value count + 2i + 1. With count 2, part 1 reads values 4 and 5.
                    for (int i = 0; i < count; i++)
                    {
                        spectrometerInfo.Add(new Model.SpectrometerPartInfo()
                        {
                            TotalPixelCount = dataList[i],
                            StartPixel = dataList[i * 2 + count],
                            EndPixel = dataList[i * 2 + count + 1]
                        });
                    }
                }

                return true;
            }
        }

        public bool getSubSpectrometerCfg(out int count, List<Model.SpectrometerPartInfo> spectrometerInfo)
        {
            //初始化
            count = 2;
            // Fills spectrometerInfo first so the gain loop below has entries to update. The list
            // must hold at least as many entries as the config reports, or the indexing throws.
            // Both outcomes return true.
            getSubSpectrometerCount(out count, spectrometerInfo);

            byte[] pData = new byte[100];
            bool ret = PT50030dll.getSubSpectrometerCfg(pData, 100);
            if (ret)
            {
                // Each part is an 8-byte record after the count byte. Only the four-byte gain at
                // record offset 4 (pData[i*8+5]) is copied into the list, decoded by BitConverter
                // in the machine's byte order.
                count = pData[0];

                for (int i = 0; i < count; i++)
                {
                    int startPixel = pData[i * 8 + 1];
                    int endPixel = pData[i * 8 + 2];
                    int index = pData[i * 8 + 3];
                    int mixstatus = pData[i * 8 + 4];
                    float gain = BitConverter.ToSingle(pData, i * 8 + 5);

                    spectrometerInfo[i].Gain = gain;
                }

                return true;
            }
            else
            {
                count = 2;

                return true;
            }
        }

        public bool setSubSpectrometerCfg(List<Model.SpectrometerPartInfo> spectrometerInfo)
        {
            // The layout is a count byte, then for each part the start and end as big-endian
            // 16-bit values followed by four gain bytes in machine byte order, eight bytes per
            // part. The 100-byte buffer holds at most 12 parts (12 * 8 + 1 = 97 bytes), and a 13th
            // throws. Two parts send 17 bytes.
            byte[] pData = new byte[100];
            pData[0] = (byte)spectrometerInfo.Count;

            for (int i = 0; i < spectrometerInfo.Count; i++)
            {
                var spectrumInfo = spectrometerInfo[i];

                pData[i * 8 + 1] = (byte)((spectrumInfo.StartPixel & 0xFF00) >> 8);
                pData[i * 8 + 2] = (byte)(spectrumInfo.StartPixel & 0x00FF);

                pData[i * 8 + 3] = (byte)((spectrumInfo.EndPixel & 0xFF00) >> 8);
                pData[i * 8 + 4] = (byte)(spectrumInfo.EndPixel & 0x00FF);

                byte[] gainData = BitConverter.GetBytes(spectrumInfo.Gain);
                for (int j = 0; j < 4 && j < gainData.Length; j++)
                {
                    pData[i * 8 + 5 + j] = gainData[j];
                }
            }

            return PT50030dll.setSubSpectrometerCfg(pData, spectrometerInfo.Count * 8 + 1);
        }

        public bool setCurrentMeter(byte meterIndex)
        {
            return PT50030dll.setCurrentMeter(meterIndex);
        }

        public bool refreshAfterCurrentMeterChange()
        {
            return PT50030dll.refreshAfterCurrentMeterChange();
        }

        public byte getXenonFrequency()
        {
            return PT50030dll.getXenonFrequency();
        }

        public bool setXenonFrequency(byte frequency)
        {
            return PT50030dll.setXenonFrequency(frequency);
        }

        public bool readCustomData(byte[] data, int count)
        {
            // A null buffer, or a count outside 1 to 1024, returns false without reaching the
            // device; the buffer's length is not checked against count.
            if (data == null || count < 1 || count > 1024)
            {
                return false;
            }

            return PT50030dll.readCustomData(data, count);
        }

        public bool writeCustomData(byte[] data, int count)
        {
            // Applies the same checks as readCustomData before the buffer is written to the
            // device.
            if (data == null || count < 1 || count > 1024)
            {
                return false;
            }

            return PT50030dll.writeCustomData(data, count);
        }
    }
}
