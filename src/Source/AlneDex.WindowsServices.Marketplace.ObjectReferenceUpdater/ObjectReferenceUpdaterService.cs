/*
 * Fetches the companies, users, memberships and contract notices that changed in the community
 * within a time window, applies them to the matching local references, and saves all changes in
 * one transaction. ExecuteInternal works out the window from the latest update log. It then pages
 * through GetObjectsFromCommunity, keeping a separate start index for each category, until no
 * category reports more entities. Changed entities go into in-memory lists that are passed to the
 * helper methods, which add users to or remove them from business units and queue user keys to
 * create or delete. Nothing is written until paging ends; then the lists are saved and a new log
 * entry is persisted inside the same transaction scope.
 */
#pragma warning disable 1591

namespace AlneDex.WindowsServices.Marketplace.ObjectReferenceUpdater
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Linq;

    using Fenlalio.CommonLibrary.WindowsServicesBase.Jobs;
    using Fenlalio.CommonLibrary.Services.Contracts.Common;
    using Fenlalio.CommonLibrary.SOA;
    using Fenlalio.CommonLibrary.BusinessTransactions;
    using AlneDex.Services.Community.Contracts.Common;
    using Fenlalio.CommonLibrary.Common;
    using AlneDex.Services.Community.Contracts.Tendering;
    using Fenlalio.CommonLibrary.Collections;
    using AlneDex.Entities.Marketplace.References;
    using Fenlalio.CommonLibrary.Entities.Common;
    using AlneDex.Services.Community.Contracts.Companies;
    using Fenlalio.CommonLibrary.Entities;
    using AlneDex.Entities.Marketplace.Businessunits;

    /// <summary>
    /// Timed job that updates the local object references (companies, users, memberships
    /// and contract notices) with the changes made in the community.
    /// </summary>
    public class ObjectReferenceUpdaterService : TimedSelfMonitoringJob
    {
        private IContainer components;

        /// <summary>
        /// Read once when the type is initialized and sent as the page size of every community
        /// request. int.Parse throws if the setting is missing or not a number, so the service type
        /// fails to initialize.
        /// </summary>
        private static int chunkSize = int.Parse(ConfigurationManager.AppSettings["ChunkSize"]);

        public ObjectReferenceUpdaterService()
        {
        }

        /// <summary>
        /// Method to provide implementation for the service.
        /// </summary>
        protected override void ExecuteInternal()
        {
            // Every read and write below runs inside a business transaction under the configured
            // system user and company, stamped with the current UTC time.
            string origin = "ObjectReferenceUpdaterService";
            ApplicationInfo appInfo = new ApplicationInfo { ClientApplicationName = CommonSettings.ApplicationName, ClientApplicationDateTime = DateTime.UtcNow };
            using (var bt = new BusinessTransaction(origin, appInfo, new SessionInfo { ResponsibleUser = CommonSettings.SystemUserCode, LoggedCompanyCode = CommonSettings.SystemCompanyCode }))
            {
                // Turns off logging for the business transaction. Sync progress is recorded
                // separately through ObjectReferenceUpdateLog at the end.
                bt.ShouldCreateLog = false;
                var lastUpdate = ObjectReferenceUpdateLog.Repository.GetLatestObjectRefUpdateLog();
                // With no previous log, the window runs from a fixed early start date up to now.
                // Otherwise the stored start is moved back 20 minutes, so the new window overlaps
                // the end of the earlier one and changes near that edge are read again.
                if (lastUpdate == null)
                {
                    lastUpdate = new GetLatestObjectRefUpdateLogQueryResultSet
                    {
                        LogDate = new DateTime(2012, 1, 1, 0, 0, 0, DateTimeKind.Utc),
                        EndDate = DateTime.UtcNow
                    };
                }
                else
                    lastUpdate.LogDate = lastUpdate.LogDate.AddMinutes(-20);
                // Pending work, written only after paging ends. Each save list holds at most one
                // entry per code or identifier; a newer instance replaces the earlier one, so
                // later pages win.
                var companies2Save = new CustomList<CompanyRef>();
                var users2Save = new CustomList<UserRef>();
                var userKeys2Save = new CustomList<UserKey>();
                var notices2Save = new CustomList<ContractNoticeRef>();
                var buss2Save = new CustomList<BusinessUnit>();
                var keys2Delete = new List<DeleteUserKeyByParamsQueryParameters>();
                bool moreCompanies = false;
                bool moreUsers = false;
                bool moreMemberships = false;
                bool moreNotices = false;
                // Each category pages on its own. It starts at index 1 and moves forward by the
                // number of items received while the service reports more. It is set to null once
                // a page says there are no more.
                int? companyStartIdx = 1;
                int? userStartIdx = 1;
                int? membershipStartIdx = 1;
                int? noticeStartIdx = 1;
                do
                {
                    // The flags are reset on every pass, so the loop ends as soon as a response
                    // leaves every category without a "has more" signal.
                    moreCompanies = false;
                    moreUsers = false;
                    moreMemberships = false;
                    moreNotices = false;
                    // One request returns the next page of all four categories for the same time
                    // window.
                    var objs = GetObjectsFromCommunity(lastUpdate.LogDate, lastUpdate.EndDate, companyStartIdx, userStartIdx, membershipStartIdx, noticeStartIdx);
                    if (objs != null)
                    {
                        if (objs.ContractNotices != null && objs.ContractNotices.Items != null && objs.ContractNotices.Items.Count > 0)
                        {
                            // Only notices that already exist locally are loaded and updated;
                            // notices unknown to the local store are not created here. Duplicate
                            // identifiers in the page are removed before the lookup.
                            var allNotices = ContractNoticeRef.Repository.GetContractNoticeRefsByUniqueIdentifiers(new StringListDataRecord(objs.ContractNotices.Items.Select(cn => cn.UniqueIdentifier).Distinct().ToList()));
                            foreach (var notice in allNotices)
                            {
                                // Matches the stored notice to its community counterpart by an
                                // exact, case-sensitive comparison of the unique identifier.
                                var noticeContract = objs.ContractNotices.Items.Find(cn => cn.UniqueIdentifier.Equals(notice.UniqueIdentifier));
                                // Converts between the two state enums by member name through a
                                // case-insensitive parse, so both enums must share names; an
                                // unmatched name throws and stops the run.
                                notice.ContractNoticeState = ParseEnum<ContractNoticeStateEnum>(noticeContract.ContractNoticeState.ToString());
                                notice.Description = noticeContract.Description;
                                notice.DueDateForReceivingObjections = noticeContract.DueDateForReceivingObjections;
                                notice.DueDateForReceivingReplies = noticeContract.DueDateForReceivingReplies;
                                notice.FullLocation = noticeContract.FullLocation;
                                notice.OpeningRepliesDate = noticeContract.OpeningRepliesDate;
                                notice.RequestName = noticeContract.RequestName;
                                notice.RequestReference = noticeContract.RequestReference;
                                notice.TimeZone = noticeContract.TimeZone;
                                notice.CurrentVersion = noticeContract.CurrentVersion;
                                notice.MostRecent = noticeContract.MostRecent;
                                notice.LimitRepliesToSmallCompaniesByLot = noticeContract.LimitRepliesToSmallCompaniesByLot;


                                // IsDirty keeps notices whose values did not change out of the
                                // save list. A notice seen again on a later page replaces the
                                // earlier pending instance.
                                if (notice.IsDirty)
                                {
                                    var noticeFound = notices2Save.Find(cn => cn.UniqueIdentifier.Equals(notice.UniqueIdentifier));
                                    if (noticeFound != null)
                                        notices2Save.Remove(noticeFound);
                                    notices2Save.Add(notice);
                                }
                            }
                            if (objs.ContractNotices.HasMoreEntities)
                            {
                                moreNotices = true;
                                // Example: with a chunk size of 100, a first page of 100 notices
                                // that reports more moves the index from 1 to 101 for the next
                                // request.
                                noticeStartIdx = noticeStartIdx + objs.ContractNotices.Items.Count;
                            }
                            else
                                noticeStartIdx = null;
                        }
                        if (objs.Companies != null && objs.Companies.Items != null && objs.Companies.Items.Count > 0)
                        {
                            // As with notices, only companies already stored locally are updated,
                            // matched on their code.
                            var allCompanies = CompanyRef.Repository.GetCompanyRefsByCode(objs.Companies.Items.Select(o => o.Code).Distinct().ToList());
                            foreach (var comp in allCompanies)
                            {
                                var companyContract = objs.Companies.Items.Find(o => o.Code.Equals(comp.Code));
                                comp.Name = companyContract.Name;
                                comp.VAT = companyContract.VAT;
                                comp.TeamsManagementSettingsTeams = companyContract.TeamsManagementSettingsTeams;
                                comp.TeamsLimitedUsersAccess = companyContract.TeamsLimitedUsersAccess;
                                comp.TeamsManagementSettingsTeamsForAPP = companyContract.TeamsManagementSettingsTeamsForAPP;
                                comp.TeamsLimitedUsersAccessForAPP = companyContract.TeamsLimitedUsersAccessForAPP;
                                comp.FenlalioTrust = companyContract.FenlalioTrust;
                                comp.LegalName = companyContract.LegalName;
                                comp.CommercialName = companyContract.CommercialName;
                                // A plain numeric cast, so the community values and the local enum
                                // must use the same underlying numbers.
                                comp.WantToDO = (WantToDOEnum?)companyContract.WantToDO;
                                comp.IsActive = companyContract.IsActive;
                                comp.LogoImageName = companyContract.LogoImageName;
                                // The province is set to null when the community company has no
                                // contact.
                                comp.Province = companyContract.Contact?.Province;
                                // Only changed companies are queued, replacing any instance queued
                                // from an earlier page.
                                if (comp.IsDirty)
                                {
                                    var compFound = companies2Save.Find(o => o.Code == comp.Code);
                                    if (compFound != null)
                                        companies2Save.Remove(compFound);
                                    companies2Save.Add(comp);
                                }

                                // This runs for every company on the page, whether it changed or
                                // not. A company with no stored root business unit gets a newly
                                // built root unit queued for saving.
                                var buRoots = BusinessUnit.Repository.GetRootBusinessUnitsByCompanyCode(comp.Code);
                                if (buRoots.Count == 0)
                                {
                                    buss2Save.Add(this.CreateNewBusinessUnit(comp));
                                }
                            }
                            // Companies page the same way as notices: the index moves by the item
                            // count, or becomes null when the service reports no more.
                            if (objs.Companies.HasMoreEntities)
                            {
                                moreCompanies = true;
                                companyStartIdx = companyStartIdx + objs.Companies.Items.Count;
                            }
                            else
                                companyStartIdx = null;
                        }
                        if (objs.Users != null && objs.Users.Items != null && objs.Users.Items.Count > 0)
                        {
                            var userCodes = objs.Users.Items.Select(o => o.Code).Distinct().ToList();
                            // Only the display name and CAT are copied to local users; other user
                            // data is left as it is.
                            var allUsers = UserRef.Repository.GetUserRefsByCode(userCodes);
                            foreach (var user in allUsers)
                            {
                                var userContract = objs.Users.Items.Find(o => o.Code.Equals(user.Code));
                                user.CAT = userContract.CAT;
                                user.DisplayName = userContract.DisplayName;
                                if (user.IsDirty)
                                {
                                    var userFound = users2Save.Find(o => o.Code == user.Code);
                                    if (userFound != null)
                                        users2Save.Remove(userFound);
                                    users2Save.Add(user);
                                }
                            }
                            if (objs.Users.HasMoreEntities)
                            {
                                moreUsers = true;
                                userStartIdx = userStartIdx + objs.Users.Items.Count;
                            }
                            else
                                userStartIdx = null;
                        }
                        if (objs.Memberships != null && objs.Memberships.Items != null && objs.Memberships.Items.Count > 0)
                        {
                            // Only Active and Deleted memberships are handled; any other state is
                            // skipped. The local users for these memberships are loaded in one
                            // query.
                            var membList = objs.Memberships.Items.Where(o => o.State == MembershipStateDataContract.Active || o.State == MembershipStateDataContract.Deleted).ToList();
                            var allUsers = UserRef.Repository.GetUserRefsByCode(membList.Select(o => o.UserCode).ToList());
                            foreach (var m in membList)
                            {
                                // A user already queued in this run takes priority, so changes
                                // made earlier in the run are kept and all work lands on a single
                                // instance.
                                var user = users2Save.Find(o => o.Code == m.UserCode) ?? allUsers.FirstOrDefault(o => o.UserCode == m.UserCode);
                                if (user != null)
                                {
                                    if (m.State == MembershipStateDataContract.Active)
                                    {
                                        // Checks the pending list before the store, so a user seen
                                        // in several memberships of the same company gets only one
                                        // organization key. A null result from the store check
                                        // counts as "no key".
                                        if (!userKeys2Save.Exists(o => o.KeyType == KeyTypeEnum.Organization && o.Key == m.CompanyCode && o.UserCode == m.UserCode))
                                        {
                                            var checkIfCompanyUserKeyExists = UserKey.Repository.CompanyUserKeyExists(m.CompanyCode, m.UserCode);
                                            if (checkIfCompanyUserKeyExists == null || !checkIfCompanyUserKeyExists.Exist.GetValueOrDefault())
                                            {
                                                var companyUserKey = UserRef.CreateCompanyUserKey(m.UserCode, m.CompanyCode);
                                                userKeys2Save.Add(companyUserKey);
                                            }
                                        }

                                        // A company queued in this run is preferred over the
                                        // stored one. When neither exists, the user is not added
                                        // to any business unit.
                                        var ownComp = companies2Save.FirstOrDefault(o => o.Code == m.CompanyCode);
                                        if (ownComp == null)
                                            ownComp = CompanyRef.Repository.GetCompanyRefByCode(m.CompanyCode);
                                        if (ownComp != null)
                                            this.AddUserToRootBusinessUnit(user, ownComp, ref buss2Save);

                                        // The user is always re-queued here, even if unchanged, so
                                        // the saved list holds the same instance the business unit
                                        // work used.
                                        var userFound = users2Save.Find(o => o.Code == m.UserCode);
                                        if (userFound != null)
                                            users2Save.Remove(userFound);
                                        users2Save.Add(user);
                                    }
                                    else
                                    {
                                        // A deleted membership queues removal of the organization
                                        // key. The user is then taken out of every unit in the
                                        // company's business unit tree, which also queues removal
                                        // of each matching unit key.
                                        keys2Delete.Add(
                                            this.CreateUserKeyDelete(KeyTypeEnum.Organization, m.CompanyCode, m.UserCode));

                                        var buRootsCollection = BusinessUnit.Repository.GetBusinessUnitRootByCompanyCode(m.CompanyCode);
                                        this.DeleteUserFromBusinessUnits(buRootsCollection, user, ref buss2Save, ref keys2Delete);
                                    }
                                }
                            }
                            if (objs.Memberships.HasMoreEntities)
                            {
                                moreMemberships = true;
                                membershipStartIdx = membershipStartIdx + objs.Memberships.Items.Count;
                            }
                            else
                                membershipStartIdx = null;
                        }
                    }
                } while (moreCompanies || moreUsers || moreMemberships || moreNotices);
                //now save everything
                using (var ts = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Required, Fenlalio.CommonLibrary.Entities.BaseEntity.DefaultTransactionOptions))
                {
                    // The order is notices, companies, users, business units, new keys, then key
                    // deletions. Empty lists are skipped so the repositories are not called with
                    // nothing to save.
                    if (notices2Save.Count > 0)
                        ContractNoticeRef.Repository.Save(notices2Save);
                    if (companies2Save.Count > 0)
                        CompanyRef.Repository.Save(companies2Save);
                    if (users2Save.Count > 0)
                        UserRef.Repository.Save(users2Save);
                    if (buss2Save.Count > 0)
                        BusinessUnit.Repository.Save(buss2Save);
                    if (userKeys2Save.Count > 0)
                        UserKey.Repository.Save(userKeys2Save);
                    // Deletions run one by one, each described by its type, owner code and user
                    // code.
                    foreach (var key in keys2Delete)
                        UserKey.Repository.DeleteUserKeyByParams(key);

                    // The new log stores the end of the window just processed, and the next run
                    // starts from it (less the 20-minute overlap). It is persisted in the same
                    // scope as the data saves.
                    ObjectReferenceUpdateLog newLog = new ObjectReferenceUpdateLog
                    {
                        LogDate = lastUpdate.EndDate
                    };
                    
                    newLog.Persist();

                    // Without this call, disposing the scope rolls back the whole transaction,
                    // including the new log entry.
                    ts.Complete();
                }
            }
        }

        /// <summary>
        /// Adds the user to root business unit.
        /// </summary>
        /// <param name="userRef">The user reference.</param>
        /// <param name="company">The company.</param>
        /// <param name="bus2Save">Bus to save.</param>
        private void AddUserToRootBusinessUnit(UserRef userRef, CompanyRef company, ref CustomList<BusinessUnit> bus2Save)
        {
            // Despite its name, this flag means "append the unit to the save list at the end". It
            // stays true for a stored unit that is not queued yet, and for a newly built unit.
            var createNewBu = true;
            // A root unit already queued for this company, for example one built earlier in this
            // run, is reused and not added again.
            var businessUnit = bus2Save.FirstOrDefault(o => o.ParentCompanyCode == company.Code && o.IsRoot);
            if (businessUnit == null)
            {
                // Falls back to the first stored root unit. If an instance with the same unique
                // identifier is already queued, that instance is edited instead, so changes are
                // not split across two copies.
                businessUnit = BusinessUnit.Repository.GetRootBusinessUnitsByCompanyCode(company.Code).FirstOrDefault();
                if (businessUnit != null)
                {
                    var u = bus2Save.FirstOrDefault(o => o.UniqueIdentifier == businessUnit.UniqueIdentifier);
                    if (u != null)
                    {
                        businessUnit = u;
                        createNewBu = false;
                    }
                }
            }
            else
                createNewBu = false;

            if (businessUnit != null)
            {
                // Adds the user only if missing. Example: a unit holding ids 5 and 7 with a count
                // of 2 becomes 5, 7 and 9 with a count of 3 for user 9; adding user 7 again
                // changes nothing.
                if (businessUnit.UsersIds.Count > 0)
                {
                    if (!businessUnit.UsersIds.Contains(userRef.Id))
                    {
                        businessUnit.UsersIds.Add(userRef.Id);
                        businessUnit.NumOfUsers = businessUnit.NumOfUsers + 1;
                    }
                }
                else
                {
                    // With an empty id list, the count is reset to 1 rather than incremented. This
                    // realigns it with the list whatever value it held before.
                    businessUnit.UsersIds.Add(userRef.Id);
                    businessUnit.NumOfUsers = 1;
                }
                    
            }
            else if (createNewBu)
            {
                // With no root unit in the queue or the store, a new one is built. It may already
                // hold the user's id from the company's active users, so the Contains check avoids
                // adding it twice.
                businessUnit = this.CreateNewBusinessUnit(company);
                if (!businessUnit.UsersIds.Contains(userRef.Id))
                {
                    businessUnit.UsersIds.Add(userRef.Id);
                    businessUnit.NumOfUsers = businessUnit.NumOfUsers + 1;
                }
            }
            // Queues a unit loaded from the store or newly built. A unit found already queued is
            // edited in place and not added again.
            if (createNewBu)
                bus2Save.Add(businessUnit);
        }

        /// <summary>
        /// Deletes the user from business units.
        /// </summary>
        /// <param name="businessUnits">The business units.</param>
        /// <param name="userRef">The user reference.</param>
        /// <param name="bus2Save">Bus to save.</param>
        /// <param name="keys2Delete">Keys to delete.</param>
        private void DeleteUserFromBusinessUnits(EntityList<BusinessUnit> businessUnits, UserRef userRef, ref CustomList<BusinessUnit> bus2Save, ref List<DeleteUserKeyByParamsQueryParameters> keys2Delete)
        {
            // Walks the tree depth first and removes the user wherever present. Each removal
            // lowers the count by one and queues deletion of the unit key identified by the unit's
            // unique identifier.
            foreach (var businessUnit in businessUnits)
            {
                // A copy already queued in this run takes priority, so edits go to the instance
                // that will actually be saved. Only units not yet queued are added to the save
                // list here.
                var u = bus2Save.FirstOrDefault(o => o.UniqueIdentifier == businessUnit.UniqueIdentifier);
                if (u == null) 
                {
                    if (businessUnit.UsersIds.Count > 0)
                    {
                        if (businessUnit.UsersIds.Contains(userRef.Id))
                        {
                            businessUnit.UsersIds.Remove(userRef.Id);
                            businessUnit.NumOfUsers = businessUnit.NumOfUsers - 1;
                            bus2Save.Add(businessUnit);
                            keys2Delete.Add(this.CreateUserKeyDelete(KeyTypeEnum.BusinessUnit, businessUnit.UniqueIdentifier, userRef.UserCode));
                        }
                    }
                }
                else if (u.UsersIds.Count > 0 && u.UsersIds.Contains(userRef.Id))
                {
                    // The queued copy is already in the save list, so only the key deletion needs
                    // queuing.
                    u.UsersIds.Remove(userRef.Id);
                    u.NumOfUsers = u.NumOfUsers - 1;
                    keys2Delete.Add(this.CreateUserKeyDelete(KeyTypeEnum.BusinessUnit, businessUnit.UniqueIdentifier, userRef.UserCode));
                }
                // Recursion follows the children of the unit from the tree passed in, not those of
                // any queued copy.
                if (businessUnit.ChildBusinessUnits != null)
                {
                    this.DeleteUserFromBusinessUnits(businessUnit.ChildBusinessUnits, userRef, ref bus2Save, ref keys2Delete);
                }
            }
        }

        /// <summary>
        /// Creates the user key delete.
        /// </summary>
        /// <param name="keyType">Type of the key.</param>
        /// <param name="ownerCode">The owner code.</param>
        /// <param name="userCode">The user code.</param>
        /// <returns>DeleteUserKeyByParamsQueryParameters</returns>
        private DeleteUserKeyByParamsQueryParameters CreateUserKeyDelete(KeyTypeEnum keyType, string ownerCode, string userCode)
        {
            // The owner code goes into the Company field both for organization keys (a company
            // code) and for business unit keys (a unit's unique identifier).
            return new DeleteUserKeyByParamsQueryParameters
                                {
                                    Type = keyType,
                                    Company = ownerCode,
                                    UCode = userCode,
                                    isAppKey = false
                                };
        }

        /// <summary>
        /// Creates the new business unit.
        /// </summary>
        /// <param name="companyRef">The company reference.</param>
        /// <returns>BusinessUnit</returns>
        private BusinessUnit CreateNewBusinessUnit(CompanyRef companyRef)
        {
            // Without an origin country on the company, a fixed default code is used both for the
            // translation language and for the contact's country.
            var countryOriginCode = !string.IsNullOrEmpty(companyRef.CountryOriginCode) ? companyRef.CountryOriginCode : "EN";
            var newBusinessUnit = new BusinessUnit();

            // Each default text is looked up by sentence key in the lowercased language. When the
            // translator returns null, the sentence's built-in default value is used.
            newBusinessUnit.Name = Fenlalio.Translator.Services.Contracts.Core.TranslatorManager.GetSpecificSentenceValue(AlneDex.Entities.Marketplace.Helpers.MarketplaceSentences.TenderingMessages.BusinessUnitDefaultDummyName, countryOriginCode.ToLower())
                ?? AlneDex.Entities.Marketplace.Helpers.MarketplaceSentences.TenderingMessages.BusinessUnitDefaultDummyName_DefaultValue; 
            newBusinessUnit.ParentCompanyCode = companyRef.Code;
            newBusinessUnit.Description = Fenlalio.Translator.Services.Contracts.Core.TranslatorManager.GetSpecificSentenceValue(AlneDex.Entities.Marketplace.Helpers.MarketplaceSentences.TenderingMessages.BusinessUnitDefaultDummyDescription, countryOriginCode.ToLower())
                ?? AlneDex.Entities.Marketplace.Helpers.MarketplaceSentences.TenderingMessages.BusinessUnitDefaultDummyDescription_DefaultValue;
            newBusinessUnit.ActivationState = BaseStateEnum.Active;
            // The unique identifier comes from a shared counter, so each new unit gets a fresh
            // value even before it is saved.
            newBusinessUnit.UniqueIdentifier = Counter.NextValue(CounterName.Buid);
            newBusinessUnit.Contact = new AlneDex.Entities.Marketplace.Common.Contact();
            newBusinessUnit.Contact.StreetAddress = Fenlalio.Translator.Services.Contracts.Core.TranslatorManager.GetSpecificSentenceValue(AlneDex.Entities.Marketplace.Helpers.MarketplaceSentences.TenderingMessages.BusinessUnitDefaultDummyAddress, countryOriginCode.ToLower())
                ?? AlneDex.Entities.Marketplace.Helpers.MarketplaceSentences.TenderingMessages.BusinessUnitDefaultDummyAddress_DefaultValue;
            // The contact's zip code and phone numbers are generated by the random helper, not
            // taken from the company.
            newBusinessUnit.Contact.ZipCode = Fenlalio.CommonLibrary.Helpers.RandomHelper.NewZipCode(4);
            newBusinessUnit.Contact.CountryCode = countryOriginCode;
            newBusinessUnit.Contact.PhoneNumber = Fenlalio.CommonLibrary.Helpers.RandomHelper.NewNumberCode(9);
            newBusinessUnit.Contact.MobilePhone = Fenlalio.CommonLibrary.Helpers.RandomHelper.NewNumberCode(9);
            newBusinessUnit.Contact.FaxNumber = Fenlalio.CommonLibrary.Helpers.RandomHelper.NewNumberCode(9);
            newBusinessUnit.Contact.EmailAddress = Fenlalio.Translator.Services.Contracts.Core.TranslatorManager.GetSpecificSentenceValue(AlneDex.Entities.Marketplace.Helpers.MarketplaceSentences.TenderingMessages.BusinessUnitDefaultDummyEMail, countryOriginCode.ToLower())
                ?? AlneDex.Entities.Marketplace.Helpers.MarketplaceSentences.TenderingMessages.BusinessUnitDefaultDummyEMail_DefaultValue;
            // Marked as the company's root with no users. Users are added only from the
            // community's list of active users below.
            newBusinessUnit.IsRoot = true;
            newBusinessUnit.NumOfUsers = 0;
            using (var usersService = new AlneDex.Services.Community.Contracts.Users.UsersServiceClient())
            {
                // Asks the community users service, under the system identity, for the company's
                // active users. Only those that also exist as local references get their ids
                // added.
                var result = usersService.GetActiveUsersByCompanyCode(new AlneDex.Services.Community.Contracts.Users.GetActiveUsersByCompanyCodeRequestMessage(new RequestMessageInfo
                {
                    ApplicationName = CommonSettings.ApplicationName,
                    CompanyCode = CommonSettings.SystemCompanyCode,
                    UserCode = CommonSettings.SystemUserCode
                }) { CompanyCode = companyRef.Code });
                if (result != null && result.QueryResult != null && result.QueryResult.Count > 0)
                {
                    var usrs = UserRef.Repository.GetUserRefsByCode(result.QueryResult.Items.Select(u => u.UserCode).ToList());
                    if (usrs != null && usrs.Count > 0)
                    {
                        foreach (var usr in usrs)
                        {
                            if (!newBusinessUnit.UsersIds.Contains(usr.Id))
                            {
                                newBusinessUnit.UsersIds.AddRange(usrs.Select(u => u.Id));
                                newBusinessUnit.NumOfUsers = newBusinessUnit.NumOfUsers + usrs.Count;
                            }
                             
                        }
                    }
                }
            }
            return newBusinessUnit;
        }

        /// <summary>
        /// Gets the objects from community.
        /// </summary>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        /// <param name="companiesStartIdx">The companies start idx.</param>
        /// <param name="usersStartIdx">The users start idx.</param>
        /// <param name="membershipsStartIdx">The memberships start idx.</param>
        /// <param name="noticesStartIdx">The notices start idx.</param>
        /// <returns>GetObjectReferenceByVersionDateResponseMessage</returns>
        private static GetObjectReferenceByVersionDateResponseMessage GetObjectsFromCommunity(DateTime from, DateTime to, int? companiesStartIdx, int? usersStartIdx, int? membershipsStartIdx, int? noticesStartIdx)
        {
            // A new service client is created for each page request and disposed when the call
            // returns.
            using (var client = new CommonServiceClient())
            {
                var requestMessage = new GetObjectReferenceByVersionDateRequestMessage(new RequestMessageInfo
                {
                    ApplicationName = CommonSettings.ApplicationName,
                    CompanyCode = CommonSettings.SystemCompanyCode,
                    UserCode = CommonSettings.SystemUserCode
                });
                // The time window and the four per-category start indexes are passed exactly as
                // the caller tracks them.
                requestMessage.ChunkSize = chunkSize;
                requestMessage.LastUpdateDateTime = from;
                requestMessage.UntilDateTime = to;
                requestMessage.StartIndexCompanies = companiesStartIdx;
                requestMessage.StartIndexUsers = usersStartIdx;
                requestMessage.StartIndexMemberships = membershipsStartIdx;
                requestMessage.StartIndexContractNotice = noticesStartIdx;
                return client.GetObjectReferenceByVersionDate(requestMessage);
            }
        }

        /// <summary>
        /// Parses by member name, ignoring case. Enum.Parse throws when the text matches no member,
        /// and a bad name in any notice stops the run.
        /// </summary>
        public static T ParseEnum<T>(string value)
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }

        /// <summary>
        /// Releases the designer container when it exists and disposing is true, then lets the base
        /// job clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container that Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
