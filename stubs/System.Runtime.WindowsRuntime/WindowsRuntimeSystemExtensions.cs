// Stand-in for System.WindowsRuntimeSystemExtensions: `await` on an IAsyncOperation of the
// Windows stand-in awaits the task behind it.
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.Foundation;

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source) => AsTask(source).GetAwaiter();

        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source) => ((AsyncOperation<TResult>)source).Task;
    }
}
