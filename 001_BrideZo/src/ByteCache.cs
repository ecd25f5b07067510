/*
 * Keeps two in-memory caches that are built lazily, with locking, on the first store. Fixed-size
 * blocks live in preallocated DataBlock slots, found through a dictionary keyed by offset and
 * replaced least-recently-used under syncRoot. Variable-length buffers are held by weak references
 * keyed by int under bufferLock, and a small ring of strong references keeps the most recently
 * used ones alive. Sizes and counts come from ICacheSettings. Lookups report a miss until a store
 * method has run, because only the store methods initialize the cache.
 */
using System;
using System.Collections.Generic;
using System.Threading;

internal sealed partial class ByteCache
{
    private sealed partial class CachedBuffer
    {
        /// <summary>
        /// The length of this array is what TryGetBuffer treats as the number of bytes available.
        /// </summary>
        public byte[] Data;

        /// <summary>
        /// When set, TryGetBuffer accepts a Data shorter than the request as the whole buffer
        /// instead of reporting a miss.
        /// </summary>
        public bool IsComplete;

        public CachedBuffer()
        {
        }

        public CachedBuffer(byte[] data, int offset, int count, bool complete)
        {
            SetData(data, offset, count, complete);
        }
    }

    private readonly object syncRoot = new object();

    /// <summary>
    /// One slot for each BlockCount; a slot's Data stays null until that slot is first filled.
    /// </summary>
    private DataBlock[] blocks;

    /// <summary>
    /// Evicted offsets keep their entry with a null value rather than being removed;
    /// RemoveEmptyEntries clears them once the dictionary holds more than twice BlockCount entries.
    /// </summary>
    private Dictionary<int, DataBlock> blockIndex;

    /// <summary>
    /// Volatile, so that the checks made without a lock see the fields assigned under the lock
    /// before this flag was set.
    /// </summary>
    private volatile bool initialized;

    private ICacheSettings settings;

    /// <summary>
    /// Weak references let the garbage collector reclaim buffers that are not in recentBuffers;
    /// dead entries remain until PruneBuffers runs.
    /// </summary>
    private Dictionary<int, WeakReference> buffers;

    private object bufferLock;

    /// <summary>
    /// Set again after each prune to twice the number of surviving entries, with a floor of 10.
    /// </summary>
    private int pruneThreshold;

    /// <summary>
    /// A ring of strong references; recentIndex is the next slot to be overwritten.
    /// </summary>
    private object[] recentBuffers;

    private int recentIndex;

    public ByteCache(ICacheSettings settings)
    {
        this.settings = settings;
    }

    private void EnsureInitialized()
    {
        if (this.initialized)
        {
            return;
        }
        Monitor.Enter(this.syncRoot);
        try
        {
            // The second check stops a thread that waited for the lock from building the arrays
            // again.
            if (this.initialized)
            {
                return;
            }
            this.blocks = new DataBlock[this.settings.BlockCount()];
            int last = this.settings.BlockCount() - 1;
            int i = 0;
            while (i <= last)
            {
                this.blocks[i] = new DataBlock();
                i++;
            }
            this.blockIndex = new Dictionary<int, DataBlock>();
            this.buffers = new Dictionary<int, WeakReference>();
            this.bufferLock = new object();
            this.pruneThreshold = this.settings.InitialPruneThreshold();
            this.recentBuffers = new object[this.settings.RecentBufferCount()];
            // The flag is set last, so no thread sees it true before every field has been
            // assigned.
            this.initialized = true;
        }
        finally
        {
            Monitor.Exit(this.syncRoot);
        }
    }

    /// <summary>
    /// Blocks are keyed by Offset; a known key only has its LastUsed refreshed and its data is not
    /// replaced.
    /// </summary>
    public void StoreBlock(DataBlock block)
    {
        this.EnsureInitialized();
        Monitor.Enter(this.syncRoot);
        try
        {
            DataBlock slot;
            if (this.blockIndex.TryGetValue(block.Offset, out slot) && slot != null)
            {
                slot.LastUsed = block.LastUsed;
                return;
            }
            // Evicts the slot with the earliest LastUsed; unused slots hold the default DateTime,
            // so they are filled first.
            int oldest = 0;
            DateTime oldestTime = this.blocks[0].LastUsed;
            for (int i = 1; i < this.settings.BlockCount(); i++)
            {
                if (this.blocks[i].LastUsed < oldestTime)
                {
                    oldest = i;
                    oldestTime = this.blocks[i].LastUsed;
                }
            }
            slot = this.blocks[oldest];
            // A slot with null Data has never been used, so there is no old offset to unmap.
            // Otherwise the old offset is set to null in the index.
            if (slot.Data == null)
            {
                slot.Data = new byte[this.settings.BlockSize()];
            }
            else
            {
                this.blockIndex[slot.Offset] = null;
            }
            this.CopyBlock(block, slot);
            this.blockIndex[slot.Offset] = slot;
            // For example, with BlockCount 8 the cleanup runs when the index reaches 17 entries.
            if (this.blockIndex.Count > this.settings.BlockCount() * 2)
            {
                this.RemoveEmptyEntries();
            }
        }
        finally
        {
            Monitor.Exit(this.syncRoot);
        }
    }

