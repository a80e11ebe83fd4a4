/*
 * Writes one text form field as a multipart part, with header and value encoded together in the
 * encoding given at construction.
 */
using System.IO;
using System.Text;

namespace Peldevio.Guardian.Backend.Encoding.Mime
{
    public class StringMimeBody : IMimeBody
    {
        private readonly System.Text.Encoding _encoding;
        private readonly string _name;
        private readonly string _value;

        public StringMimeBody(System.Text.Encoding encoding, string name, string value)
        {
            _encoding = encoding;
            _name = name;
            _value = value;
        }

        public void GetContent(string boundary, Stream targetStream)
        {
            // No terminating boundary is written here; the caller appends GetPostParametersEnd
            // after the last part.
            byte[] bytes = _encoding.GetBytes(HttpMultipartProtocol.GetMultipartPostParameter(_name, _value, boundary));
            targetStream.Write(bytes, 0, bytes.Length);
        }
    }
}
