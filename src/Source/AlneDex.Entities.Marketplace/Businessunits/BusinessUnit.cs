/*
 * Describes one node of a company's business-unit tree. ParentCompanyCode ties it to the company,
 * ParentUniqueIdentifier holds the parent's UniqueIdentifier, and IsRoot marks top nodes.
 * ChildBusinessUnits is not stored, and BusinessUnitRepository fills it after loading.
 */
namespace AlneDex.Entities.Marketplace.Businessunits
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using AlneDex.Entities.Marketplace.Common;
    using Fenlalio.CommonLibrary.Entities;
    using Fenlalio.CommonLibrary.Entities.Common;

    /// <summary>
    /// A unit of a company's tree.
    /// </summary>
    public class BusinessUnit : BaseEntity
    {
        public static BusinessUnitRepository Repository { get; } = new BusinessUnitRepository();

        [Key]
        public string UniqueIdentifier { get; set; }

        public string ParentUniqueIdentifier { get; set; }

        public string ParentCompanyCode { get; set; }

        public bool IsRoot { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new unit never has a null UsersIds.
        /// </summary>
        public List<long> UsersIds { get; set; } = new List<long>();

        public int NumOfUsers { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public BaseStateEnum ActivationState { get; set; }

        public Contact Contact { get; set; }

        [NotMapped]
        public EntityList<BusinessUnit> ChildBusinessUnits { get; set; }
    }
}
