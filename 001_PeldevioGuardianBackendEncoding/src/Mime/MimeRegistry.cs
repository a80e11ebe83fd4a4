using System;
using System.IO;

using Microsoft.Win32;

namespace Peldevio.Guardian.Backend.Encoding.Mime
{
    public static class MimeRegistry
    {
        public static string GetContentTypeFromFile(string filename)
        {
            return GetContentTypeFromExtension(Path.GetExtension(filename));
        }

        public static string GetContentTypeFromExtension(string filename)
        {
            RegistryKey rk = Registry.ClassesRoot.OpenSubKey(filename);
            object contentType = rk == null ? null : rk.GetValue("Content-Type");
            return contentType == null ? "application/octet-stream" : contentType.ToString();
        }
    }
}
