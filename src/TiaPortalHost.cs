/*
 * Runs every TagServices call on one background STA thread that owns the TIA Portal instance.
 * StartAsync creates the portal and a TagServices on that thread, signals readiness, and then runs
 * queued actions one at a time, in order. Each Enqueue waits for that signal, queues a closure,
 * and returns a task that the worker completes with the result or the exception. Dispose stops new
 * work, lets the worker drain the queue and close the project, and waits up to ten seconds.
 */
using Siemens.Engineering;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace SiemensTagOku
{
    /// <summary>
    /// Tüm TiaPortal COM çağrılarını dedicated bir thread üzerinde sıralı çalıştırır.
    /// COM aparment hatalarını önler ve thread-safe erişim sağlar.
    /// </summary>
    internal class TiaPortalHost : IDisposable
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        /// <summary>
        /// Completed once the portal exists, or faulted with the startup exception. Enqueue calls
        /// made before StartAsync wait on it.
        /// </summary>
        private readonly TaskCompletionSource<object> readySignal = new TaskCompletionSource<object>();
        private Thread workerThread;
        private TagServices services;

        /// <summary>
        /// Worker thread'i başlatır; TiaPortal hazır olduğunda tamamlanan Task döner.
        /// </summary>
        public Task StartAsync()
        {
            workerThread = new Thread(() =>
            {
                try
                {
                    // TiaPortal'ı başlatmayı dene, başarısız olursa diğer modda başlat
                    TiaPortal portal;
                    try
                    {
                        portal = new TiaPortal(TiaPortalMode.WithoutUserInterface);
                    }
                    catch (Exception)
                    {
                        portal = new TiaPortal(TiaPortalMode.WithUserInterface);
                    }

                    services = new TagServices(portal);
                    readySignal.TrySetResult(null);
                }
                catch (Exception ex)
                {
                    // If UI mode also fails, the signal is faulted and the thread ends without
                    // reading the queue. Every Enqueue then rethrows this exception.
                    readySignal.TrySetException(ex);
                    return;
                }

                // Blocks until an action arrives and ends only after CompleteAdding once the queue
                // is empty. The wrappers catch their own exceptions, so one failing call does not
                // stop the loop.
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    action();
                }

                services?.Dispose();
            });

            // The portal and services are created on this STA thread. IsBackground means the
            // thread does not keep the process alive.
            workerThread.SetApartmentState(ApartmentState.STA);
            workerThread.IsBackground = true;
            workerThread.Start();

            return readySignal.Task;
        }

        /// <summary>
        /// TagServices üzerinde bir işlem çalıştırır ve sonucu async döndürür.
        /// </summary>
        public async Task<T> Enqueue<T>(Func<TagServices, T> func)
        {
            await readySignal.Task;

            var tcs = new TaskCompletionSource<T>();
            queue.Add(() =>
            {
                try
                {
                    tcs.TrySetResult(func(services));
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            });

            return await tcs.Task;
        }

        /// <summary>
        /// TagServices üzerinde void bir işlem çalıştırır ve async döndürür.
        /// </summary>
        public async Task Enqueue(Action<TagServices> action)
        {
            await readySignal.Task;

            var tcs = new TaskCompletionSource<object>();
            queue.Add(() =>
            {
                try
                {
                    action(services);
                    tcs.TrySetResult(null);
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            });

            await tcs.Task;
        }

        public void Dispose()
        {
            // Any later Enqueue throws from queue.Add. Join returns after ten seconds even if a
            // call is still running.
            queue.CompleteAdding();
            workerThread?.Join(TimeSpan.FromSeconds(10));
        }
    }
}
