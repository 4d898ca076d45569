/*
 * Maps a relative path to a file under rootFolder in the application's base directory and creates
 * that file's folder first.
 */
using System;
using System.IO;

namespace IxteLix.Web.Common
{
    public static class FilesService
    {
        public static string GetPhysicalPath(string path, string rootFolder)
        {
            // Backslashes become slashes and leading slashes are trimmed, so Path.Combine cannot
            // treat the path as rooted; for example, "\reports\a.pdf" with "files" gives
            // base/files/reports/a.pdf.
            var physicalPath = Path.Combine(AppContext.BaseDirectory, rootFolder, path.Replace('\\', '/').TrimStart('/'));
            Directory.CreateDirectory(Path.GetDirectoryName(physicalPath));
            return physicalPath;
        }
    }
}
