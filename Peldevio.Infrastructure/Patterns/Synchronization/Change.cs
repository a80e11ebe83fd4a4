using System;

namespace Peldevio.Infrastructure.Patterns.Synchronization
{
    /// <summary>
    /// Represents a single change to a data entity, which is some data associated with a change type.
    /// </summary>
    public struct Change
    {
        /// <summary>
        /// The type of change.
        /// </summary>
        public readonly ChangeType Type;

        /// <summary>
        /// The associated data for the change.
        /// </summary>
        public readonly object Data;

        /// <summary>
        /// Initializes a change out of the specified type and data.
        /// </summary>
        /// <param name="type">The type of change.</param>
        /// <param name="data">The data associated with the change.</param>
        public Change(ChangeType type, object data)
        {
            Type = type;
            Data = data;
        }

        /// <summary>
        /// Implicitly converts a change to a tuple.
        /// </summary>
        /// <param name="change">The change to convert.</param>
        /// <returns>The tuple that represents this change.</returns>
        public static implicit operator Tuple<ChangeType, object>(Change change)
        {
            return new Tuple<ChangeType, object>(change.Type, change.Data);
        }

        /// <summary>
        /// Implicitly converts a tuple to a change.
        /// </summary>
        /// <param name="tuple">The tuple to convert.</param>
        /// <returns>The change that this tuple represents.</returns>
        public static implicit operator Change(Tuple<ChangeType, object> tuple)
        {
            return new Change(tuple.Item1, tuple.Item2);
        }
    }
}
