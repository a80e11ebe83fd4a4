using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;

namespace Peldevio.Infrastructure
{
    /// <summary>
    /// http://stackoverflow.com/questions/9195301/conditional-compilation-vs-debug-assert
    /// </summary>
    public static class EventExtensions
    {
        // This avoids having to call String.Format for each call to OnPropertyChanged,
        // and therefore saves some run time for WPF apps.

        private const string PropertyChangedExceptionMessage =
            "OnPropertyChanged was invoked with invalid property name {0}: " +
            "{0} is not a public property of {1}.";

        /// <summary>
        /// This method allows you to replace this code:
        /// <code>
        /// if (this.Disposed != null)
        ///     this.Disposed(this, null);
        /// </code>
        /// with this code:
        /// <code>
        /// this.Disposed.Raise(this, null);
        /// </code>
        /// Both approaches produce equivalent results. By using this version, the Event being invoked only
        /// needs to be evaluated once and is thread-safe.
        /// </summary>
        /// <param name="this">The method being extended.</param>
        /// <param name="sender">The sender whom invoked the event.</param>
        public static void Raise(this EventHandler @this, object sender)
        {
            var handler = @this;
            if (handler != null)
                handler(sender, EventArgs.Empty);
        }

        /// <summary>
        /// This method allows you to replace this code:
        /// <code>
        /// if (this.PropertyChanged != null)
        ///     this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        /// </code>
        /// with this code:
        /// <code>
        /// this.PropertyChanged.Raise(this, new PropertyChangedEventArgs(propertyName));
        /// </code>
        /// Both approaches produce equivalent results. By using this version, the Event being invoked only
        /// needs to be evaluated once and is thread-safe.
        /// </summary>
        /// <typeparam name="TArgs">The type of the event argument.</typeparam>
        /// <param name="this">The method being extended.</param>
        /// <param name="sender">The sender whom invoked the event.</param>
        /// <param name="args">The event argument.</param>
        public static void Raise<TArgs>(this EventHandler<TArgs> @this, object sender, TArgs args) where TArgs : EventArgs
        {
            var handler = @this;
            if (handler != null)
                handler(sender, args);
        }

        public static TArgs RaiseDefault<TArgs>(this EventHandler<TArgs> @this, object sender) where TArgs : EventArgs, new()
        {
            // create a default instance of the event's handler's dynamic delegate template type
            var args = new TArgs();

            // get the event's handler
            var handler = @this;

            // if there are subscribers to that event
            if (handler != null)

                // let the subscribers know that the event has fired
                handler(sender, args);

            // return the default instance of the event args
            return args;
        }

        public static void Raise(this Action @this)
        {
            var handler = @this;
            if (handler != null)
                handler();
        }

        public static void Raise<T1>(this Action<T1> @this, T1 a)
        {
            var handler = @this;
            if (handler != null)
                handler(a);
        }

        public static void Raise<T1, T2>(this Action<T1, T2> @this, T1 a, T2 b)
        {
            var handler = @this;
            if (handler != null)
                handler(a, b);
        }

        public static void Raise<T1, T2, T3>(this Action<T1, T2, T3> @this, T1 a, T2 b, T3 c)
        {
            var handler = @this;
            if (handler != null)
                handler(a, b, c);
        }

        public static void Raise<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> @this, T1 a, T2 b, T3 c, T4 d)
        {
            var handler = @this;
            if (handler != null)
                handler(a, b, c, d);
        }

        /// <summary>
        /// For property changed events. Automatically verifies the existence of the property.
        /// </summary>
        /// <param name="this">The handler being extended.</param>
        /// <param name="sender">The sender whom invoked the event.</param>
        /// <param name="propertyName">The name of the property.</param>
        public static void Raise(this PropertyChangedEventHandler @this, object sender, string propertyName)
        {
            if (@this != null)
            {
                VerifyProperty(sender, propertyName);
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
                @this(sender, args);
            }
        }

        [Conditional("DEBUG")]
        private static void VerifyProperty(object sender, string propertyName)
        {
            Type type = sender.GetType();
            PropertyInfo property = type.GetProperty(propertyName);

            if (property == null)
            {
                string msg = String.Format(PropertyChangedExceptionMessage, propertyName, type.FullName);
                Debug.Fail(msg);
            }
        }
    }
}
