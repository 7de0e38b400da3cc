/*
 * Declares the cache contract: a key check; add, set and replace, each with an optional expiration
 * date; untyped and typed reads; and removal of one key, of one key at a given date, of
 * everything, or through a list of servers.
 */
using System;
using System.Collections;

namespace MemcachedTest
{
    public interface ICache
    {
        bool ContainKey(string argKey);

        bool Add(string argKey, object argValue);

        bool Add(string argKey, object argValue, DateTime argDateExpiration);

        /// <summary>
        /// The class constraint keeps value types such as int out of the generic overloads, so they
        /// can only go through the object overloads.
        /// </summary>
        bool Add<T>(string argKey, T entity) where T : class;

        bool Add<T>(string argKey, T entity, DateTime argDateExpiration) where T : class;

        bool Set(string argKey, object argValue);

        bool Set(string argKey, object argValue, DateTime argDateExpiration);

        bool Set<T>(string argKey, T entity) where T : class;

        bool Set<T>(string argKey, T entity, DateTime argDateExpiration) where T : class;

        bool Replace(string argKey, object argValue);

        bool Replace(string argKey, object argValue, DateTime argDateExpiration);

        bool Replace<T>(string argKey, T entity) where T : class;

        bool Replace<T>(string argKey, T entity, DateTime argDateExpiration) where T : class;

        object Get(string argKey);

        T Get<T>(string argKey);

        bool Remove(string argKey);

        bool Remove(string argKey, DateTime argDateExpiration);

        bool Remove();

        bool Remove(ArrayList servers);
    }
}
