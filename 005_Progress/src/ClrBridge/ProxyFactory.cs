/*
 * GetProxyType looks a class name up in a case-insensitive cache and asks AssemblyStore again when
 * the entry is missing or stale, accepting only types that implement IAblProxy.
 */
using System;
using System.Collections.Generic;

namespace Progress.ClrBridge
{
    /// <summary>Finds the proxy type of a hybrid ABL class and keeps it in a cache.</summary>
    public class ProxyFactory
    {
        private readonly Dictionary<string, ProxyCacheEntry> _cache =
            new Dictionary<string, ProxyCacheEntry>(StringComparer.OrdinalIgnoreCase);

        public Type GetProxyType(string name, bool throwOnError)
        {
            // The lock makes lookup and refresh one step for concurrent callers.
            lock (_cache)
            {
                ProxyCacheEntry entry;
                if (!_cache.TryGetValue(name, out entry) || entry.IsStale)
                {
                    Type type = AssemblyStore.Instance.GetType(name, false, true);
                    // A rejected name is not cached, so each later call searches again.
                    if (type == null || !typeof(IAblProxy).IsAssignableFrom(type))
                    {
                        if (throwOnError)
                            throw new TypeLoadException(name);
                        return null;
                    }
                    entry = new ProxyCacheEntry(type);
                    _cache[name] = entry;
                }
                return entry.ProxyType;
            }
        }
    }
}
