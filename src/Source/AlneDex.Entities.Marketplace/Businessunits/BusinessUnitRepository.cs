/*
 * Reads a company's business units by ParentCompanyCode: either its roots alone, or all of its
 * units linked into trees in memory.
 */
namespace AlneDex.Entities.Marketplace.Businessunits
{
    using System.Linq;
    using Fenlalio.CommonLibrary.Entities;

    /// <summary>
    /// The BusinessUnit table; a company's units all have its code.
    /// </summary>
    public class BusinessUnitRepository : EntityRepository<BusinessUnit>
    {
        /// <summary>
        /// This query leaves ChildBusinessUnits unfilled.
        /// </summary>
        public EntityList<BusinessUnit> GetRootBusinessUnitsByCompanyCode(string companyCode)
        {
            return this.Where("\"ParentCompanyCode\" = $1 AND \"IsRoot\"", companyCode);
        }

        /// <summary>
        /// The company's roots with their trees.
        /// </summary>
        public EntityList<BusinessUnit> GetBusinessUnitRootByCompanyCode(string companyCode)
        {
            var units = this.Where("\"ParentCompanyCode\" = $1", companyCode);
            var roots = new EntityList<BusinessUnit>();
            foreach (var unit in units)
            {
                unit.ChildBusinessUnits = new EntityList<BusinessUnit>();
                // Children are found in the same loaded list, so each child's own list gets filled
                // as well. For root A, B under A and C under B, the result is [A], with A holding
                // [B] and B holding [C].
                unit.ChildBusinessUnits.AddRange(units.Where(o => o.ParentUniqueIdentifier == unit.UniqueIdentifier));
                if (unit.IsRoot)
                    roots.Add(unit);
            }
            return roots;
        }
    }
}
