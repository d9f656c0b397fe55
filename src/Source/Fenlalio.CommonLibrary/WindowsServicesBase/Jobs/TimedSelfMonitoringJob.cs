/*
 * Runs a subclass's work on a timer that fires at once and then every IntervalSeconds seconds.
 * Each tick calls Execute, which skips the run while the previous run still holds the lock.
 * Execute also catches and prints any exception, so later ticks still run.
 */
namespace Fenlalio.CommonLibrary.WindowsServicesBase.Jobs
{
    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.Threading;

    /// <summary>
    /// A job run at once, then every IntervalSeconds.
    /// </summary>
    public abstract class TimedSelfMonitoringJob : Component
    {
        private readonly object runLock = new object();
        private Timer timer;

        public void Start()
        {
            // A missing or non-numeric IntervalSeconds makes double.Parse throw here; "90" gives a
            // 90-second period.
            this.timer = new Timer(state => this.Execute(), null, TimeSpan.Zero, TimeSpan.FromSeconds(double.Parse(ConfigurationManager.AppSettings["IntervalSeconds"])));
        }

        /// <summary>
        /// Runs once, unless running; logs the outcome.
        /// </summary>
        public void Execute()
        {
            if (!Monitor.TryEnter(this.runLock))
                return;
            try
            {
                this.ExecuteInternal();
                Console.WriteLine("{0:u} run completed", DateTime.UtcNow);
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0:u} run failed: {1}", DateTime.UtcNow, ex);
            }
            finally
            {
                // Released in finally so that a failed run does not block later ticks.
                Monitor.Exit(this.runLock);
            }
        }

        protected abstract void ExecuteInternal();

        protected override void Dispose(bool disposing)
        {
            // The timer is null when Start was never called.
            if (disposing)
                this.timer?.Dispose();
            base.Dispose(disposing);
        }
    }
}
