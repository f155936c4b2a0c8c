/*
 * Exercises helpers from the DomainArchive and logging libraries with xUnit. It covers settings
 * saved through UserCfgService to both the UserCfg object and its ini file, CSV append and read,
 * numeric and bit helpers, two-language string lookup, and the logger's file output. The settings
 * and CSV tests work on temporary files and delete them at the end. The logging test reads every
 * file in the logs folder under the application base directory.
 */
using DomainArchive.Configurations;
using DomainArchive.Localizes;
using DomainArchive.Utils;
using Gallavio.Common.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace SpectrometerToolkit.Tests
{
    public class DomainArchiveTests
    {
        [Fact]
        public void UserCfgServiceSavesIntoThePropertyAndTheIniFile()
        {
            // GetTempFileName creates the file, and it is given a UserCfg section so the service
            // has an existing ini to update.
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "[UserCfg]\nLanguage = 0\n");
            var userCfg = new UserCfg { CfgFilePath = path };
            var service = new UserCfgService(userCfg);

            // Save takes either a section and a key, or a key alone, and the checks below expect
            // both forms to land in the same UserCfg section.
            Assert.True(service.Save("UserCfg", "SaveFilePrefix", "spectrum"));
            Assert.True(service.Save("UserCfg", "Language", 1));
            Assert.True(service.Save("ShowIrradiance", true));
            Assert.True(service.Save("IrradianceAngle", 12.5f));
            Assert.True(service.Save("AcquireInterval", 300));
            Assert.True(service.Save("SaveFileDate", "yyyyMMdd"));

            Assert.Equal("spectrum", userCfg.SaveFilePrefix);
            Assert.Equal(1, userCfg.Language);
            Assert.True(userCfg.ShowIrradiance);
            Assert.Equal(12.5f, userCfg.IrradianceAngle);
            Assert.Equal(300, userCfg.AcquireInterval);
            // Spaces are stripped so the checks hold whether or not the writer puts spaces around
            // the equals sign; true is expected as "True", as bool.ToString gives.
            var lines = File.ReadAllLines(path).Select(l => l.Replace(" ", "")).ToList();
            Assert.Contains("SaveFilePrefix=spectrum", lines);
            Assert.Contains("Language=1", lines);
            Assert.Contains("ShowIrradiance=True", lines);
            Assert.Contains("IrradianceAngle=12.5", lines);
            Assert.Contains("AcquireInterval=300", lines);
            Assert.Contains("SaveFileDate=yyyyMMdd", lines);

            // A section other than UserCfg is rejected with ArgumentException, for a string value
            // and for a numeric one.
            Assert.Throws<ArgumentException>(() => service.Save("Other", "SaveFilePrefix", "x"));
            Assert.Throws<ArgumentException>(() => service.Save("Other", "Language", 1));
            File.Delete(path);
        }

        [Fact]
        public async Task CsvWriteAppendThenRead()
        {
            var path = Path.GetTempFileName();
            // The temp file is deleted so the first append has to create it.
            File.Delete(path);
            // Three overloads are used: a list of string rows, a single string row and a list of
            // double rows. The field "a,b" must come back as one field, so its comma cannot act as
            // a separator.
            await CsvUtil.WriteAppendAsync(path, new List<List<string>> { new List<string> { "1", "a,b" } });
            await CsvUtil.WriteAppendAsync(path, new[] { "2", "c" });
            await CsvUtil.WriteAppendAsync(path, new List<List<double>> { new List<double> { 3, 0.5 } });

            var rows = await CsvUtil.ReadAsync(path);
            Assert.Equal(new[] { "1", "a,b" }, rows[0]);
            Assert.Equal(new[] { "2", "c" }, rows[1]);
            Assert.Equal(new[] { "3", "0.5" }, rows[2]);
            File.Delete(path);
        }

        [Fact]
        public void NumericHelpers()
        {
            var source = new[] { 1.0, 2.0, 4.0 };
            // Targets outside the array clamp to its ends. 3.1 is 0.9 from 4 and 1.1 from 2, so
            // index 2 is expected. 2.9 is 0.9 from 2, so index 1 is expected.
            Assert.Equal(0, ArrayUtil.GetClosestIndex(source, -5));
            Assert.Equal(1, ArrayUtil.GetClosestIndex(source, 2));
            Assert.Equal(2, ArrayUtil.GetClosestIndex(source, 3.1));
            Assert.Equal(1, ArrayUtil.GetClosestIndex(source, 2.9));
            Assert.Equal(2, ArrayUtil.GetClosestIndex(source, 10));

            // Ties go to the first maximum: 9 sits at indexes 2 and 3, and 2 is expected. An empty
            // array throws instead of returning an index.
            Assert.Equal(2, new[] { 3, 1, 9, 9 }.MaxIndex());
            Assert.Throws<InvalidOperationException>(() => new int[0].MaxIndex());

            // A null value and an empty string both fall back to the supplied default.
            Assert.Equal(7, ((object)null).ToInt(7));
            Assert.Equal(7, "".ToInt(7));
            Assert.Equal(42, "42".ToInt());
            Assert.Equal(3f, ((object)null).ToFloat(3));
            Assert.Equal(1.5f, "1.5".ToFloat());

            // Bits are counted from zero: 5 is binary 101, so bit 2 is set and bit 1 is clear.
            Assert.True(BitwiseUtil.IsBitSet(5, 2));
            Assert.False(BitwiseUtil.IsBitSet(5, 1));
        }

        [Fact]
        public void LocalizeInBothLanguages()
        {
            var localize = new Localize(new LocalizeProvider());
            localize.InitilizeLanguage(0);
            Assert.Equal("无效参数", localize.GetString(LocalizeConstant.INVALID_PARAMETER));
            localize.InitilizeLanguage(1);
            Assert.Equal("Invalid parameter", localize.GetString(LocalizeConstant.INVALID_PARAMETER));
            // DEVICE_STATE takes its text from the extra argument, and both the int 1 and the bool
            // false are accepted.
            Assert.Equal("Device connected", localize.GetString(LocalizeConstant.DEVICE_STATE, 1));
            Assert.Equal("No device connected", localize.GetString(LocalizeConstant.DEVICE_STATE, false));
            Assert.Equal("System exception: boom", localize.GetFormatString(LocalizeConstant.SYSTEM_EXCEPTION, new Exception("boom")));
            // An unknown key comes back unchanged instead of throwing.
            Assert.Equal("NOT_A_KEY", localize.GetString("NOT_A_KEY"));
        }

        [Fact]
        public void LoggerWritesMessageAndExceptionToTheLogFile()
        {
            var logger = new Logger<DomainArchiveTests>();
            logger.Error(new InvalidOperationException("lamp failure"), "acquire failed");
            logger.Debug("debug value 12345");
            // The flush makes sure NLog has written its buffered messages before the files are
            // read.
            NLog.LogManager.Flush();

            // All files in the folder are joined, so the checks don't depend on the log file name.
            // The exception is expected with its full type name and message.
            var text = string.Join("\n", Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "logs")).Select(File.ReadAllText));
            Assert.Contains("acquire failed", text);
            Assert.Contains("System.InvalidOperationException: lamp failure", text);
            Assert.Contains("debug value 12345", text);
        }
    }
}
