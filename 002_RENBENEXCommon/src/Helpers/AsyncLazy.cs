/*
 * Defers an asynchronous value until first use: the factory starts on the thread pool the first
 * time Value is read. Every later await gets that same task, with its result or its stored
 * exception. GetAwaiter lets an instance be awaited directly.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;


namespace RENBENEX.Common.Helpers
{
    public class AsyncLazy<T> : System.Lazy<Task<T>>
    {
        public AsyncLazy(System.Func<T> valueFactory) :
            base(() => Task.Factory.StartNew(valueFactory))
        {
        }

        /// <summary>
        /// Unwrap flattens the nested task from the async factory into one Task&lt;T&gt;, so
        /// awaiting yields T.
        /// </summary>
        public AsyncLazy(System.Func<Task<T>> taskFactory) :
            base(() => Task.Factory.StartNew(() => taskFactory()).Unwrap())
        {
        }

        public static implicit operator AsyncLazy<T>(System.Func<T> valueFactory)
        {
            return new AsyncLazy<T>(valueFactory);
        }

        public static implicit operator AsyncLazy<T>(System.Func<Task<T>> taskFactory)
        {
            return new AsyncLazy<T>(taskFactory);
        }

        public TaskAwaiter<T> GetAwaiter()
        {
            return Value.GetAwaiter();
        }
    }
}
