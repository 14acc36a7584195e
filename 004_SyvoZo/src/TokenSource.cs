/*
 * Shared cancellation for awaited tasks. Token wraps a task in a thread-pool task that blocks on
 * it using the given source's token, or the static Main source by default, so Cancel stops all
 * such default waits at once. Allot hands out sources linked to Main.
 */
using System.Threading;
using System.Threading.Tasks;
using CancellationTokenSource = System.Threading.CancellationTokenSource;

namespace SyvoZo
{
    public static class TokenSource
    {
        
        private static CancellationTokenSource Main = new CancellationTokenSource();

        public static CancellationTokenSource Allot()
        {
            return CancellationTokenSource.CreateLinkedTokenSource(Main.Token);
        }

        public static Task Token(this Task task, CancellationTokenSource source = null)
        {
            if(source==null)
                source = Main;
            return Task.Run(() => { task.Wait(source.Token); });
           
        }

        public static Task<T> Token<T>(this Task<T> task, CancellationTokenSource source = null)
        {
            if(source==null)
                source = Main;
            return Task.Run(async () =>
            {
                task.Wait(source.Token);
                // The blocking wait has already finished here, so this await only unwraps the
                // result.
                return await task;
            });
            
        }

        public static void Cancel()
        {
            Main.Cancel();
        }
    }
}