    private void RemoveEmptyEntries()
    {
        Dictionary<int, DataBlock> dictionary = this.blockIndex;
        List<int> list = new List<int>();
        foreach (KeyValuePair<int, DataBlock> entry in dictionary)
        {
            if (entry.Value == null)
            {
                list.Add(entry.Key);
            }
        }
        foreach (int key in list)
        {
            dictionary.Remove(key);
        }
    }

    public bool TryGetBlock(int key, ref DataBlock target)
    {
        // Before initialization blockIndex does not exist, so a miss is returned without taking
        // the lock.
        if (!this.initialized)
        {
            return false;
        }
        Monitor.Enter(this.syncRoot);
        try
        {
            DataBlock cached;
            if (this.blockIndex.TryGetValue(key, out cached) && cached != null)
            {
                // target.Data must already be at least BlockSize() long. CopyBlock also stamps the
                // cached block with the current time, which keeps it from eviction.
                this.CopyBlock(cached, target);
                return true;
            }
        }
        finally
        {
            Monitor.Exit(this.syncRoot);
        }
        return false;
    }

    private void CopyBlock(DataBlock source, DataBlock target)
    {
        // Source and target get the same time; exactly BlockSize() bytes are copied, so both Data
        // arrays must be at least that long.
        source.LastUsed = DateTime.UtcNow;
        target.Offset = source.Offset;
        target.Length = source.Length;
        target.LastUsed = source.LastUsed;
        Buffer.BlockCopy(source.Data, 0, target.Data, 0, this.settings.BlockSize());
    }

    private void KeepAlive(object buffer)
    {
        // A buffer already in the ring stays where it is, so repeated hits do not push other
        // entries out.
        for (int i = 0; i < this.recentBuffers.Length; i++)
        {
            if (this.recentBuffers[i] == buffer)
            {
                return;
            }
        }

        // For example, with three slots and recentIndex at 2, the buffer goes into slot 2 and the
        // index wraps to 0, so the next new buffer replaces slot 0.
        this.recentBuffers[this.recentIndex] = buffer;
        this.recentIndex++;
        if (this.recentIndex == this.recentBuffers.Length)
        {
            this.recentIndex = 0;
        }
    }

    private void PruneBuffers()
    {
        // Pruning happens only when a new key is about to be added and the entry count has reached
        // the threshold.
        if (this.buffers.Count < this.pruneThreshold)
        {
            return;
        }

        Dictionary<int, WeakReference> dictionary = new Dictionary<int, WeakReference>();
        foreach (KeyValuePair<int, WeakReference> entry in this.buffers)
        {
            if (entry.Value.IsAlive)
            {
                dictionary.Add(entry.Key, entry.Value);
            }
        }

        this.buffers = dictionary;
        // For example, 30 entries of which 7 are alive leave 7 entries and a threshold of 14. With
        // 3 alive, the threshold is 10.
        this.pruneThreshold = Math.Max(dictionary.Count * 2, 10);
    }

    public void SetBuffer(int key, byte[] data, int offset, int count, bool complete)
    {
        this.EnsureInitialized();
        Monitor.Enter(this.bufferLock);
        try
        {
            WeakReference reference;
            CachedBuffer buffer = null;
            if (this.buffers.TryGetValue(key, out reference))
            {
                buffer = reference.Target as CachedBuffer;
            }

            if (buffer != null)
            {
                // A live entry is replaced only by a longer count; a shorter or equal store keeps
                // the old bytes and completion flag, even when complete differs.
                if (buffer.Data.Length < count)
                {
                    buffer.SetData(data, offset, count, complete);
                }
            }
            else
            {
                // Pruning runs before the new entry is inserted, so this call cannot drop the
                // entry it adds.
                this.PruneBuffers();
                buffer = new CachedBuffer(data, offset, count, complete);
                this.buffers[key] = new WeakReference(buffer);
            }

            // The strong reference in the ring keeps the weakly held buffer from collection while
            // it is among the most recent.
            this.KeepAlive(buffer);
        }
        finally
        {
            Monitor.Exit(this.bufferLock);
        }
    }

    public bool TryGetBuffer(int key, byte[] target, int offset, int count, out int length)
    {
        length = 0;
        if (!this.initialized)
        {
            return false;
        }

        bool result;
        Monitor.Enter(this.bufferLock);
        try
        {
            WeakReference reference;
            CachedBuffer buffer = null;
            if (this.buffers.TryGetValue(key, out reference))
            {
                buffer = reference.Target as CachedBuffer;
            }

            if (buffer == null)
            {
                result = false;
            }
            else
            {
                int available = buffer.Data.Length;
                length = count;
                // A request longer than the cached data counts as a hit only for a complete
                // buffer, and length is then cut down. For example, asking for 100 bytes from a
                // complete 60-byte buffer copies 60 bytes and sets length to 60. From an
                // incomplete buffer the same request returns false, and a longer buffer yields
                // exactly count bytes.
                if (available < count && !buffer.IsComplete)
                {
                    result = false;
                }
                else
                {
                    if (available < count)
                    {
                        length = available;
                    }

                    Buffer.BlockCopy(buffer.Data, 0, target, offset, length);
                    this.KeepAlive(buffer);
                    result = true;
                }
            }
        }
        finally
        {
            Monitor.Exit(this.bufferLock);
        }

        return result;
    }
}
