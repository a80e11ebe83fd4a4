/*
 * Stand-in for SubSonic's SimpleRepository (no registry here serves SubSonic), holding only what
 * Peldevio.Guardian.Data.Db calls. It reads the named connection string and its provider from the
 * configuration and stores through that ADO.NET provider (Mono.Data.Sqlite here). With
 * RunMigrations it creates a type's table from its public properties; rows are inserted and
 * deleted by the key property (Id, or the type's name followed by Id, else the first property),
 * with every value passed as a parameter.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Linq;
using System.Reflection;

namespace SubSonic.Repository
{
    public enum SimpleRepositoryOptions
    {
        Default,
        RunMigrations
    }

    public class SimpleRepository
    {
        private readonly ConnectionStringSettings _settings;
        private readonly SimpleRepositoryOptions _options;
        private readonly HashSet<Type> _migrated = new HashSet<Type>();

        public SimpleRepository(string connectionStringName, SimpleRepositoryOptions options)
        {
            _settings = ConfigurationManager.ConnectionStrings[connectionStringName];
            if (_settings == null) throw new ConfigurationErrorsException("There is no connection string named " + connectionStringName + ".");
            _options = options;
        }

        /// <summary>
        /// Returns nothing in this stub, while SubSonic's SimpleRepository.Add returns the new
        /// item's key.
        /// </summary>
        public void Add<T>(T item) where T : class, new()
        {
            AddMany(new[] { item });
        }

        public void AddMany<T>(IEnumerable<T> items) where T : class, new()
        {
            var properties = typeof(T).GetProperties();
            var sql = string.Format("INSERT INTO \"{0}\" ({1}) VALUES ({2})", typeof(T).Name,
                                    string.Join(", ", properties.Select(p => "\"" + p.Name + "\"")),
                                    string.Join(", ", properties.Select((p, i) => "@p" + i)));
            Execute<T>(sql, items.Select(item => properties.Select(p => p.GetValue(item, null)).ToArray()));
        }

        public void Delete<T>(object key) where T : class, new()
        {
            Execute<T>(string.Format("DELETE FROM \"{0}\" WHERE \"{1}\" = @p0", typeof(T).Name, KeyOf(typeof(T)).Name), new[] { new[] { key } });
        }

        public void DeleteMany<T>(IEnumerable<T> items) where T : class, new()
        {
            var key = KeyOf(typeof(T));
            Execute<T>(string.Format("DELETE FROM \"{0}\" WHERE \"{1}\" = @p0", typeof(T).Name, key.Name), items.Select(item => new[] { key.GetValue(item, null) }));
        }

        private static PropertyInfo KeyOf(Type type)
        {
            var properties = type.GetProperties();
            return properties.FirstOrDefault(p => p.Name.Equals("Id", StringComparison.OrdinalIgnoreCase) || p.Name.Equals(type.Name + "Id", StringComparison.OrdinalIgnoreCase))
                   ?? properties.First();
        }

        private void Execute<T>(string sql, IEnumerable<object[]> rows)
        {
            var factory = DbProviderFactories.GetFactory(_settings.ProviderName);
            using (var connection = factory.CreateConnection())
            {
                connection.ConnectionString = _settings.ConnectionString;
                connection.Open();
                if (_options == SimpleRepositoryOptions.RunMigrations && _migrated.Add(typeof(T)))
                {
                    var key = KeyOf(typeof(T));
                    // Columns get no type in this stub, while SubSonic's migrations map each
                    // property's type to a column type.
                    var columns = typeof(T).GetProperties().Select(p => "\"" + p.Name + "\"" + (p == key ? " PRIMARY KEY" : ""));
                    Run(connection, string.Format("CREATE TABLE IF NOT EXISTS \"{0}\" ({1})", typeof(T).Name, string.Join(", ", columns)), new object[0]);
                }

                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var row in rows) Run(connection, sql, row);
                    transaction.Commit();
                }
            }
        }

        private static void Run(DbConnection connection, string sql, object[] values)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                for (var i = 0; i < values.Length; i++)
                {
                    var parameter = command.CreateParameter();
                    parameter.ParameterName = "@p" + i;
                    parameter.Value = values[i] ?? DBNull.Value;
                    command.Parameters.Add(parameter);
                }
                command.ExecuteNonQuery();
            }
        }
    }
}
