/*
 * Reads resources embedded in an assembly's manifest, either by a fully qualified name on an
 * Assembly or by a name relative to a Type's namespace. Every path ends in the Assembly overload
 * of GetResourceStream, which turns a missing resource into InvalidOperationException naming the
 * path. The text overloads wrap that stream in a StreamReader with the given encoding and read it
 * to the end.
 */
namespace Peldevio.Infrastructure.IO
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text;

    /// <summary>
    /// Provides common functionality for embedded resource files.
    /// </summary>
    public static class ResourceUtilities
    {
        /// <summary>
        /// Gets a <see cref="String"/> representation of the resource specified.
        /// </summary>
        /// <remarks>
        /// Example: type.GetTextResource("SomeDirectory\SomeSubDirectory\SomeFile.Extension");
        /// </remarks>
        /// <param name="type">The <see cref="Type"/> to interrogate.</param>
        /// <param name="relativePath">The relative path from <paramref name="type"/> to reference.</param>
        /// <param name="encoding">The <see cref="Encoding"/> to apply.</param>
        /// <returns>A <see cref="String"/>.</returns>
        public static String GetTextResource(this Type type, String relativePath, Encoding encoding)
        {
            // Disposing the reader also closes the resource stream, so the text overloads leave
            // nothing open. The encoding is only the starting choice: this StreamReader
            // constructor detects byte order marks, so a marked resource is read in the encoding
            // its mark names.
            using (var reader = new StreamReader(type.GetResourceStream(relativePath), encoding))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Gets a <see cref="String"/> representation of the resource specified.
        /// </summary>
        /// <remarks>
        /// Example: Assembly.GetExecutingAssembly().GetTextResource("AssemblyRootDir.SomeDirectory.SomeSubDirectory.SomeFile.Extension");
        /// </remarks>
        /// <param name="assembly">The <see cref="Assembly"/> to interrogate.</param>
        /// <param name="qualifiedPath">The relative path from <paramref name="assembly"/> to reference.</param>
        /// <param name="encoding">The <see cref="Encoding"/> to apply.</param>
        /// <returns>A <see cref="String"/>.</returns>
        public static String GetTextResource(this Assembly assembly, String qualifiedPath, Encoding encoding)
        {
            // Same as the Type overload, except qualifiedPath must already be the full manifest
            // name, such as "MyRoot.Data.Config.xml".
            using (var reader = new StreamReader(assembly.GetResourceStream(qualifiedPath), encoding))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Gets a <see cref="Stream"/> to the specified resource.
        /// </summary>
        /// <param name="type">The <see cref="Type"/> to interrogate.</param>
        /// <param name="relativePath">The relative path from <paramref name="type"/> to reference.</param>
        /// <returns>A <see cref="Stream"/>.</returns>
        public static Stream GetResourceStream(this Type type, String relativePath)
        {
            // The manifest name is the type's namespace, a dot, then relativePath. A type in
            // namespace "A.B" with relativePath "Res.Text.txt" gives "A.B.Res.Text.txt", and a
            // type with no namespace gives a name starting with a dot.
            return type.Assembly.GetResourceStream(type.Namespace + "." + relativePath);
        }

        /// <summary>
        /// Gets a <see cref="Stream"/> to the specified resource.
        /// </summary>
        /// <param name="assembly">The <see cref="Assembly"/> to interrogate.</param>
        /// <param name="qualifiedPath">The relative path from <paramref name="assembly"/> to reference.</param>
        /// <returns>A <see cref="Stream"/>.</returns>
        public static Stream GetResourceStream(this Assembly assembly, String qualifiedPath)
        {
            // GetManifestResourceStream returns null instead of throwing when no resource has this
            // exact name.
            var stream = assembly.GetManifestResourceStream(qualifiedPath);

            if (stream == null)
            {
                throw new InvalidOperationException("Invalid resource file specified: " + qualifiedPath);
            }

            // The caller owns the returned stream and must dispose it.
            return stream;
        }
    }
}
