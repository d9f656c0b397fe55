/*
 * Holds the texts for a placeholder business unit: a name, a description, an address and an email.
 * Each is a key constant paired with a _DefaultValue constant that holds its English text.
 */
namespace AlneDex.Entities.Marketplace.Helpers
{
    /// <summary>
    /// Sentence keys and untranslated texts.
    /// </summary>
    public static class MarketplaceSentences
    {
        public static class TenderingMessages
        {
            /// <summary>
            /// Each key's string equals its constant's name, and each _DefaultValue constant comes
            /// right after its key.
            /// </summary>
            public const string BusinessUnitDefaultDummyName = "BusinessUnitDefaultDummyName";
            public const string BusinessUnitDefaultDummyName_DefaultValue = "Main business unit";
            public const string BusinessUnitDefaultDummyDescription = "BusinessUnitDefaultDummyDescription";
            public const string BusinessUnitDefaultDummyDescription_DefaultValue = "Main unit of the company";
            public const string BusinessUnitDefaultDummyAddress = "BusinessUnitDefaultDummyAddress";
            public const string BusinessUnitDefaultDummyAddress_DefaultValue = "Address to be completed";
            public const string BusinessUnitDefaultDummyEMail = "BusinessUnitDefaultDummyEMail";
            public const string BusinessUnitDefaultDummyEMail_DefaultValue = "email@tobecompleted.com";
        }
    }
}
