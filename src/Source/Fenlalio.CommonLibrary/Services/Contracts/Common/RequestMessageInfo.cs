namespace Fenlalio.CommonLibrary.Services.Contracts.Common
{
    using System.Collections.Generic;

    /// <summary>
    /// Who asks a service.
    /// </summary>
    public class RequestMessageInfo
    {
        public string ApplicationName { get; set; }

        public string CompanyCode { get; set; }

        public string UserCode { get; set; }
    }

    /// <summary>
    /// A page of a service's items.
    /// </summary>
    public class PagedListDataContract<T>
    {
        public List<T> Items { get; set; }

        public bool HasMoreEntities { get; set; }

        public int Count => this.Items.Count;
    }
}
