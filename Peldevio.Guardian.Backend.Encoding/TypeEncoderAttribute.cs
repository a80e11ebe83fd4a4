/*
 * Attaches an encoder type to enums, classes, structs, parameters or return values. It is allowed
 * once per target, not inherited, and the type is stored unchecked.
 */
using System;

namespace Peldevio.Guardian.Backend.Encoding
{
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
    public sealed class TypeEncoderAttribute : Attribute
    {
        public TypeEncoderAttribute(Type encoderType)
        {
            EncoderType = encoderType;
        }

        public Type EncoderType { get; set; }
    }
}
