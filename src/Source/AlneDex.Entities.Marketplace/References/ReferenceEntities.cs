/*
 * Keeps local copies of community companies, users and contract notices, plus the keys that tie a
 * user to a company or business unit, each reached through its own static Repository.
 * ObjectReferenceUpdateLog records dates keyed by LogDate, and
 * GetLatestObjectRefUpdateLogQueryResultSet pairs such a date with an EndDate. The other classes
 * shape query parameters and results, and the enums mirror community states.
 */
namespace AlneDex.Entities.Marketplace.References
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Fenlalio.CommonLibrary.Entities;

    /// <summary>
    /// A community company's copy.
    /// </summary>
    public class CompanyRef : BaseEntity
    {
        /// <summary>
        /// One repository per entity type, created once and shared by every caller.
        /// </summary>
        public static CompanyRefRepository Repository { get; } = new CompanyRefRepository();

        [Key]
        public string Code { get; set; }

        public string Name { get; set; }

        public string VAT { get; set; }

        public bool TeamsManagementSettingsTeams { get; set; }

        public bool TeamsLimitedUsersAccess { get; set; }

        public bool TeamsManagementSettingsTeamsForAPP { get; set; }

        public bool TeamsLimitedUsersAccessForAPP { get; set; }

        public bool FenlalioTrust { get; set; }

        public string LegalName { get; set; }

        public string CommercialName { get; set; }

        /// <summary>
        /// Nullable, like the int? WantToDO of CompanyDataContract.
        /// </summary>
        public WantToDOEnum? WantToDO { get; set; }

        public bool IsActive { get; set; }

        public string LogoImageName { get; set; }

        /// <summary>
        /// CompanyDataContract holds Province under its Contact and has no CountryOriginCode; every
        /// other field here has a same-named field there.
        /// </summary>
        public string Province { get; set; }

        public string CountryOriginCode { get; set; }
    }

    /// <summary>
    /// A community user's copy.
    /// </summary>
    public class UserRef : BaseEntity
    {
        public static UserRefRepository Repository { get; } = new UserRefRepository();

        /// <summary>
        /// The database fills Id, but Code, not Id, is the key.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        [Key]
        public string Code { get; set; }

        /// <summary>
        /// Only reads Code and has no setter of its own.
        /// </summary>
        public string UserCode => this.Code;

        public string CAT { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// Builds an unsaved key of type Organization, so ("u1", "c1") gives Key "c1", UserCode
        /// "u1" and IsAppKey false; nothing is written here.
        /// </summary>
        public static UserKey CreateCompanyUserKey(string userCode, string companyCode)
        {
            return new UserKey { KeyType = KeyTypeEnum.Organization, Key = companyCode, UserCode = userCode };
        }
    }

    /// <summary>
    /// A user's key to a company or business unit.
    /// </summary>
    public class UserKey : BaseEntity
    {
        public static UserKeyRepository Repository { get; } = new UserKeyRepository();

        /// <summary>
        /// KeyType, Key and UserCode together form the key. The same Key under Organization and
        /// under BusinessUnit makes two rows, while IsAppKey, outside the key, cannot tell two rows
        /// apart.
        /// </summary>
        [Key]
        public KeyTypeEnum KeyType { get; set; }

        [Key]
        public string Key { get; set; }

        [Key]
        public string UserCode { get; set; }

        public bool IsAppKey { get; set; }
    }

    /// <summary>
    /// A community contract notice's copy.
    /// </summary>
    public class ContractNoticeRef : BaseEntity
    {
        public static ContractNoticeRefRepository Repository { get; } = new ContractNoticeRefRepository();

        [Key]
        public string UniqueIdentifier { get; set; }

        /// <summary>
        /// Same member names, in the same order, as ContractNoticeStateDataContract.
        /// </summary>
        public ContractNoticeStateEnum ContractNoticeState { get; set; }

        public string Description { get; set; }

        public DateTime? DueDateForReceivingObjections { get; set; }

        public DateTime? DueDateForReceivingReplies { get; set; }

        public string FullLocation { get; set; }

        public DateTime? OpeningRepliesDate { get; set; }

        public string RequestName { get; set; }

        public string RequestReference { get; set; }

        public string TimeZone { get; set; }

        public bool CurrentVersion { get; set; }

        public bool MostRecent { get; set; }

        public bool LimitRepliesToSmallCompaniesByLot { get; set; }
    }

    /// <summary>
    /// The end of a run's window.
    /// </summary>
    public class ObjectReferenceUpdateLog : BaseEntity
    {
        public static ObjectReferenceUpdateLogRepository Repository { get; } = new ObjectReferenceUpdateLogRepository();

        /// <summary>
        /// As the key, each LogDate can appear only once.
        /// </summary>
        [Key]
        public DateTime LogDate { get; set; }
    }

    /// <summary>
    /// Numbered as in the community.
    /// </summary>
    public enum WantToDOEnum
    {
    }

    public enum KeyTypeEnum
    {
        /// <summary>
        /// Unnumbered, so Organization is 0 and BusinessUnit is 1.
        /// </summary>
        Organization,
        BusinessUnit
    }

    public enum ContractNoticeStateEnum
    {
        Draft,
        Published,
        Closed
    }

    /// <summary>
    /// Which user key to delete.
    /// </summary>
    public class DeleteUserKeyByParamsQueryParameters
    {
        /// <summary>
        /// These four have the same types as UserKey's KeyType, Key, UserCode and IsAppKey.
        /// </summary>
        public KeyTypeEnum Type { get; set; }

        public string Company { get; set; }

        public string UCode { get; set; }

        public bool isAppKey { get; set; }
    }

    /// <summary>
    /// Whether a company user key exists.
    /// </summary>
    public class CompanyUserKeyExistsQueryResultSet
    {
        /// <summary>
        /// Nullable, so null stands apart from false.
        /// </summary>
        public bool? Exist { get; set; }
    }

    /// <summary>
    /// The latest log date and the database's time.
    /// </summary>
    public class GetLatestObjectRefUpdateLogQueryResultSet
    {
        public DateTime LogDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}
