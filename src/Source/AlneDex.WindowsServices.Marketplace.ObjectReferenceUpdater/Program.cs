/*
 * Starts the updater service, then sleeps the main thread without end so that the process keeps
 * running.
 */
namespace AlneDex.WindowsServices.Marketplace.ObjectReferenceUpdater
{
    using System.Threading;

    /// <summary>
    /// Runs the service until Ctrl+C.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            using (var service = new ObjectReferenceUpdaterService())
            {
                service.Start();
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
