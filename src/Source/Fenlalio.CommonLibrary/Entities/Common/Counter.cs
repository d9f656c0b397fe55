/*
 * Returns the next value of the PostgreSQL sequence named after the counter, as text; for Buid it
 * runs nextval('"Buid"').
 */
namespace Fenlalio.CommonLibrary.Entities.Common
{
    /// <summary>
    /// Database sequences.
    /// </summary>
    public static class Counter
    {
        public static string NextValue(CounterName counterName)
        {
            return DataAccess.Execute(string.Format("SELECT nextval('\"{0}\"')", counterName)).ToString();
        }
    }
}
