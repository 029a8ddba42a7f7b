/*
 * Writes timestamped diagnostic lines to a text file in a logs folder under a directory the caller
 * chooses. CreateLogFile must run first: it deletes old .txt logs, closes any earlier writer and
 * opens a new file, keeping the stream and writer in static fields that both WriteLine overloads
 * share. Until that succeeds, WriteLine discards its message without error.
 */
using System;
using System.Text;
using System.IO;

namespace Plugin.TalroVik.Abstractions
{
    /// <summary>
    /// Debug Information
    /// This class provide the function to write the debug message
    /// </summary>
    public class MPosDebug
    {
        static FileStream fileStream;
        static StreamWriter streamWrite;
        public static void CreateLogFile(string location)
        {
            // The file name uses this stamp, which only resolves to the second, so with
            // FileMode.CreateNew a second call within the same second throws because the file
            // already exists.
            string dateStampFileFormat = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
            string logDirFullPath = Path.Combine(location, "logs");
            string logFileFullPath;

            if (!Directory.Exists(logDirFullPath))
            {
                Directory.CreateDirectory(logDirFullPath);
            }

            DirectoryInfo logDirFolder = new DirectoryInfo(logDirFullPath);
            foreach (FileInfo fi in logDirFolder.GetFiles())
            {
                if (fi.Extension != ".txt")
                {
                    continue;
                }

                // Deletes only .txt files created more than three days ago; other files in the
                // folder stay.
                if (fi.CreationTime<DateTime.Now.AddDays(-3))
                {
                    fi.Delete();
                }
            }

            logFileFullPath = Path.Combine(logDirFullPath, "log");
            // The new file is not open yet, so this line goes to the previous log if one is open
            // and is dropped on a first call.
            MPosDebug.WriteLine("Creating log file at " + logFileFullPath);

            // Disposing the writer also closes its FileStream; clearing the field first means a
            // failed file creation leaves WriteLine writing nothing rather than using a closed
            // writer.
            streamWrite?.Dispose();
            streamWrite = null;
            fileStream = new FileStream(logFileFullPath + "_" + dateStampFileFormat + ".txt", FileMode.CreateNew);
            streamWrite = new StreamWriter(fileStream, Encoding.UTF8);
        }

        public static void WriteLine(string log, string id)
        {
            // Commas in the message become periods before the prefix is added, so the comma after
            // the id survives: "a,b" with id "7" gives "<time>:\t(7),\ta.b".
            log = log.Replace(",", ".");
            log = $"{DateTime.Now}:\t({id}),\t{log}";

            // Both layers are flushed after each line so every entry is written out at once.
            if (fileStream != null && streamWrite != null)
            {
                streamWrite.WriteLine(log);
                streamWrite.Flush();
                fileStream.Flush();
            }
        }

        public static void WriteLine(string log)
        {
            log = log.Replace(",", ".");
            log = $"{DateTime.Now}:\t{log}";

            if (fileStream != null && streamWrite != null)
            {
                streamWrite.WriteLine(log);
                streamWrite.Flush();
                fileStream.Flush();
            }
        }
    }
}
