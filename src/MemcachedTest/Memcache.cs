/*
 * Wraps a single MemcachedClient behind one shared Memcache object that callers get through
 * Instance(). The protected constructor sets up the socket pool for a local server before it
 * creates the client. Every other method forwards one call to that client and returns its result
 * unchanged, so storing, reading and deleting follow memcached's own rules: Add stores only absent
 * keys, Replace only present ones, and Set either way. Get<T> adds a null check so that a missing
 * key gives default(T) instead of failing the cast.
 */
using Memcached.ClientLibrary;
using System;
using System.Collections;

namespace MemcachedTest
{
    public class Memcache : ICache
    {
        private MemcachedClient client;
        /// <summary>
        /// Created on first use in Instance() and then kept in this static field.
        /// </summary>
        private static Memcache memcache;

        /// <summary>
        /// Initialize() must run after the servers and limits are set and before the client is
        /// built, since the client takes its sockets from this pool.
        /// </summary>
        protected Memcache()
        {
            SockIOPool mPool = SockIOPool.GetInstance();
            string[] serverlist = new string[] { "127.0.0.1:11211" };
            mPool.SetServers(serverlist);
            mPool.MinConnections = 3;
            mPool.MaxConnections = 5;
            mPool.InitConnections = 3;
            mPool.SocketConnectTimeout = 5000;
            mPool.Initialize();
            client = new MemcachedClient();

            // 解决传入参数为int类型报：Cannot get the result for request 'vpy7m0ks' because the request was cancelled错误
            client.EnableCompression = false;
        }

        /// <summary>
        /// Builds the object only when none exists yet; later calls return the same object and
        /// reuse the pool setup from the constructor.
        /// </summary>
        public static Memcache Instance()
        {
            if (memcache == null) {
                memcache = new Memcache();
            }

            return memcache;
        }

        public bool ContainKey(string argKey)
        {
            return client.KeyExists(argKey);
        }

        public bool Add(string argKey, object argValue)
        {
            return client.Add(argKey, argValue);
        }

        public bool Add(string argKey, object argValue, DateTime argDateExpiration)
        {
            return client.Add(argKey, argValue, argDateExpiration);
        }

        public bool Add<T>(string argKey, T entity) where T : class
        {
            return client.Add(argKey, entity);
        }

        public bool Add<T>(string argKey, T entity, DateTime argDateExpiration) where T : class
        {
            return client.Add(argKey, entity, argDateExpiration);
        }

        public bool Set(string argKey, object argValue)
        {
            return client.Set(argKey, argValue);
        }

        public bool Set(string argKey, object argValue, DateTime argDateExpiration)
        {
            return client.Set(argKey, argValue, argDateExpiration);
        }

        public bool Set<T>(string argKey, T entity) where T : class
        {
            return client.Set(argKey, entity);
        }

        public bool Set<T>(string argKey, T entity, DateTime argDateExpiration) where T : class
        {
            return client.Set(argKey, entity, argDateExpiration);
        }

        public bool Replace(string argKey, object argValue)
        {
            return client.Replace(argKey, argValue);
        }

        public bool Replace(string argKey, object argValue, DateTime argDateExpiration)
        {
            return client.Replace(argKey, argValue, argDateExpiration);
        }

        public bool Replace<T>(string argKey, T entity) where T : class
        {
            return client.Replace(argKey, entity);
        }

        public bool Replace<T>(string argKey, T entity, DateTime argDateExpiration) where T : class
        {
            return client.Replace(argKey, entity, argDateExpiration);
        }

        public object Get(string argKey)
        {
            return client.Get(argKey);
        }

        /// <summary>
        /// A missing key returns default(T), for example 0 for Get&lt;int&gt;; a stored value of
        /// another type makes the cast throw.
        /// </summary>
        public T Get<T>(string argKey)
        {
            T entity = default(T);
            object value = client.Get(argKey);
            if (value != null) {
                entity = (T)value;
            }
            return entity;
        }

        public bool Remove(string argKey)
        {
            return client.Delete(argKey);
        }

        public bool Remove(string argKey, DateTime argDateExpiration)
        {
            return client.Delete(argKey, argDateExpiration);
        }

        /// <summary>
        /// Flushes every item on all configured servers, not just one key.
        /// </summary>
        public bool Remove()
        {
            return client.FlushAll();
        }

        /// <summary>
        /// Flushes only the servers named in the list.
        /// </summary>
        public bool Remove(ArrayList servers)
        {
            return client.FlushAll(servers);
        }
    }
}
