/*
 * Defines the users service operation that lists a company's active users, and a client that calls
 * it over a basic HTTP binding at the address in UsersServiceAddress. The answer is a page of
 * memberships, each pairing a user code with a company code and a state, rather than full user
 * records. UserDataContract is the user shape that the common service's response uses.
 */
namespace AlneDex.Services.Community.Contracts.Users
{
    using System.Configuration;
    using System.ServiceModel;
    using AlneDex.Services.Community.Contracts.Common;
    using Fenlalio.CommonLibrary.Services.Contracts.Common;

    [ServiceContract]
    public interface IUsersService
    {
        [OperationContract]
        GetActiveUsersByCompanyCodeResponseMessage GetActiveUsersByCompanyCode(GetActiveUsersByCompanyCodeRequestMessage request);
    }

    /// <summary>
    /// The users service at UsersServiceAddress.
    /// </summary>
    public class UsersServiceClient : ClientBase<IUsersService>, IUsersService
    {
        /// <summary>
        /// Reads the setting on each construction, and if it is missing, building the endpoint
        /// address fails.
        /// </summary>
        public UsersServiceClient()
            : base(new BasicHttpBinding(), new EndpointAddress(ConfigurationManager.AppSettings["UsersServiceAddress"]))
        {
        }

        public GetActiveUsersByCompanyCodeResponseMessage GetActiveUsersByCompanyCode(GetActiveUsersByCompanyCodeRequestMessage request)
        {
            return this.Channel.GetActiveUsersByCompanyCode(request);
        }
    }

    /// <summary>
    /// Asks for a company's active users.
    /// </summary>
    public class GetActiveUsersByCompanyCodeRequestMessage
    {
        public GetActiveUsersByCompanyCodeRequestMessage()
        {
        }

        /// <summary>
        /// The parameterless form leaves RequestInfo null.
        /// </summary>
        public GetActiveUsersByCompanyCodeRequestMessage(RequestMessageInfo requestInfo)
        {
            this.RequestInfo = requestInfo;
        }

        public RequestMessageInfo RequestInfo { get; set; }

        public string CompanyCode { get; set; }
    }

    /// <summary>
    /// The company's active memberships.
    /// </summary>
    public class GetActiveUsersByCompanyCodeResponseMessage
    {
        /// <summary>
        /// This page's HasMoreEntities tells whether further memberships exist.
        /// </summary>
        public PagedListDataContract<MembershipDataContract> QueryResult { get; set; }
    }

    /// <summary>
    /// A community user.
    /// </summary>
    public class UserDataContract
    {
        public string Code { get; set; }

        public string CAT { get; set; }

        public string DisplayName { get; set; }
    }
}
