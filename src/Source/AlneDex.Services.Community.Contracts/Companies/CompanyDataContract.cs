/*
 * Carries a community company as the service sends it. CompanyRef has the same fields, but holds
 * Province directly rather than under a contact object.
 */
namespace AlneDex.Services.Community.Contracts.Companies
{
    /// <summary>
    /// A community company.
    /// </summary>
    public class CompanyDataContract
    {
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
        /// A plain int?, while CompanyRef.WantToDO is a nullable WantToDOEnum.
        /// </summary>
        public int? WantToDO { get; set; }

        public bool IsActive { get; set; }

        public string LogoImageName { get; set; }

        public CompanyContactDataContract Contact { get; set; }
    }

    /// <summary>
    /// Where a company is.
    /// </summary>
    public class CompanyContactDataContract
    {
        /// <summary>
        /// Province is the only contact field this contract carries.
        /// </summary>
        public string Province { get; set; }
    }
}
