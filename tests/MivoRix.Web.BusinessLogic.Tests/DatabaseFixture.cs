/*
 * Creates a PostgreSQL database for each fixture instance, loads the schema and seed scripts into
 * it, and drops it on Dispose. The constructor first connects to the server's postgres database
 * with the configured credentials to run CREATE DATABASE. It then points ConnectionString at the
 * new database, which NewRepository, Scalar and Execute all use through short-lived connections.
 * RootFolder finds the db folder by walking up from the test binaries, and other test classes use
 * it to reach stub output.
 */
using System;
using System.Configuration;
using System.IO;
using IxteLix.Web.Data;
using IxteLix.Web.Data.EntityFramework;
using Npgsql;

namespace MivoRix.Web.BusinessLogic.Tests
{
    // A database of its own for each test class, made from db/schema.sql and db/seed.sql.
    public class DatabaseFixture : IDisposable
    {
        private readonly string _adminConnectionString;
        /// <summary>
        /// The N format gives 32 hex digits with no hyphens, so the name is a lowercase identifier
        /// that needs no quoting in CREATE and DROP.
        /// </summary>
        private readonly string _name = "ixtelix_test_" + Guid.NewGuid().ToString("N");

        public DatabaseFixture()
        {
            // As IxteLixContext does, before this fixture is the first to use Npgsql.
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
            var builder = new NpgsqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["IxteLix"].ConnectionString);
            // CREATE DATABASE cannot run against the database being created, so the admin
            // connection uses postgres with the same host and credentials.
            builder.Database = "postgres";
            _adminConnectionString = builder.ConnectionString;
            Run(_adminConnectionString, $"CREATE DATABASE {_name}");
            builder.Database = _name;
            ConnectionString = builder.ConnectionString;
            var db = Path.Combine(RootFolder, "db");
            // Both scripts are joined and sent as one multi-statement command, so seed.sql runs
            // after schema.sql in a single round trip.
            Run(ConnectionString, File.ReadAllText(Path.Combine(db, "schema.sql")) + File.ReadAllText(Path.Combine(db, "seed.sql")));
        }

        public string ConnectionString { get; }

        public static string RootFolder
        {
            get
            {
                var folder = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(folder, "db", "schema.sql")))
                {
                    // BaseDirectory ends with a separator, and GetDirectoryName of "/a/b/" is
                    // "/a/b", so trimming first makes each pass climb one level. At the root
                    // GetDirectoryName returns null and Path.Combine throws, so the loop cannot
                    // spin forever.
                    folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
                }
                return folder;
            }
        }

        public IRepository NewRepository()
        {
            return new Repository(ConnectionString);
        }

        public T Scalar<T>(string sql)
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                {
                    // count(*) comes back as a 64-bit integer, so the value is converted rather
                    // than cast, e.g. Scalar<int> on a count.
                    return (T)Convert.ChangeType(command.ExecuteScalar(), typeof(T));
                }
            }
        }

        public void Execute(string sql)
        {
            Run(ConnectionString, sql);
        }

        private static void Run(string connectionString, string sql)
        {
            using (var connection = new NpgsqlConnection(connectionString))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        public void Dispose()
        {
            // Idle pooled connections would keep sessions open on the database; clearing them,
            // then dropping WITH (FORCE), ends any that remain.
            NpgsqlConnection.ClearAllPools();
            Run(_adminConnectionString, $"DROP DATABASE IF EXISTS {_name} WITH (FORCE)");
        }
    }
}
