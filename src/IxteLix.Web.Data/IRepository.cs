/*
 * Defines the data access surface that the services take: composable queries with or without
 * tracking, lookup by int key, single-entity writes, transactions, and raw calls by
 * stored-procedure name. Repository implements it over EF Core, saving on each write.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore.Storage;

namespace IxteLix.Web.Data
{
    public interface IRepository
    {
        IQueryable<T> Set<T>() where T : class;
        IQueryable<T> SetNoTracking<T>() where T : class;
        T GetById<T>(int id) where T : class;
        void Add<T>(T entity) where T : class;
        void Update<T>(T entity) where T : class;
        void Delete<T>(T entity) where T : class;
        IDbContextTransaction BeginTransaction();
        List<T> Query<T>(string storedProcedure, params object[] parameters);
        int Execute(string storedProcedure, params object[] parameters);
    }
}
