/*
 * Tests Db.Storage against a SQLite file in a new temporary directory. Records are added and
 * deleted through its Interlocked methods, and Count checks the outcome over a separate connection
 * with plain SQL. Visit gives the table, and its Id property serves as the key.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Peldevio.Guardian.Data;
using Xunit;

namespace Peldevio.Tests
{
    public class Visit
    {
        public int Id { get; set; }
        public string Address { get; set; }
    }

    public class DataTests
    {
        private static readonly string __directory = TestSupport.NewTemporaryDirectory();

        static DataTests()
        {
            // The Storage connection string of the tests' App.config names a file in DataDirectory.
            AppDomain.CurrentDomain.SetData("DataDirectory", __directory);
        }

        /// <summary>
        /// The where text is joined into the SQL as given, so callers write literal SQL with quotes
        /// doubled.
        /// </summary>
        private static long Count(string where)
        {
            using (var connection = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection())
            {
                connection.ConnectionString = "Data Source=" + __directory + "/storage.db";
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "SELECT COUNT(*) FROM Visit WHERE " + where;
                return Convert.ToInt64(command.ExecuteScalar());
            }
        }

        [Fact]
        public void StorageAddsAndDeletesRecords()
        {
            Db.Storage.InterlockedAdd(new Visit { Id = 1, Address = "http://one.example/" });
            Db.Storage.InterlockedAddMany(new[] { new Visit { Id = 2, Address = "two" }, new Visit { Id = 3, Address = "three" } });
            Assert.Equal(1, Count("Id = 1 AND Address = 'http://one.example/'"));
            Assert.Equal(3, Count("Id <= 3"));

            Db.Storage.InterlockedDelete<Visit>(1);
            // Only the item's Id matters for deletion; its Address is left null.
            Db.Storage.InterlockedDeleteMany(new[] { new Visit { Id = 2 } });
            Assert.Equal(0, Count("Id IN (1, 2)"));
            Assert.Equal(1, Count("Id = 3"));
        }

        [Fact]
        public void ConcurrentAddsAllLand()
        {
            // Parallel.For's upper bound is exclusive, so ids 100 to 139 make 40 rows. These ids
            // lie apart from the other test's, which shares the same file. The quote in each
            // address goes in as a parameter value, and the doubled quote in the LIKE pattern
            // matches it.
            Parallel.For(100, 140, i => Db.Storage.InterlockedAdd(new Visit { Id = i, Address = "a'b" + i }));
            Assert.Equal(40, Count("Id >= 100 AND Address LIKE 'a''b%'"));
        }
    }
}
