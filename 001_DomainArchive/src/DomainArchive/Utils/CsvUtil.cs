/*
 * Reads and appends CSV rows through CsvHelper with invariant culture. Every writer opens its file
 * in append mode, so callers that want a fresh file delete it first. The reader returns each
 * record as a string array with no header handling, and IrradianceService indexes those arrays by
 * column.
 */
using CsvHelper;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DomainArchive.Utils
{
    public static class CsvUtil
    {
        /// <summary>
        /// Formats each double with the given format string before passing the rows on.
        /// ToString(format) uses the current culture, and an empty format gives the general format.
        /// </summary>
        public static async Task WriteAppendAsync(string filePath, IList<List<double>> rows, string formater = "")
        {
            var dataGrid = rows
                .Select(x => x.Select(item => item.ToString(formater)).ToList())
                .ToList();

            await WriteAppendAsync(filePath, dataGrid);
        }

        public static async Task WriteAppendAsync(string filePath, IList<List<string>> rows)
        {
            // Passing true appends to an existing file and creates a missing one.
            using (var writer = new StreamWriter(filePath, true))
            {
                using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
                {
                    var count = 0;
                    foreach (var row in rows)
                    {
                        foreach (var field in row)
                        {
                            csv.WriteField(field);
                        }
                        csv.NextRecord();

                        count++;
                        // Flushes the stream every 1000 rows and once more at the end.
                        if (count % 1000 == 0)
                        {
                            await writer.FlushAsync();
                        }
                    }

                    await writer.FlushAsync();
                }
            }
        }

        /// <summary>
        /// Appends the whole array as a single record.
        /// </summary>
        public static async Task WriteAppendAsync(string filePath, string[] list)
        {
            using (var writer = new StreamWriter(filePath, true))
            {
                using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
                {
                    foreach (var field in list)
                    {
                        csv.WriteField(field);
                    }
                    csv.NextRecord();

                    await writer.FlushAsync();
                }
            }
        }

        public static async Task<List<string[]>> ReadAsync(string filePath)
        {
            var res = new List<string[]>();

            using (var textReader = File.OpenText(filePath))
            {
                using (var csv = new CsvParser(textReader, CultureInfo.InvariantCulture))
                {
                    while (true)
                    {
                        // A null row marks the end of the file.
                        var row = await csv.ReadAsync();
                        if (row == null)
                        {
                            break;
                        }

                        res.Add(row);
                    }
                }
            }

            return res;
        }
    }
}
