using System;
using System.IO;

namespace GpsClient
{
    public static class Util
    {
        /// <summary>
        /// A file in the given directory, named after the current time: yyyyMMddHHmmss.extension.
        /// </summary>
        public static FileInfo GetExportFilePath(string directory, string extension)
        {
            return new FileInfo(Path.Combine(directory, DateTime.Now.ToString("yyyyMMddHHmmss") + "." + extension));
        }
    }
}
