/*
 * Formats a path relative to a base folder using forward slashes, a leading slash and no trailing
 * slash.
 */
using System;
using System.IO;

namespace ExtraSyringeCustomization.Utils
{
    public static class PathUtil
    {     
        public static string NiceRelativePath(string relativeTo, string path)
        {
            path = path.Replace(Path.DirectorySeparatorChar, '/');
            var relativePath = Path.GetRelativePath(relativeTo.Replace('/', Path.DirectorySeparatorChar), path.EndsWith('/') ? path : path + "/").Replace(Path.DirectorySeparatorChar, '/');
            // Example: "/cfg/syringes" relative to "/cfg" gives "/syringes". The base folder
            // itself gives an empty result, because "." is dropped and the lone slash is trimmed.
            if (relativePath == ".")
            {
                relativePath = "";
            }

            relativePath = '/' + relativePath;
            if (relativePath.EndsWith("/"))
                relativePath = relativePath.Substring(0, relativePath.Length - 1);

            return relativePath;
        }
    }
}
