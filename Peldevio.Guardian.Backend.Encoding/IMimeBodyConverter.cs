/*
 * Contract for turning an arbitrary object into one multipart body part.
 */
using System;
using System.Text;

using Peldevio.Guardian.Backend.Encoding.Mime;

namespace Peldevio.Guardian.Backend.Encoding
{
    public interface IMimeBodyConverter
    {
        IMimeBody Convert(object source);
    }
}
