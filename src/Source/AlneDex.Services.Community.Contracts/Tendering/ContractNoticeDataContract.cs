/*
 * Carries a community contract notice as the service sends it, with the same fields as
 * ContractNoticeRef.
 */
namespace AlneDex.Services.Community.Contracts.Tendering
{
    using System;

    /// <summary>
    /// A community contract notice.
    /// </summary>
    public class ContractNoticeDataContract
    {
        public string UniqueIdentifier { get; set; }

        public ContractNoticeStateDataContract ContractNoticeState { get; set; }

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
    /// Draft 0, Published 1, Closed 2, with the same names and order as ContractNoticeStateEnum, so
    /// a number keeps its name when cast from one enum to the other.
    /// </summary>
    public enum ContractNoticeStateDataContract
    {
        Draft,
        Published,
        Closed
    }
}
