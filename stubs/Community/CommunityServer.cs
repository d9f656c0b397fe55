// Stand-in for the AlneDex community services, another system: serves the SOAP 1.1 that
// BasicHttpBinding sends, from a JSON file of the community's objects read on every request.
namespace AlneDex.Services.Community.Stub
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Runtime.Serialization;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml;
    using AlneDex.Services.Community.Contracts.Common;
    using AlneDex.Services.Community.Contracts.Companies;
    using AlneDex.Services.Community.Contracts.Tendering;
    using AlneDex.Services.Community.Contracts.Users;
    using Fenlalio.CommonLibrary.Services.Contracts.Common;

    /// <summary>
    /// Both community services.
    /// </summary>
    public class CommunityServer : ICommonService, IUsersService
    {
        private const string ServiceNamespace = "http://tempuri.org/";
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };
        private string dataFile;

        /// <summary>
        /// Serves until the listener is closed.
        /// </summary>
        public static HttpListener Start(string prefix, string dataFile)
        {
            var server = new CommunityServer { dataFile = dataFile };
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    server.Answer(listener.GetContext());
                }
            });
            return listener;
        }

        public static void Main(string[] args)
        {
            Start(args[1], args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public GetObjectReferenceByVersionDateResponseMessage GetObjectReferenceByVersionDate(GetObjectReferenceByVersionDateRequestMessage request)
        {
            var data = this.ReadData();
            return new GetObjectReferenceByVersionDateResponseMessage
            {
                Companies = Page<CompanyDataContract>(data["Companies"], request, request.StartIndexCompanies),
                Users = Page<UserDataContract>(data["Users"], request, request.StartIndexUsers),
                Memberships = Page<MembershipDataContract>(data["Memberships"], request, request.StartIndexMemberships),
                ContractNotices = Page<ContractNoticeDataContract>(data["ContractNotices"], request, request.StartIndexContractNotice)
            };
        }

        /// <summary>
        /// The company's active memberships.
        /// </summary>
        public GetActiveUsersByCompanyCodeResponseMessage GetActiveUsersByCompanyCode(GetActiveUsersByCompanyCodeRequestMessage request)
        {
            var memberships = this.ReadData()["Memberships"].Select(o => o.Deserialize<MembershipDataContract>(JsonOptions));
            var active = memberships.Where(o => o.CompanyCode == request.CompanyCode && o.State == MembershipStateDataContract.Active);
            return new GetActiveUsersByCompanyCodeResponseMessage { QueryResult = new PagedListDataContract<MembershipDataContract> { Items = active.ToList() } };
        }

        /// <summary>
        /// ChunkSize items changed in the window, from the start index.
        /// </summary>
        private static PagedListDataContract<T> Page<T>(List<JsonElement> items, GetObjectReferenceByVersionDateRequestMessage request, int? startIndex)
        {
            if (startIndex == null)
                return null;
            var changed = items.Where(o => o.GetProperty("VersionDate").GetDateTime() > request.LastUpdateDateTime && o.GetProperty("VersionDate").GetDateTime() <= request.UntilDateTime).ToList();
            var page = changed.Skip(startIndex.Value - 1).Take(request.ChunkSize).ToList();
            return new PagedListDataContract<T> { Items = page.Select(o => o.Deserialize<T>(JsonOptions)).ToList(), HasMoreEntities = startIndex.Value - 1 + page.Count < changed.Count };
        }

        private Dictionary<string, List<JsonElement>> ReadData()
        {
            return JsonSerializer.Deserialize<Dictionary<string, List<JsonElement>>>(File.ReadAllText(this.dataFile));
        }

        /// <summary>
        /// Calls the operation with the SOAP body's parameter.
        /// </summary>
        private void Answer(HttpListenerContext context)
        {
            var action = context.Request.Headers["SOAPAction"].Trim('"');
            var operation = this.GetType().GetMethod(action.Substring(action.LastIndexOf('/') + 1));
            var parameter = operation.GetParameters()[0];
            var reader = XmlReader.Create(context.Request.InputStream);
            reader.ReadToFollowing(parameter.Name, ServiceNamespace);
            var request = new DataContractSerializer(parameter.ParameterType, parameter.Name, ServiceNamespace).ReadObject(reader);
            context.Response.ContentType = "text/xml; charset=utf-8";
            using (var writer = XmlWriter.Create(context.Response.OutputStream))
            {
                writer.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                writer.WriteStartElement("Body", "http://schemas.xmlsoap.org/soap/envelope/");
                writer.WriteStartElement(operation.Name + "Response", ServiceNamespace);
                new DataContractSerializer(operation.ReturnType, operation.Name + "Result", ServiceNamespace).WriteObject(writer, operation.Invoke(this, new[] { request }));
            }
            context.Response.Close();
        }
    }
}
