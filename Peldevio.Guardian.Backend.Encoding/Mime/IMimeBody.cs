/*
 * Defines one method for writing body content, given a boundary string, into a caller-supplied
 * stream.
 */
using System.IO;

namespace Peldevio.Guardian.Backend.Encoding.Mime
{
    public interface IMimeBody
    {
        void GetContent(string boundary, Stream targetStream);
    }
}
