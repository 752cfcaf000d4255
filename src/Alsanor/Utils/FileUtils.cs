/*
 * File helpers: touching and reading write times swallow every error, while deleting logs a
 * warning first.
 */
using System;
using System.IO;

namespace Alsanor.Utils
{
    public class FileUtils
    {
        public FileUtils()
        {
        }

        public static void Touch(string fileName)
        {
            try
            {
                // A missing file is created empty; an existing file keeps its contents and only
                // gets a new write time.
                if (!File.Exists(fileName))
                {
                    var stream = File.Open(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                    stream.Close();
                    stream.Dispose();
                }

                File.SetLastWriteTimeUtc(fileName, DateTime.UtcNow);
            }
            catch
            {
            }
        }

        public static DateTime GetLastWriteUtcTime(string fileName)
        {
            try
            {
                // A missing file, or any exception, yields DateTime.MinValue, which sorts before
                // every real write time.
                return File.Exists(fileName) ? File.GetLastWriteTimeUtc(fileName) : DateTime.MinValue;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        public static void SafeDeleteFile(string fileName)
        {
            // Exceptions from the delete are not caught and reach the caller.
            if (File.Exists(fileName))
            {
                Log.Warning("removing " + fileName);
                File.Delete(fileName);
            }
        }
    }
}
