/*
 * Reads rows of the table named after the entity type, and saves entities one at a time through
 * Persist.
 */
namespace Fenlalio.CommonLibrary.Entities
{
    using System.Collections.Generic;

    /// <summary>
    /// The table of an entity.
    /// </summary>
    public class EntityRepository<T> where T : BaseEntity, new()
    {
        public void Save(IEnumerable<T> entities)
        {
            foreach (var entity in entities)
            {
                entity.Persist();
            }
        }

        protected EntityList<T> Where(string condition, params object[] values)
        {
            // For BusinessUnit this selects from "BusinessUnit", and callers mark their values in
            // the condition as $1.
            return DataAccess.Query<T>(string.Format("SELECT * FROM \"{0}\" WHERE {1}", typeof(T).Name, condition), values);
        }
    }
}
