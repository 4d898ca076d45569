/*
 * Implements IRepository over one IxteLixContext held for the repository's lifetime. Reads go
 * through Set or SetNoTracking as IQueryable, so callers compose filters that run in the database.
 * Add, Update and Delete each save at once and then clear the change tracker. Query and Execute
 * turn a stored-procedure style call text into a PostgreSQL function call and convert DbParameters
 * of other providers.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Npgsql;

namespace IxteLix.Web.Data.EntityFramework
{
    public class Repository : IRepository
    {
        private readonly IxteLixContext _context;

        /// <summary>
        /// A missing IxteLix entry makes ConnectionStrings["IxteLix"] null, and reading
        /// ConnectionString from it throws NullReferenceException.
        /// </summary>
        public Repository()
            : this(ConfigurationManager.ConnectionStrings["IxteLix"].ConnectionString)
        {
        }

        public Repository(string connectionString)
        {
            _context = new IxteLixContext(connectionString);
        }

        public IQueryable<T> Set<T>() where T : class
        {
            return _context.Set<T>();
        }

        public IQueryable<T> SetNoTracking<T>() where T : class
        {
            // Entities read this way are not tracked, so changing them is not saved unless they
            // are passed to Update.
            return _context.Set<T>().AsNoTracking();
        }

        public T GetById<T>(int id) where T : class
        {
            // Find returns an already tracked entity without a query and null when no row matches;
            // it assumes that T has a single int key.
            return _context.Set<T>().Find(id);
        }

        public void Add<T>(T entity) where T : class
        {
            _context.Add(entity);
            SaveChanges();
        }

        public void Update<T>(T entity) where T : class
        {
            // Update attaches the whole graph: reachable entities with a key value are marked
            // modified, and those without one are marked added.
            _context.Update(entity);
            SaveChanges();
        }

        public void Delete<T>(T entity) where T : class
        {
            _context.Remove(entity);
            SaveChanges();
        }

        public IDbContextTransaction BeginTransaction()
        {
            // The transaction belongs to the shared context, so saves from Add, Update or Delete
            // made before Commit join it, and disposing it uncommitted rolls them back.
            return _context.Database.BeginTransaction();
        }

        public List<T> Query<T>(string storedProcedure, params object[] parameters)
        {
            // SqlQueryRaw maps each row to T by column name; for a scalar T the column must be
            // named Value. ToList runs the query at once.
            return _context.Database.SqlQueryRaw<T>(ToFunctionCall(storedProcedure), ToNpgsql(parameters)).ToList();
        }

        public int Execute(string storedProcedure, params object[] parameters)
        {
            // The call still runs as SELECT * FROM name(...), and the result is the count that
            // ExecuteSqlRaw reports for it.
            return _context.Database.ExecuteSqlRaw(ToFunctionCall(storedProcedure), ToNpgsql(parameters));
        }

        // Each save ends the unit of work, as a request of the web application does.
        private void SaveChanges()
        {
            _context.SaveChanges();
            // Clearing detaches every tracked entity, including ones loaded through Set only for
            // reading. After any Add, Update or Delete, a caller's entity must go through Update
            // again, which marks all its properties modified.
            _context.ChangeTracker.Clear();
        }

        // "Name @A, @B" (a SQL Server stored-procedure call) becomes "SELECT * FROM Name(@A, @B)".
        private static string ToFunctionCall(string storedProcedure)
        {
            // For example, "GetSites @A, @B" splits into "GetSites" and "@A, @B", giving "SELECT *
            // FROM GetSites(@A, @B)", and a bare name gives "Name()". Singleline lets the
            // arguments span lines. The name goes in unquoted, so PostgreSQL folds it to lower
            // case.
            var match = Regex.Match(storedProcedure.Trim(), @"^(\w+)\s*(.*)$", RegexOptions.Singleline);
            return $"SELECT * FROM {match.Groups[1].Value}({match.Groups[2].Value})";
        }

        private static object[] ToNpgsql(object[] parameters)
        {
            return parameters
                .Select(parameter => parameter is DbParameter dbParameter && !(parameter is NpgsqlParameter)
                    ? new NpgsqlParameter(dbParameter.ParameterName, dbParameter.Value)
                    : parameter)
                .ToArray();
        }
    }
}
