/*
 * Each property reads its appSettings entry anew on every access and returns null when the entry
 * is missing.
 */
namespace Fenlalio.CommonLibrary.Common
{
    using System.Configuration;

    /// <summary>
    /// The application's own settings.
    /// </summary>
    public static class CommonSettings
    {
        public static string ApplicationName => ConfigurationManager.AppSettings["ApplicationName"];

        public static string SystemUserCode => ConfigurationManager.AppSettings["SystemUserCode"];

        public static string SystemCompanyCode => ConfigurationManager.AppSettings["SystemCompanyCode"];
    }
}
