/*
 * Adds Include overloads on IQueryable that forward to EF Core. One takes any number of
 * dot-separated string paths and applies each in turn, counting a null array as none; the other
 * takes a lambda. A string path that names no navigation throws when the query runs, not here.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;

namespace IxteLix.Web.Data
{
    public static class QueryableExtensions
    {
        public static IQueryable<T> Include<T>(this IQueryable<T> source, params string[] paths) where T : class
        {
            foreach (var path in paths ?? new string[0])
            {
                source = EntityFrameworkQueryableExtensions.Include(source, path);
            }
            return source;
        }

        public static IQueryable<T> Include<T, TProperty>(this IQueryable<T> source, Expression<Func<T, TProperty>> path) where T : class
        {
            return EntityFrameworkQueryableExtensions.Include(source, path);
        }
    }
}
