namespace AlneDex.Entities.Marketplace.Common
{
    /// <summary>
    /// Where and how to reach a business unit.
    /// </summary>
    public class Contact
    {
        public string StreetAddress { get; set; }

        public string ZipCode { get; set; }

        public string CountryCode { get; set; }

        public string PhoneNumber { get; set; }

        public string MobilePhone { get; set; }

        public string FaxNumber { get; set; }

        public string EmailAddress { get; set; }
    }
}
