/*
 * Tests the reference updater against a real database and a local HTTP stub of the community
 * services. The constructor truncates every table involved and starts the stub on a temporary JSON
 * file. Each test stores starting rows, writes the objects the stub should report, runs the
 * service once through Execute (or starts it as a running service), and then reads the tables
 * back. The VersionDate of each object decides whether the stub reports it for the window the
 * service asks for. Dispose closes the listener so the next test can listen on the same prefix.
 */
namespace AlneDex.WindowsServices.Marketplace.ObjectReferenceUpdater.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text.Json;
    using System.Threading;
    using System.Transactions;
    using AlneDex.Entities.Marketplace.Businessunits;
    using AlneDex.Entities.Marketplace.References;
    using AlneDex.Services.Community.Stub;
    using Fenlalio.CommonLibrary.Entities;
    using Fenlalio.CommonLibrary.Entities.Common;
    using Xunit;

    /// <summary>
    /// Runs the service on an empty database and the community stand-in.
    /// </summary>
    public class ObjectReferenceUpdaterServiceTests : IDisposable
    {
        /// <summary>
        /// Only one listener can hold this prefix at a time, so each test's listener must be closed
        /// before the next test starts one.
        /// </summary>
        private const string Prefix = "http://127.0.0.1:8732/";
        /// <summary>
        /// Set once, five minutes before the class is first used. This places changes that carry it
        /// in the past and after the start of a first run's window.
        /// </summary>
        private static readonly DateTime Recent = DateTime.UtcNow.AddMinutes(-5);
        /// <summary>
        /// GetTempFileName creates an empty file. WriteCommunity fills it before the service sends
        /// any request.
        /// </summary>
        private readonly string dataFile = Path.GetTempFileName();
        private HttpListener community;

        public ObjectReferenceUpdaterServiceTests()
        {
            // RESTART IDENTITY resets the generated ids, so the first UserRef saved gets id 1.
            // That is why the tests expect user ids such as 1L.
            DataAccess.Execute("TRUNCATE \"CompanyRef\", \"UserRef\", \"UserKey\", \"ContractNoticeRef\", \"BusinessUnit\", \"ObjectReferenceUpdateLog\" RESTART IDENTITY");
            this.community = CommunityServer.Start(Prefix, this.dataFile);
        }

        public void Dispose()
        {
            // Releases the prefix for the next test.
            this.community.Close();
        }

        [Fact]
        public void ChangedNoticeUpdatesItsReferenceAndUnknownOneIsIgnored()
        {
            // N1 exists but N9 does not. The run must update N1 and must not insert N9, so exactly
            // one row remains.
            new ContractNoticeRef { UniqueIdentifier = "N1" }.Persist();
            var due = new DateTime(2027, 1, 15, 0, 0, 0, DateTimeKind.Utc);
            this.Run(notices: new object[]
            {
                new { UniqueIdentifier = "N1", ContractNoticeState = "Closed", Description = "New", DueDateForReceivingReplies = due, MostRecent = true, VersionDate = Recent },
                new { UniqueIdentifier = "N9", VersionDate = Recent }
            });

            var notice = Assert.Single(DataAccess.Query<ContractNoticeRef>("SELECT * FROM \"ContractNoticeRef\""));
            Assert.Equal((ContractNoticeStateEnum.Closed, "New", due, true), (notice.ContractNoticeState, notice.Description, notice.DueDateForReceivingReplies.Value, notice.MostRecent));
        }

        [Fact]
        public void ChangedCompanyUpdatesItsReferenceAndGetsRootUnitWhenItHasNone()
        {
            // C1 has no root unit and has country "PT", C2 has no root unit and no country, and C3
            // already has root B3. Roots are created only for C1 and C2, and their names differ
            // with the country.
            CompanyRef.Repository.Save(new[] { new CompanyRef { Code = "C1", CountryOriginCode = "PT" }, new CompanyRef { Code = "C2" }, new CompanyRef { Code = "C3" } });
            new BusinessUnit { UniqueIdentifier = "B3", ParentCompanyCode = "C3", IsRoot = true }.Persist();
            new UserRef { Code = "U1" }.Persist();
            // The membership's VersionDate of MinValue puts it outside the window, yet the new
            // root lists U1. This shows the members of a new root come from the company's active
            // users, whatever their date.
            this.Run(
                companies: new object[] { new { Code = "C1", Name = "New", VersionDate = Recent }, new { Code = "C2", VersionDate = Recent }, new { Code = "C3", VersionDate = Recent } },
                memberships: new object[] { new { UserCode = "U1", CompanyCode = "C1", State = "Active", VersionDate = DateTime.MinValue } });

            Assert.Equal("New", CompanyRef.Repository.GetCompanyRefByCode("C1").Name);
            var root = Root("C1");
            Assert.Equal(("Unidade de negócio principal", "email@acompletar.pt", BaseStateEnum.Active, 1), (root.Name, root.Contact.EmailAddress, root.ActivationState, root.NumOfUsers));
            Assert.Equal(1L, root.UsersIds.Single());
            Assert.Equal("Main business unit", Root("C2").Name);
            // C3 keeps B3 as its only root, so no second root is added.
            Assert.Equal("B3", Root("C3").UniqueIdentifier);
        }

        [Fact]
        public void ActiveMemberJoinsRootUnitDeletedOneLeavesTheTreeOtherStatesChangeNothing()
        {
            new CompanyRef { Code = "C1" }.Persist();
            UserRef.Repository.Save(new[] { new UserRef { Code = "U1" }, new UserRef { Code = "U2" }, new UserRef { Code = "U3" } });
            // The tree is R → K → G. U2 (id 2, after U1 at id 1) belongs to R and G and holds keys
            // for C1 and for G.
            new BusinessUnit { UniqueIdentifier = "R", ParentCompanyCode = "C1", IsRoot = true, UsersIds = { 2 }, NumOfUsers = 1 }.Persist();
            new BusinessUnit { UniqueIdentifier = "K", ParentUniqueIdentifier = "R", ParentCompanyCode = "C1" }.Persist();
            new BusinessUnit { UniqueIdentifier = "G", ParentUniqueIdentifier = "K", ParentCompanyCode = "C1", UsersIds = { 2 }, NumOfUsers = 1 }.Persist();
            UserKey.Repository.Save(new[] { UserRef.CreateCompanyUserKey("U2", "C1"), new UserKey { KeyType = KeyTypeEnum.BusinessUnit, Key = "G", UserCode = "U2" } });
            // U1 becomes active in C1, U2 is deleted from C1, U3 is suspended in C1, and U3
            // becomes active in C9, a company with no CompanyRef row.
            this.Run(users: new[] { new { Code = "U1", CAT = "New", VersionDate = Recent } }, memberships: new object[]
            {
                new { UserCode = "U1", CompanyCode = "C1", State = "Active", VersionDate = Recent },
                new { UserCode = "U2", CompanyCode = "C1", State = "Deleted", VersionDate = Recent },
                new { UserCode = "U3", CompanyCode = "C1", State = "Suspended", VersionDate = Recent },
                new { UserCode = "U3", CompanyCode = "C9", State = "Active", VersionDate = Recent }
            });

            // Only U1's C1 key and U3's C9 key remain. Both of U2's keys are gone, and the
            // suspension gave U3 no C1 key.
            Assert.Equal(new[] { "C1U1", "C9U3" }, DataAccess.Query<UserKey>("SELECT * FROM \"UserKey\" ORDER BY 2").Select(k => k.Key + k.UserCode));
            var root = Assert.Single(BusinessUnit.Repository.GetBusinessUnitRootByCompanyCode("C1"));
            // The root now holds U1 (id 1) instead of U2 (id 2), and U1's CAT comes from the
            // changed user.
            Assert.Equal((1, 1L, "New"), (root.NumOfUsers, root.UsersIds.Single(), Users("U1")[0].CAT));
            var grandchild = root.ChildBusinessUnits.Single().ChildBusinessUnits.Single();
            // G loses U2 as well, so removal reaches every unit of the tree and not only the root.
            Assert.Equal((0, 0), (grandchild.NumOfUsers, grandchild.UsersIds.Count));
        }

        [Fact]
        public void ChangedUsersOfEveryPageOfTheWindowUpdateTheirReferencesAndTheRunIsLogged()
        {
            var codes = new[] { "U1", "U2", "U3", "U4", "U5" };
            UserRef.Repository.Save(codes.Select(c => new UserRef { Code = c }));
            // All five users must be updated, whichever page the stub serves each one on.
            this.Run(users: codes.Select(c => new { Code = c, CAT = "New", DisplayName = c + "!", VersionDate = Recent }).ToArray());
            Assert.All(Users(codes), u => Assert.Equal(("New", u.Code + "!"), (u.CAT, u.DisplayName)));

            var logDate = ObjectReferenceUpdateLog.Repository.GetLatestObjectRefUpdateLog().LogDate;
            // U1 is dated 21 minutes before the last log and U2 19 minutes before. Only U2
            // changes, so this run's window starts between those two points.
            this.Run(users: new object[] { new { Code = "U1", CAT = "Late", VersionDate = logDate.AddMinutes(-21) }, new { Code = "U2", CAT = "Late", VersionDate = logDate.AddMinutes(-19) } });
            Assert.Equal(new[] { "New", "Late" }, Users("U1", "U2").OrderBy(u => u.Code).Select(u => u.CAT));
            // Each run adds one log row: two runs give 2.
            Assert.Equal(2L, DataAccess.Execute("SELECT count(*) FROM \"ObjectReferenceUpdateLog\""));
        }

        [Fact]
        public void StartedServiceRunsByItselfAndGoesOnAfterAFailedRunThatSavedNothing()
        {
            // With the stub closed, the service's first timed run cannot reach it.
            this.community.Close();
            new UserRef { Code = "U1" }.Persist();
            this.WriteCommunity(users: new object[] { new { Code = "U1", CAT = "New", VersionDate = Recent } });
            using (var service = new ObjectReferenceUpdaterService())
            {
                service.Start();
                Thread.Sleep(1500);
                // The failed run wrote no log. Null means the table is still empty.
                Assert.Null(ObjectReferenceUpdateLog.Repository.GetLatestObjectRefUpdateLog());
                // The stub restarts on the same prefix, and a later timed run picks up U1.
                this.community = CommunityServer.Start(Prefix, this.dataFile);
                // Polls for up to ten seconds. Disposing the service afterwards stops it.
                SpinWait.SpinUntil(() => Users("U1")[0].CAT != null, 10000);
            }
            Assert.Equal("New", Users("U1")[0].CAT);
        }

        [Fact]
        public void LoadedEntityIsDirtyOnceChangedAndScopeNotCompletedSavesNothing()
        {
            new CompanyRef { Code = "C1" }.Persist();
            var company = CompanyRef.Repository.GetCompanyRefByCode("C1");
            // Query marked the loaded entity as saved, so it starts clean until a property
            // changes.
            Assert.False(company.IsDirty);
            company.Name = "One";
            Assert.True(company.IsDirty);
            // The scope is never completed, so both writes inside it roll back: the name stays
            // null and U1 is never stored.
            using (new TransactionScope(TransactionScopeOption.Required, BaseEntity.DefaultTransactionOptions))
            {
                company.Persist();
                new UserRef { Code = "U1" }.Persist();
            }
            Assert.Null(CompanyRef.Repository.GetCompanyRefByCode("C1").Name);
            Assert.Empty(Users("U1"));
        }

        private static BusinessUnit Root(string companyCode)
        {
            // Fails unless the company has exactly one root unit.
            return Assert.Single(BusinessUnit.Repository.GetRootBusinessUnitsByCompanyCode(companyCode));
        }

        private static EntityList<UserRef> Users(params string[] codes)
        {
            // Codes with no row are left out, so asking for a user that is not stored gives an
            // empty list.
            return UserRef.Repository.GetUserRefsByCode(codes.ToList());
        }

        private void Run(object[] companies = null, object[] users = null, object[] memberships = null, object[] notices = null)
        {
            this.WriteCommunity(companies, users, memberships, notices);
            // A new service runs one full pass synchronously, so the tables can be checked right
            // after it returns.
            new ObjectReferenceUpdaterService().Execute();
        }

        private void WriteCommunity(object[] companies = null, object[] users = null, object[] memberships = null, object[] notices = null)
        {
            var none = new object[0];
            // Lists that are not given are written as empty arrays, so all four keys the stub
            // reads are always present in the file.
            File.WriteAllText(this.dataFile, JsonSerializer.Serialize(new { Companies = companies ?? none, Users = users ?? none, Memberships = memberships ?? none, ContractNotices = notices ?? none }));
        }
    }
}
