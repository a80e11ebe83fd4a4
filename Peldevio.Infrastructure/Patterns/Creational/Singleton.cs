/*
 * Keeps one T per closed generic type in a static field that is created the first time
 * Singleton<T> is used. The runtime runs that initializer only once, even across threads, and
 * Instance always returns the holder's T.
 */
namespace Peldevio.Infrastructure.Patterns.Creational
{
    /// <summary>
    /// Responsible for providing a construct where there is exactly one instance of the service construct in the current logical process space.
    /// </summary>
    /// <typeparam name="T">The Type of <see cref="Singleton{T}"/> to wrap.</typeparam>
    public class Singleton<T>
        where T : new()
    {
        private static readonly Singleton<T> __holder = new Singleton<T>();

        private readonly T _instance;

        /// <summary>
        /// Gets an instance of <typeparamref name="T"/>.
        /// </summary>
        public static T Instance
        {
            get
            {
                return __holder._instance;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Singleton{T}" /> class.
        /// </summary>
        public Singleton()
        {
            // Any other Singleton<T> built through the public constructor makes its own T, but
            // Instance never returns those.
            _instance = typeof(T).IsValueType ? default(T) : new T();
        }
    }
}
