/*
 * These repositories read and write the reference tables. Most of them extend EntityRepository and
 * filter with Where, passing SQL with $1, $2… placeholders followed by the values for those
 * placeholders, in order. The deletes and the update-log read go straight through DataAccess.
 */
namespace AlneDex.Entities.Marketplace.References
{
    using System.Collections.Generic;
    using System.Linq;
    using Fenlalio.CommonLibrary.Entities;
    using Fenlalio.CommonLibrary.Entities.Common;

    /// <summary>
    /// The CompanyRef table.
    /// </summary>
    public class CompanyRefRepository : EntityRepository<CompanyRef>
    {
        /// <summary>
        /// Returns every row whose code is one of the given codes. Codes with no row are simply
        /// absent from the result, and an empty list returns no rows.
        /// </summary>
        public EntityList<CompanyRef> GetCompanyRefsByCode(List<string> codes)
        {
            // The list is sent as a single array parameter, and = ANY tests each row's code
            // against it, so a code that appears twice in the list still matches its row only
            // once.
            return this.Where("\"Code\" = ANY($1)", codes);
        }

        public CompanyRef GetCompanyRefByCode(string code)
        {
            // Returns null when no row has this code.
            return this.Where("\"Code\" = $1", code).FirstOrDefault();
        }
    }

    /// <summary>
    /// The UserRef table.
    /// </summary>
    public class UserRefRepository : EntityRepository<UserRef>
    {
        public EntityList<UserRef> GetUserRefsByCode(List<string> codes)
        {
            // Works the same way as GetCompanyRefsByCode: unknown codes are left out, and an empty
            // list gives an empty result.
            return this.Where("\"Code\" = ANY($1)", codes);
        }
    }

    /// <summary>
    /// The UserKey table.
    /// </summary>
    public class UserKeyRepository : EntityRepository<UserKey>
    {
        public CompanyUserKeyExistsQueryResultSet CompanyUserKeyExists(string companyCode, string userCode)
        {
            // For Organization keys, the Key column holds the company code, so this finds the
            // user's membership key for that company.
            var keys = this.Where("\"KeyType\" = $1 AND \"Key\" = $2 AND \"UserCode\" = $3", KeyTypeEnum.Organization, companyCode, userCode);
            // Exist is true when one or more matching keys are found.
            return new CompanyUserKeyExistsQueryResultSet { Exist = keys.Count > 0 };
        }

        public void DeleteUserKeyByParams(DeleteUserKeyByParamsQueryParameters parameters)
        {
            // All four columns must match, so a key that differs only in IsAppKey is kept.
            var sql = "DELETE FROM \"UserKey\" WHERE \"KeyType\" = $1 AND \"Key\" = $2 AND \"UserCode\" = $3 AND \"IsAppKey\" = $4";
            // Execute returns the scalar result, which is null for a DELETE; it is ignored here.
            DataAccess.Execute(sql, parameters.Type, parameters.Company, parameters.UCode, parameters.isAppKey);
        }
    }

    /// <summary>
    /// The ContractNoticeRef table.
    /// </summary>
    public class ContractNoticeRefRepository : EntityRepository<ContractNoticeRef>
    {
        public EntityList<ContractNoticeRef> GetContractNoticeRefsByUniqueIdentifiers(StringListDataRecord uniqueIdentifiers)
        {
            // The record wraps the identifiers so they are bound as one array parameter for ANY.
            return this.Where("\"UniqueIdentifier\" = ANY($1)", uniqueIdentifiers);
        }
    }

    /// <summary>
    /// The ObjectReferenceUpdateLog table.
    /// </summary>
    public class ObjectReferenceUpdateLogRepository
    {
        public GetLatestObjectRefUpdateLogQueryResultSet GetLatestObjectRefUpdateLog()
        {
            // An aggregate with HAVING count(*) > 0 and no GROUP BY returns no row at all when the
            // log is empty. FirstOrDefault then gives null rather than a row with a null LogDate.
            // The quoted aliases must match the result set's property names, because Query maps
            // columns by name.
            return DataAccess.Query<GetLatestObjectRefUpdateLogQueryResultSet>(
                "SELECT max(\"LogDate\") AS \"LogDate\", now() AS \"EndDate\" FROM \"ObjectReferenceUpdateLog\" HAVING count(*) > 0").FirstOrDefault();
        }
    }
}
