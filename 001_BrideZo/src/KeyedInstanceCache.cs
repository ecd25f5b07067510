/*
 * Hands out exactly one ByteCache per settings key, creating it on first request and returning the
 * same instance afterwards. All access goes through a single lock, which also guards the lazy
 * creation of the dictionary.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// This class caches one instance per settings key.
/// </summary>
internal sealed class KeyedInstanceCache
{
    object thisLocker = new object();
    Dictionary<ICacheSettings, ByteCache> buffered = null;

    internal ByteCache GetOrCreate(ICacheSettings key)
    {
        // A null key throws before the lock is taken.
        if (key == null)
            throw new ArgumentNullException();

        lock (thisLocker)
        {
            // The dictionary is created on first use, inside the lock, so two callers cannot each
            // build one.
            if (buffered == null)
                buffered = new Dictionary<ICacheSettings, ByteCache>();

            ByteCache result;
            // Keys match by the default equality of ICacheSettings, so equal settings objects
            // share one cache.
            if (!buffered.TryGetValue(key, out result))
            {
                result = new ByteCache(key);
                buffered[key] = result;
            }
            return result;
        }
    }
}
