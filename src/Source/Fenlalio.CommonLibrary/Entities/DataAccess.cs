/*
 * Moves entities to and from PostgreSQL, opening a pooled connection from the "Marketplace"
 * connection string for each call and closing it afterwards. Every call goes through Command,
 * which binds the values in order to $1, $2… and converts enums, string-list records and other
 * objects on the way in. Query reverses those conversions when filling properties by column name,
 * and it marks loaded BaseEntity objects as saved. Save builds a single upsert statement from the
 * properties that Columns returns and runs it through Execute.
 */
namespace Fenlalio.CommonLibrary.Entities
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Configuration;
    using System.Linq;
    using System.Reflection;
    using System.Text.Json;
    using Npgsql;

    /// <summary>
    /// Entities to and from the Marketplace database, one connection at a time.
    /// </summary>
    public static class DataAccess
    {
        /// <summary>
        /// Created once, on first use of the class. The data source pools connections, so opening
        /// one per call reuses them.
        /// </summary>
        private static readonly NpgsqlDataSource Database = NpgsqlDataSource.Create(ConfigurationManager.ConnectionStrings["Marketplace"].ConnectionString);

        /// <summary>
        /// Each row into a T, each column into the property of its name.
        /// </summary>
        public static EntityList<T> Query<T>(string sql, params object[] values) where T : new()
        {
            // An empty list is returned when no rows match.
            var result = new EntityList<T>();
            using (var connection = Database.OpenConnection())
            using (var reader = Command(connection, sql, values).ExecuteReader())
            {
                while (reader.Read())
                {
                    // A new T is created for each row. Once its columns are set, a BaseEntity is
                    // marked as saved, so an entity that was just loaded starts out not dirty.
                    var item = new T();
                    for (var i = 0; i < reader.FieldCount; i++)
                    {
                        // Every column must name a public property of T exactly, including case.
                        // The lookup finds no property otherwise, and the next line then fails.
                        var property = typeof(T).GetProperty(reader.GetName(i));
                        // Nullable types are unwrapped so the checks below see the base type; for
                        // example, a ContractNoticeStateEnum? property is tested as
                        // ContractNoticeStateEnum.
                        var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                        // A database NULL becomes a null property value.
                        var value = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        // Conversions: a bigint[] becomes a List<long> (as for UsersIds), a stored
                        // integer becomes the enum member with that number, and text read into a
                        // property that is not a string is parsed as JSON (for example, an object
                        // like Contact). A string property keeps the raw text.
                        if (value is long[] numbers)
                            value = new List<long>(numbers);
                        else if (value != null && type.IsEnum)
                            value = Enum.ToObject(type, value);
                        else if (value is string json && type != typeof(string))
                            value = JsonSerializer.Deserialize(json, type);
                        property.SetValue(item, value);
                    }
                    (item as BaseEntity)?.MarkSaved();
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the statement returns no rows
        /// (such as a DELETE). A count(*) comes back as a long.
        /// </summary>
        public static object Execute(string sql, params object[] values)
        {
            using (var connection = Database.OpenConnection())
            {
                return Command(connection, sql, values).ExecuteScalar();
            }
        }

        /// <summary>
        /// Inserts the row, or updates the row of its [Key].
        /// </summary>
        internal static void Save(BaseEntity entity)
        {
            // Properties marked DatabaseGenerated are left out so the database fills them. The
            // names, the $n placeholders and the values are all built from this one list, so they
            // stay aligned.
            var columns = Columns(entity.GetType()).Where(p => !p.IsDefined(typeof(DatabaseGeneratedAttribute))).ToList();
            var names = columns.Select(p => "\"" + p.Name + "\"").ToList();
            // The [Key] properties form the ON CONFLICT target. The type needs one or more such
            // properties that are not database-generated, and a unique constraint on those
            // columns.
            var keys = columns.Where(p => p.IsDefined(typeof(KeyAttribute))).Select(p => "\"" + p.Name + "\"");
            // The table name is the class name. For example, a type with Code [Key] and Name
            // gives: INSERT INTO "T" ("Code", "Name") VALUES ($1, $2) ON CONFLICT ("Code") DO
            // UPDATE SET "Code" = EXCLUDED."Code", "Name" = EXCLUDED."Name".
            var sql = string.Format("INSERT INTO \"{0}\" ({1}) VALUES ({2}) ON CONFLICT ({3}) DO UPDATE SET {4}", entity.GetType().Name, string.Join(", ", names), string.Join(", ", names.Select((n, i) => "$" + (i + 1))), string.Join(", ", keys), string.Join(", ", names.Select(n => n + " = EXCLUDED." + n)));
            Execute(sql, columns.Select(p => p.GetValue(entity)).ToArray());
        }

        internal static IEnumerable<PropertyInfo> Columns(Type type)
        {
            // Only settable properties are columns, so read-only computed properties and NotMapped
            // ones are skipped.
            return type.GetProperties().Where(p => p.CanWrite && !p.IsDefined(typeof(NotMappedAttribute)));
        }

        /// <summary>
        /// The command with the values as $1, $2...; enums as int, string lists as text[], objects as JSON.
        /// </summary>
        private static NpgsqlCommand Command(NpgsqlConnection connection, string sql, object[] values)
        {
            // The parameters have no names, so Npgsql binds them by position: the first value is
            // $1, the second $2, and so on.
            var command = new NpgsqlCommand(sql, connection);
            foreach (var value in values)
            {
                // Null is sent as DBNull.Value, and the checks below may then replace the value.
                var parameter = new NpgsqlParameter { Value = value ?? DBNull.Value };
                // Enums are sent as their int values. A StringListDataRecord is sent as its
                // List<string>, which is a text[]. Any other class that is neither a string nor a
                // collection is sent as JSON text. Lists such as List<long> are sent unchanged, as
                // arrays.
                if (value is Enum)
                    parameter.Value = Convert.ToInt32(value);
                else if (value is Common.StringListDataRecord record)
                    parameter.Value = record.Values;
                else if (value != null && value.GetType().IsClass && !(value is string) && !(value is IEnumerable))
                    parameter.Value = JsonSerializer.Serialize(value);
                command.Parameters.Add(parameter);
            }
            return command;
        }
    }
}
