/*
 * Writes one file part of a multipart body. It writes the ASCII part header, then copies the raw
 * bytes of the source stream, then a line break. The file name in the header is the part name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Peldevio.Guardian.Backend.Encoding.Mime
{
    public sealed class StreamMimeBody : IMimeBody
    {
        private readonly string _name;
        private readonly Stream _stream;
        private readonly string _mimeType;

        public StreamMimeBody(string name, Stream stream)
        {
            _name = name;
            _stream = stream;
        }

        public StreamMimeBody(string name, Stream stream, string mimeType)
            : this(name, stream)
        {
            _mimeType = mimeType;
        }

        public void GetContent(string boundary, Stream targetStream)
        {
            StreamWriter writer = new StreamWriter(targetStream, System.Text.Encoding.ASCII);
            // Parts built without a MIME type are labelled application/octet-stream.
            writer.Write(HttpMultipartProtocol.GetMultipartPostParameterFile(_name, _name, boundary, _mimeType ?? "application/octet-stream"));
            // The flush must come before CopyTo so the header bytes reach the target ahead of the
            // payload.
            writer.Flush();
            // Copying starts at the source stream's current position and does not rewind it.
            _stream.CopyTo(targetStream);
            writer.WriteLine();
            // The writer is flushed but never disposed, so targetStream stays open for the next
            // part.
            writer.Flush();
        }
    }
}
