/*
 * Maps a file name or extension to a content type. It reads the Content-Type value under the
 * extension's key in the Windows registry classes root, and falls back to
 * application/octet-stream.
 */
using System;
using System.IO;

using Microsoft.Win32;

namespace Peldevio.Guardian.Backend.Encoding.Mime
{
    public static class MimeRegistry
    {
        public static string GetContentTypeFromFile(string filename)
        {
            // Path.GetExtension keeps the leading dot, for example ".png", which is the form the
            // registry keys use.
            return GetContentTypeFromExtension(Path.GetExtension(filename));
        }

        public static string GetContentTypeFromExtension(string extension)
        {
            RegistryKey key = Registry.ClassesRoot.OpenSubKey(extension);
            object contentType = key == null ? null : key.GetValue("Content-Type");
            return contentType == null ? "application/octet-stream" : contentType.ToString();
        }
    }
}
