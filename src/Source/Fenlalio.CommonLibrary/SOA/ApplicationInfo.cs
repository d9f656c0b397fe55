namespace Fenlalio.CommonLibrary.SOA
{
    using System;

    /// <summary>
    /// The application that calls.
    /// </summary>
    public class ApplicationInfo
    {
        public string ClientApplicationName { get; set; }

        public DateTime ClientApplicationDateTime { get; set; }
    }

    /// <summary>
    /// Who the work is for.
    /// </summary>
    public class SessionInfo
    {
        public string ResponsibleUser { get; set; }

        public string LoggedCompanyCode { get; set; }
    }
}
