namespace Fenlalio.CommonLibrary.BusinessTransactions
{
    using System;
    using Fenlalio.CommonLibrary.SOA;

    /// <summary>
    /// Business work; this program keeps no log of it.
    /// </summary>
    public class BusinessTransaction : IDisposable
    {
        public BusinessTransaction(string origin, ApplicationInfo applicationInfo, SessionInfo sessionInfo)
        {
        }

        public bool ShouldCreateLog { get; set; }

        public void Dispose()
        {
        }
    }
}
