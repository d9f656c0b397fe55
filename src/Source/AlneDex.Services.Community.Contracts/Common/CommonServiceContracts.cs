/*
 * Defines the service operation that returns community companies, users, memberships and contract
 * notices by version date, and a client that calls it over a basic HTTP binding. A request carries
 * a date range, a chunk size and a separate start index per kind, so each kind is paged on its
 * own. The response holds one page per kind, and each page's HasMoreEntities tells whether more
 * remain.
 */
namespace AlneDex.Services.Community.Contracts.Common
{
    using System;
    using System.Configuration;
    using System.ServiceModel;
    using AlneDex.Services.Community.Contracts.Companies;
    using AlneDex.Services.Community.Contracts.Tendering;
    using AlneDex.Services.Community.Contracts.Users;
    using Fenlalio.CommonLibrary.Services.Contracts.Common;

    [ServiceContract]
    public interface ICommonService
    {
        [OperationContract]
        GetObjectReferenceByVersionDateResponseMessage GetObjectReferenceByVersionDate(GetObjectReferenceByVersionDateRequestMessage request);
    }

    /// <summary>
    /// The common service at CommonServiceAddress.
    /// </summary>
    public class CommonServiceClient : ClientBase<ICommonService>, ICommonService
    {
        /// <summary>
        /// Reads CommonServiceAddress on each construction, and if the setting is missing, building
        /// the endpoint address fails.
        /// </summary>
        public CommonServiceClient()
            : base(new BasicHttpBinding(), new EndpointAddress(ConfigurationManager.AppSettings["CommonServiceAddress"]))
        {
        }

        public GetObjectReferenceByVersionDateResponseMessage GetObjectReferenceByVersionDate(GetObjectReferenceByVersionDateRequestMessage request)
        {
            // Forwards the request through the channel that ClientBase keeps for this client.
            return this.Channel.GetObjectReferenceByVersionDate(request);
        }
    }

    /// <summary>
    /// Asks for a page of each kind of change.
    /// </summary>
    public class GetObjectReferenceByVersionDateRequestMessage
    {
        /// <summary>
        /// Leaves RequestInfo null; the other constructor sets it.
        /// </summary>
        public GetObjectReferenceByVersionDateRequestMessage()
        {
        }

        public GetObjectReferenceByVersionDateRequestMessage(RequestMessageInfo requestInfo)
        {
            this.RequestInfo = requestInfo;
        }

        public RequestMessageInfo RequestInfo { get; set; }

        public int ChunkSize { get; set; }

        public DateTime LastUpdateDateTime { get; set; }

        public DateTime UntilDateTime { get; set; }

        /// <summary>
        /// Null is distinct from 0 here, and each kind has its own index.
        /// </summary>
        public int? StartIndexCompanies { get; set; }

        public int? StartIndexUsers { get; set; }

        public int? StartIndexMemberships { get; set; }

        public int? StartIndexContractNotice { get; set; }
    }

    /// <summary>
    /// A page of each kind.
    /// </summary>
    public class GetObjectReferenceByVersionDateResponseMessage
    {
        /// <summary>
        /// A page's Count reads Items.Count, so it throws when Items is null.
        /// </summary>
        public PagedListDataContract<CompanyDataContract> Companies { get; set; }

        public PagedListDataContract<UserDataContract> Users { get; set; }

        public PagedListDataContract<MembershipDataContract> Memberships { get; set; }

        public PagedListDataContract<ContractNoticeDataContract> ContractNotices { get; set; }
    }

    /// <summary>
    /// A user's membership of a company.
    /// </summary>
    public class MembershipDataContract
    {
        public string UserCode { get; set; }

        public string CompanyCode { get; set; }

        public MembershipStateDataContract State { get; set; }
    }

    public enum MembershipStateDataContract
    {
        /// <summary>
        /// Unnumbered: Pending 0, Active 1, Suspended 2, Deleted 3.
        /// </summary>
        Pending,
        Active,
        Suspended,
        Deleted
    }
}
