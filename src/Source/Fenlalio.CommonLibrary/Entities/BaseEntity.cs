/*
 * Detects changes by serializing every column value to JSON and comparing the result with the
 * snapshot from the last save. A new instance has no snapshot, so it starts dirty.
 */
namespace Fenlalio.CommonLibrary.Entities
{
    using System.Linq;
    using System.Text.Json;
    using System.Transactions;

    /// <summary>
    /// A row of its type's table, dirty when new or changed.
    /// </summary>
    public abstract class BaseEntity
    {
        private string savedValues;

        public static TransactionOptions DefaultTransactionOptions => new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted };

        public bool IsDirty => this.savedValues != this.CurrentValues();

        public void Persist()
        {
            DataAccess.Save(this);
            // Runs only after Save returns, so a failed save leaves the entity dirty.
            this.MarkSaved();
        }

        internal void MarkSaved()
        {
            this.savedValues = this.CurrentValues();
        }

        private string CurrentValues()
        {
            return JsonSerializer.Serialize(DataAccess.Columns(this.GetType()).Select(p => p.GetValue(this)));
        }
    }
}
