/*
 * Contract for a two-way conversion of values, both sides typed as object.
 */
using System.Text;

namespace Peldevio.Guardian.Backend.Encoding
{
    public interface ITypeEncoder
    {
        object Encode(object source);
        object Decode(object source);
    }
}
