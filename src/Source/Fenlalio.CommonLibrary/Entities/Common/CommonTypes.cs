namespace Fenlalio.CommonLibrary.Entities.Common
{
    using System.Collections.Generic;

    public enum CounterName
    {
        Buid
    }

    public enum BaseStateEnum
    {
        Active = 1
    }

    /// <summary>
    /// Strings handed to a query as one text[].
    /// </summary>
    public class StringListDataRecord
    {
        public StringListDataRecord(List<string> values)
        {
            this.Values = values;
        }

        public List<string> Values { get; }
    }
}
