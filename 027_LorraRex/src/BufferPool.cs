/*
 * Keeps reusable buffers of five kinds (byte, ushort, float and MKL_Complex8 arrays, plus Emgu CV
 * Mat images) in ConcurrentQueues grouped by size, behind one shared instance created on first
 * use. Each kind has its own set of parallel lists: a pool name maps through a queue index to a
 * queue, and that queue's slot in the length (or Mat geometry) and allocation lists describes it,
 * so the lists must stay in step. A Get call resolves the pool name to a queue, hands out a queued
 * buffer or allocates and counts a new one, then may run a time-throttled prune. A Release call
 * puts a buffer back into the first queue of matching size that has handed out more buffers than
 * it holds. Prune, ReleaseUnused and ReleaseAll trim or empty the queues, each kind guarded by its
 * own lock object.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;
using System.Runtime;
using Emgu.CV;

namespace LorraRex
{
    /// <summary>
    /// Callers reach the pool only through Instance, because the constructor is private; the five
    /// buffer kinds never share lists or locks.
    /// </summary>
    public class BufferPool
    {
        /// <summary>
        /// Null until Instance is first read, and again after Release.
        /// </summary>
        private static BufferPool _instance = null;
        public static BufferPool Instance
        {
            // Creates the pool on the first read; later reads return the same object until Release
            // clears the field.
            get
            {
                if (_instance == null)
                    _instance = new BufferPool();

                return _instance;
            }
        }

        /// <summary>
        /// Empties every queue through ReleaseAll and drops the shared instance, so the next
        /// Instance read builds a fresh, empty pool. Does nothing when no instance exists yet.
        /// </summary>
        public static void Release()
        {
            if(_instance != null)
            {
                _instance.ReleaseAll();
                _instance = null;
            }
        }

        private QUAVIREX_log _logger;
        private bool _enableLog;
        /// <summary>
        /// Minimum gap in seconds between the automatic prunes started from the Get methods; zero
        /// or less turns them off.
        /// </summary>
        private double _autoPruneSec = 5.0;

        // UInt8 Buffers
        private object _lockU8;

        /// <summary>
        /// Byte-array pool names; entry i pairs with _poolU8QueueIdx[i], which selects the queue
        /// that pool draws from. Several names can share one queue when they ask for the same
        /// length.
        /// </summary>
        private List<string> _poolU8Names;
        private List<int> _poolU8QueueIdx;

        /// <summary>
        /// Free byte arrays per queue; a queue index qid also indexes _lengthsU8 and _allocsU8, so
        /// these three lists grow together and only ReleaseAll shortens them.
        /// </summary>
        private List<ConcurrentQueue<byte[]>> _queuesU8;
        private List<int> _lengthsU8;
        /// <summary>
        /// Per queue, the number of arrays created and not yet dropped by pruning; a release is
        /// accepted only while the queue holds fewer free arrays than this count.
        /// </summary>
        private List<int> _allocsU8;
        /// <summary>
        /// Time the last U8 prune finished, read by the automatic throttle in PruneU8.
        /// </summary>
        private DateTime _lastPruneU8;
        
        /// <summary>
        /// Same layout as the U8 set above, for ushort arrays.
        /// </summary>
        private object _lockU16;

        private List<string> _poolU16Names;
        private List<int> _poolU16QueueIdx;

        private List<ConcurrentQueue<ushort[]>> _queuesU16;
        private List<int> _lengthsU16;
        private List<int> _allocsU16;
        private DateTime _lastPruneU16;

        /// <summary>
        /// Same layout again, for float arrays.
        /// </summary>
        private object _lockFlt;

        private List<string> _poolFltNames;
        private List<int> _poolFltQueueIdx;

        private List<ConcurrentQueue<float[]>> _queuesFlt;
        private List<int> _lengthsFlt;
        private List<int> _allocsFlt;
        private DateTime _lastPruneFlt;

        // Complex Buffers
        private object _lockC8;

        /// <summary>
        /// Same layout for MKL_Complex8 arrays.
        /// </summary>
        private List<string> _poolC8Names;
        private List<int> _poolC8QueueIdx;

        private List<ConcurrentQueue<MKL_Complex8[]>> _queuesC8;
        private List<int> _lengthsC8;
        private List<int> _allocsC8;
        private DateTime _lastPruneC8;

        // Mat Buffers
        private object _lockMat;

        /// <summary>
        /// Mat pools describe a queue by four values instead of one length: height, width, depth
        /// type and channel count, stored in the four lists below at the queue's index.
        /// </summary>
        private List<string> _poolMatNames;
        private List<int> _poolMatQueueIdx;

        private List<ConcurrentQueue<Mat>> _queuesMat;
        private List<int> _heightsMat;
        private List<int> _widthsMat;
        private List<Emgu.CV.CvEnum.DepthType> _depthsMat;
        private List<int> _chansMat;
        /// <summary>
        /// Mats created per queue; unlike arrays, Mats dropped from a queue are disposed.
        /// </summary>
        private List<int> _allocsMat;
        private DateTime _lastPruneMat;

        /// <summary>
        /// Upper bound on how many free buffers one queue loses in a single prune pass.
        /// </summary>
        private readonly int IDLE_PRUNE_MAX = 1500;

        /// <summary>
        /// Private so that only Instance creates the pool; it starts with auto-prune every 5
        /// seconds, logging off and every list empty.
        /// </summary>
        private BufferPool()
        {
            _logger = null;

            _enableLog = false;
            _autoPruneSec = 5.0;

            _lockU8 = new object();

            _poolU8Names = new List<string>();
            _poolU8QueueIdx = new List<int>();

            _queuesU8 = new List<ConcurrentQueue<byte[]>>();
            _lengthsU8 = new List<int>();
            _allocsU8 = new List<int>();
            _lastPruneU8 = DateTime.Now;
            
            _lockU16 = new object();

            _poolU16Names = new List<string>();
            _poolU16QueueIdx = new List<int>();

            _queuesU16 = new List<ConcurrentQueue<ushort[]>>();
            _lengthsU16 = new List<int>();
            _allocsU16 = new List<int>();
            _lastPruneU16 = DateTime.Now;

            _lockFlt = new object();

            _poolFltNames = new List<string>();
            _poolFltQueueIdx = new List<int>();

            _queuesFlt = new List<ConcurrentQueue<float[]>>();
            _lengthsFlt = new List<int>();
            _allocsFlt = new List<int>();
            _lastPruneFlt = DateTime.Now;

            _lockC8 = new object();

            _poolC8Names = new List<string>();
            _poolC8QueueIdx = new List<int>();

            _queuesC8 = new List<ConcurrentQueue<MKL_Complex8[]>>();
            _lengthsC8 = new List<int>();
            _allocsC8 = new List<int>();
            _lastPruneC8 = DateTime.Now;

            _lockMat = new object();

            _poolMatNames = new List<string>();
            _poolMatQueueIdx = new List<int>();

            _queuesMat = new List<ConcurrentQueue<Mat>>();
            _heightsMat = new List<int>();
            _widthsMat = new List<int>();
            _depthsMat = new List<Emgu.CV.CvEnum.DepthType>();
            _chansMat = new List<int>();
            _allocsMat = new List<int>();
            _lastPruneC8 = DateTime.Now;
        }

        // U8
        public byte[] GetU8Buffer(string poolName, int length)
        {
            // Returns a byte array of exactly length elements for the named pool. It finds the
            // pool and its queue, repairs the mapping if the pool now asks for a different length,
            // then dequeues a free array or allocates and counts a new one. The caller owns the
            // array until handing it back through ReleaseU8Buffer or ReleaseBuffer.
            byte[] buf = null;

            // All list lookups and changes happen under _lockU8; the auto-prune runs after the
            // lock is left and then takes the lock again itself.
            lock (_lockU8)
            {
                int pool = -1;
                int queue = -1;
                // Linear search by name. queue is set only when that pool's current queue already
                // has the requested length, so pool >= 0 with queue < 0 means the pool asked for a
                // different size than before.
                for (int i = 0; i < _poolU8Names.Count; i++)
                {
                    if (poolName == _poolU8Names[i])
                    {
                        pool = i;
                        // Names are appended only when not found, so each name appears once and
                        // stopping at the first match loses nothing.
                        if (_lengthsU8[_poolU8QueueIdx[i]] != length)
                            break;
                        else
                        {
                            queue = _poolU8QueueIdx[i];
                            break;
                        }
                    }
                }
                // Example: pool "x" was served 1024-byte arrays and now asks for 2048, so its
                // current queue no longer fits.
                if ((pool >= 0) && (queue < 0))
                {
                    // pool exists, but queue length mismatch
                    bool sharedQueue = false;
                    // Checks whether any other pool name maps to the same queue, because resizing
                    // a shared queue would change the array size those pools receive.
                    for (int i = 0; i < _poolU8Names.Count; i++)
                    {
                        if ((i != pool) && (_poolU8QueueIdx[i] == _poolU8QueueIdx[pool]))
                        {
                            sharedQueue = true;
                            break;
                        }
                    }
                    if (!sharedQueue) // reuse queue (no other pool share it)
                    {
                        // Sole owner: the queue is emptied and relabelled with the new length in
                        // place, and its count restarts at zero. Arrays of the old size still held
                        // by callers no longer fit this queue, so they can only go back into
                        // another queue of that length that has room.
                        queue = _poolU8QueueIdx[pool];
                        while (_queuesU8[queue].Count > 0)
                            _queuesU8[queue].TryDequeue(out byte[] qbuf);

                        _allocsU8[queue] = 0;
                        _lengthsU8[queue] = length;
                        _allocsU8[queue] = 0;
                    }
                    else // find or create another queue
                    {
                        // Shared queue: the pool is pointed at the first existing queue of the
                        // requested length, leaving the old queue to the other pools.
                        for (int i = 0; i < _queuesU8.Count; i++)
                        {
                            if (_lengthsU8[i] == length) // find first queue of correct length
                            {
                                queue = i;
                                _poolU8QueueIdx[pool] = queue;
                                break;
                            }
                        }
                        if (queue < 0) // add new queue
                        {
                            // The appended queue starts empty with a count of zero; its index is
                            // the old queue count.
                            queue = _queuesU8.Count;
                            _queuesU8.Add(new ConcurrentQueue<byte[]>());
                            _lengthsU8.Add(length);
                            _allocsU8.Add(0);
                        }
                    }
                }
                if (pool < 0) // add new pool name and queue index
                {
                    for (int i = 0; i < _queuesU8.Count; i++) // find existing queue of correct length
                    {
                        if (_lengthsU8[i] == length)
                        {
                            // A first request for a length joins any queue already holding that
                            // length, even one created by another pool.
                            queue = i;
                            break;
                        }
                    }
                    if (queue < 0) // create new queue
                    {
                        queue = _queuesU8.Count;
                        _queuesU8.Add(new ConcurrentQueue<byte[]>());
                        _lengthsU8.Add(length);
                        _allocsU8.Add(0);
                    }

                    // The new name is appended, so its index equals the old name count and its
                    // queue index is stored at the same position.
                    pool = _poolU8Names.Count;
                    _poolU8Names.Add(poolName);
                    _poolU8QueueIdx.Add(queue);
                }
                // Guards against the search steps above leaving either index unset.
                if ((pool < 0) || (queue < 0))
                    throw new Exception("BufferPool.GetU8Buffer - Index Inconsistency");

                // The chosen queue must hold arrays of the requested length; otherwise the caller
                // would receive an array of the wrong size.
                if (length != _lengthsU8[queue])
                    throw new Exception("BufferPool.GetU8Buffer - Length Inconsistency");

                // Reuse comes before allocation. A queued array is returned with whatever contents
                // it had when released, while a new array starts zeroed.
                if (_queuesU8[queue].Count > 0)
                {
                    // TryDequeue is retried every 5 ms until it yields an array.
                    while (!_queuesU8[queue].TryDequeue(out buf))
                        Thread.Sleep(5);
                }
                else
                {
                    // Each fresh allocation raises the queue's count, which later limits how many
                    // arrays ReleaseU8Buffer will accept into this queue.
                    buf = new byte[length];
                    _allocsU8[queue]++;
                }
            }

            // The prune is attempted on every Get, but PruneU8 skips the work unless _autoPruneSec
            // seconds have passed since the last prune. With the default of 5.0, at most one
            // automatic pass runs every 5 seconds.
            if (_autoPruneSec > 0.0)
                PruneU8(true);

            return buf;
        }
        public void PruneU8(bool auto = false)
        {
            // Trims free byte arrays. With auto set, the call returns early while still inside the
            // throttle window; PruneAll passes false to force a pass. Each queue is handled
            // according to how many pool names still map to it.
            lock (_lockU8)
            {
                if ((auto) && (DateTime.Now < _lastPruneU8.AddSeconds(_autoPruneSec)))
                    return;

                for (int qid = 0; qid < _queuesU8.Count; qid++)
                {
                    // nPools counts the names mapped to this queue; poolNames is their
                    // comma-joined list, used only to build the message text.
                    int nPools = GetQueueU8Pools(qid, out string poolNames);

                    // No pool references this queue: its free arrays are dropped and its length
                    // and count are reset to 0. The slot stays in the list so the queue indices
                    // held in _poolU8QueueIdx keep pointing at the right queues.
                    if (nPools <= 0)
                    {
                        // The condition skips queues that an earlier pass already cleared.
                        if ((_queuesU8[qid].Count > 0) || (_lengthsU8[qid] > 0) || (_allocsU8[qid] > 0))
                        {
                            while (_queuesU8[qid].Count > 0)
                            {
                                if (!_queuesU8[qid].TryDequeue(out byte[] buf))
                                    Thread.Sleep(5);
                            }
                            _lengthsU8[qid] = 0;
                            _allocsU8[qid] = 0;
                        }
                    }
                    else
                    {
                        // Each referencing pool may keep up to 20 free arrays. Example: two pools
                        // sharing a queue with 55 free arrays give keep = 40 and idle = 15, so 15
                        // arrays are dequeued and _allocsU8 drops by 15.
                        int keep = nPools * 20;
                        if (_queuesU8[qid].Count >= keep)
                        {
                            int idle = _queuesU8[qid].Count - keep;
                            string msg = "    " + poolNames + " idle = " + idle.ToString() + " (keep = " + keep.ToString() + ")";

                            int max = _allocsU8[qid] - 10;
                            if ((max < 0) && (idle > max))
                            {
                                idle = max;
                                msg += " -> " + idle.ToString();
                            }

                            // At most IDLE_PRUNE_MAX (1500) arrays leave a queue per pass; any
                            // surplus waits for later passes.
                            if (idle > IDLE_PRUNE_MAX)
                            {
                                idle = IDLE_PRUNE_MAX;
                                msg += " -> " + idle.ToString();
                            }

                            if (idle > 0)
                            {
                                int count = 0;
                                // Only successful dequeues count toward idle and lower the queue's
                                // count; a failed attempt waits 5 ms and retries.
                                while (count < idle)
                                {
                                    if (_queuesU8[qid].TryDequeue(out byte[] buf))
                                    {
                                        _allocsU8[qid]--;
                                        count++;
                                    }
                                    else
                                        Thread.Sleep(5);
                                }
                            }
                        }
                    }
                }
                // Stamped after the full pass, which starts a new throttle window.
                _lastPruneU8 = DateTime.Now;
            }
        }
        /// <summary>
        /// Empties the free arrays of every queue that a pool still references, lowering the count
        /// once per dropped array so that arrays held by callers still count. Queues with no pools
        /// are left to PruneU8.
        /// </summary>
        public void ReleaseUnusedU8()
        {
            lock(_lockU8)
            {
                for (int qid = 0; qid < _queuesU8.Count; qid++)
                {
                    int nPools = GetQueueU8Pools(qid, out string poolNames);

                    if (nPools > 0)
                    {
                        // Runs until the queue is empty, retrying every 5 ms when a dequeue fails.
                        while (_queuesU8[qid].Count > 0)
                        {
                            if (_queuesU8[qid].TryDequeue(out byte[] buf))
                                _allocsU8[qid]--;
                            else
                                Thread.Sleep(5);
                        }
                    }
                }
            }
        }

        // U16
        public ushort[] GetU16Buffer(string poolName, int length)
        {
            // ushort counterpart of GetU8Buffer: the same lookup, resize, reuse and allocation
            // steps, under _lockU16 and followed by PruneU16.
            ushort[] buf = null;

            lock (_lockU16)
            {
                int pool = -1;
                int queue = -1;
                for (int i = 0; i < _poolU16Names.Count; i++)
                {
                    if (poolName == _poolU16Names[i])
                    {
                        pool = i;
                        if (_lengthsU16[_poolU16QueueIdx[i]] != length)
                            break;
                        else
                        {
                            queue = _poolU16QueueIdx[i];
                            break;
                        }
                    }
                }
                // The pool exists but its queue's length differs from the request; see the byte
                // version for the example.
                if ((pool >= 0) && (queue < 0))
                {
                    // pool exists, but queue length mismatch
                    bool sharedQueue = false;
                    for (int i = 0; i < _poolU16Names.Count; i++)
                    {
                        if ((i != pool) && (_poolU16QueueIdx[i] == _poolU16QueueIdx[pool]))
                        {
                            sharedQueue = true;
                            break;
                        }
                    }
                    // Only an unshared queue is resized in place; a shared one is left untouched
                    // for the other names.
                    if (!sharedQueue) // reuse queue (no other pool share it)
                    {
                        queue = _poolU16QueueIdx[pool];
                        while (_queuesU16[queue].Count > 0)
                            _queuesU16[queue].TryDequeue(out ushort[] qbuf);

                        _allocsU16[queue] = 0;
                        _lengthsU16[queue] = length;
                        _allocsU16[queue] = 0;
                    }
                    else // find or create another queue
                    {
                        for (int i = 0; i < _queuesU16.Count; i++)
                        {
                            if (_lengthsU16[i] == length) // find first queue of correct length
                            {
                                queue = i;
                                _poolU16QueueIdx[pool] = queue;
                                break;
                            }
                        }
                        if (queue < 0) // add new queue
                        {
                            queue = _queuesU16.Count;
                            _queuesU16.Add(new ConcurrentQueue<ushort[]>());
                            _lengthsU16.Add(length);
                            _allocsU16.Add(0);
                        }
                    }
                }
                if (pool < 0) // add new pool name and queue index
                {
                    for (int i = 0; i < _queuesU16.Count; i++) // find existing queue of correct length
                    {
                        if (_lengthsU16[i] == length)
                        {
                            queue = i;
                            break;
                        }
                    }
                    if (queue < 0) // create new queue
                    {
                        queue = _queuesU16.Count;
                        _queuesU16.Add(new ConcurrentQueue<ushort[]>());
                        _lengthsU16.Add(length);
                        _allocsU16.Add(0);
                    }

                    // Registers the name against the queue found or created just above.
                    pool = _poolU16Names.Count;
                    _poolU16Names.Add(poolName);
                    _poolU16QueueIdx.Add(queue);
                }
                if ((pool < 0) || (queue < 0))
                    throw new Exception("BufferPool.GetU16Buffer - Index Inconsistency");

                if (length != _lengthsU16[queue])
                    throw new Exception("BufferPool.GetU16Buffer - Length Inconsistency");

                // As with bytes, a reused ushort array keeps its released contents; only new ones
                // start at zero.
                if (_queuesU16[queue].Count > 0)
                {
                    while (!_queuesU16[queue].TryDequeue(out buf))
                        Thread.Sleep(5);
                }
                else
                {
                    buf = new ushort[length];
                    _allocsU16[queue]++;
                }
            }


            // Throttled prune, the same as in GetU8Buffer.
            if (_autoPruneSec > 0.0)
                PruneU16(true);

            return buf;
        }
        /// <summary>
        /// Applies the PruneU8 rules to the ushort queues under _lockU16.
        /// </summary>
        public void PruneU16(bool auto = false)
        {
            lock (_lockU16)
            {
                if ((auto) && (DateTime.Now < _lastPruneU16.AddSeconds(_autoPruneSec)))
                    return;

                for (int qid = 0; qid < _queuesU16.Count; qid++)
                {
                    int nPools = GetQueueU16Pools(qid, out string poolNames);

                    if (nPools <= 0)
                    {
                        // Unreferenced ushort queue: its free arrays are dropped and its length
                        // and count are zeroed, while the slot itself remains.
                        if ((_queuesU16[qid].Count > 0) || (_lengthsU16[qid] > 0) || (_allocsU16[qid] > 0))
                        {
                            while (_queuesU16[qid].Count > 0)
                            {
                                if (!_queuesU16[qid].TryDequeue(out ushort[] buf))
                                    Thread.Sleep(5);
                            }
                            _lengthsU16[qid] = 0;
                            _allocsU16[qid] = 0;
                        }
                    }
                    else
                    {
                        // Example: one pool with 30 free arrays gives keep = 20 and idle = 10, so
                        // 10 arrays are dropped and the count falls by 10.
                        int keep = nPools * 20;
                        if (_queuesU16[qid].Count >= keep)
                        {
                            int idle = _queuesU16[qid].Count - keep;
                            string msg = "    " + poolNames + " idle = " + idle.ToString() + " (keep = " + keep.ToString() + ")";

                            int max = _allocsU16[qid] - 10;
                            if ((max < 0) && (idle > max))
                            {
                                idle = max;
                                msg += " -> " + idle.ToString();
                            }

                            if (idle > IDLE_PRUNE_MAX)
                            {
                                idle = IDLE_PRUNE_MAX;
                                msg += " -> " + idle.ToString();
                            }

                            if (idle > 0)
                            {
                                int count = 0;
                                while (count < idle)
                                {
                                    if (_queuesU16[qid].TryDequeue(out ushort[] buf))
                                    {
                                        _allocsU16[qid]--;
                                        count++;
                                    }
                                    else
                                        Thread.Sleep(5);
                                }
                            }
                        }
                    }
                }
                _lastPruneU16 = DateTime.Now;
            }
        }
        /// <summary>
        /// ushort version of ReleaseUnusedU8.
        /// </summary>
        public void ReleaseUnusedU16()
        {
            lock (_lockU16)
            {
                for (int qid = 0; qid < _queuesU16.Count; qid++)
                {
                    int nPools = GetQueueU16Pools(qid, out string poolNames);

                    if (nPools > 0)
                    {
                        while (_queuesU16[qid].Count > 0)
                        {
                            if (_queuesU16[qid].TryDequeue(out ushort[] buf))
                                _allocsU16[qid]--;
                            else
                                Thread.Sleep(5);
                        }
                    }
                }
            }
        }

        // Flt
        public float[] GetFltBuffer(string poolName, int length)
        {
            // float counterpart of GetU8Buffer, guarded by _lockFlt and followed by PruneFlt.
            float[] buf = null;

            lock (_lockFlt)
            {
                int pool = -1;
                int queue = -1;
                for (int i = 0; i < _poolFltNames.Count; i++)
                {
                    if (poolName == _poolFltNames[i])
                    {
                        pool = i;
                        if (_lengthsFlt[_poolFltQueueIdx[i]] != length)
                            break;
                        else
                        {
                            queue = _poolFltQueueIdx[i];
                            break;
                        }
                    }
                }
                if ((pool >= 0) && (queue < 0))
                {
                    // pool exists, but queue length mismatch
                    bool sharedQueue = false;
                    for (int i = 0; i < _poolFltNames.Count; i++)
                    {
                        if ((i != pool) && (_poolFltQueueIdx[i] == _poolFltQueueIdx[pool]))
                        {
                            sharedQueue = true;
                            break;
                        }
                    }
                    if (!sharedQueue) // reuse queue (no other pool share it)
                    {
                        // Resizing in place discards the queued float arrays and restarts the
                        // count at zero.
                        queue = _poolFltQueueIdx[pool];
                        while (_queuesFlt[queue].Count > 0)
                            _queuesFlt[queue].TryDequeue(out float[] qbuf);

                        _allocsFlt[queue] = 0;
                        _lengthsFlt[queue] = length;
                        _allocsFlt[queue] = 0;
                    }
                    else // find or create another queue
                    {
                        for (int i = 0; i < _queuesFlt.Count; i++)
                        {
                            if (_lengthsFlt[i] == length) // find first queue of correct length
                            {
                                queue = i;
                                _poolFltQueueIdx[pool] = queue;
                                break;
                            }
                        }
                        if (queue < 0) // add new queue
                        {
                            queue = _queuesFlt.Count;
                            _queuesFlt.Add(new ConcurrentQueue<float[]>());
                            _lengthsFlt.Add(length);
                            _allocsFlt.Add(0);
                        }
                    }
                }
                // First request under this name: it joins a float queue of the same length, or a
                // new one.
                if (pool < 0) // add new pool name and queue index
                {
                    for (int i = 0; i < _queuesFlt.Count; i++) // find existing queue of correct length
                    {
                        if (_lengthsFlt[i] == length)
                        {
                            queue = i;
                            break;
                        }
                    }
                    if (queue < 0) // create new queue
                    {
                        queue = _queuesFlt.Count;
                        _queuesFlt.Add(new ConcurrentQueue<float[]>());
                        _lengthsFlt.Add(length);
                        _allocsFlt.Add(0);
                    }

                    pool = _poolFltNames.Count;
                    _poolFltNames.Add(poolName);
                    _poolFltQueueIdx.Add(queue);
                }
                if ((pool < 0) || (queue < 0))
                    throw new Exception("BufferPool.GetFltBuffer - Index Inconsistency");

                if (length != _lengthsFlt[queue])
                    throw new Exception("BufferPool.GetFltBuffer - Length Inconsistency");

                // Reuse first; a dequeued float array keeps the values it held on release.
                if (_queuesFlt[queue].Count > 0)
                {
                    while (!_queuesFlt[queue].TryDequeue(out buf))
                        Thread.Sleep(5);
                }
                else
                {
                    // New allocations are counted so that ReleaseFltBuffer can later accept the
                    // array back.
                    buf = new float[length];
                    _allocsFlt[queue]++;
                }
            }

            if (_autoPruneSec > 0.0)
                PruneFlt(true);

            return buf;
        }
        /// <summary>
        /// Float queues follow the PruneU8 rules: unreferenced queues are cleared, and referenced
        /// ones keep 20 free arrays per pool, with at most 1500 removed per pass.
        /// </summary>
        public void PruneFlt(bool auto = false)
        {
            lock (_lockFlt)
            {
                if ((auto) && (DateTime.Now < _lastPruneFlt.AddSeconds(_autoPruneSec)))
                    return;

                for (int qid = 0; qid < _queuesFlt.Count; qid++)
                {
                    int nPools = GetQueueFltPools(qid, out string poolNames);

                    if (nPools <= 0)
                    {
                        if ((_queuesFlt[qid].Count > 0) || (_lengthsFlt[qid] > 0) || (_allocsFlt[qid] > 0))
                        {
                            while (_queuesFlt[qid].Count > 0)
                            {
                                if (!_queuesFlt[qid].TryDequeue(out float[] buf))
                                    Thread.Sleep(5);
                            }
                            _lengthsFlt[qid] = 0;
                            _allocsFlt[qid] = 0;
                        }
                    }
                    else
                    {
                        // Per-pool allowance of 20 free arrays, scaled by the number of names
                        // sharing this queue.
                        int keep = nPools * 20;
                        if (_queuesFlt[qid].Count >= keep)
                        {
                            int idle = _queuesFlt[qid].Count - keep;
                            string msg = "    " + poolNames + " idle = " + idle.ToString() + "(keep = " + keep.ToString() + ")";

                            int max = _allocsFlt[qid] - 10;
                            if ((max < 0) && (idle > max))
                            {
                                idle = max;
                                msg += " -> " + idle.ToString();
                            }

                            if (idle > IDLE_PRUNE_MAX)
                            {
                                idle = IDLE_PRUNE_MAX;
                                msg += " -> " + idle.ToString();
                            }

                            if (idle > 0)
                            {
                                int count = 0;
                                while (count < idle)
                                {
                                    if (_queuesFlt[qid].TryDequeue(out float[] buf))
                                    {
                                        _allocsFlt[qid]--;
                                        count++;
                                    }
                                    else
                                        Thread.Sleep(5);
                                }
                            }
                        }
                    }
                }
                _lastPruneFlt = DateTime.Now;
            }
        }
        /// <summary>
        /// Float version of ReleaseUnusedU8.
        /// </summary>
        public void ReleaseUnusedFlt()
        {
            lock (_lockFlt)
            {
                for (int qid = 0; qid < _queuesFlt.Count; qid++)
                {
                    int nPools = GetQueueFltPools(qid, out string poolNames);

                    if (nPools > 0)
                    {
                        while (_queuesFlt[qid].Count > 0)
                        {
                            if (_queuesFlt[qid].TryDequeue(out float[] buf))
                                _allocsFlt[qid]--;
                            else
                                Thread.Sleep(5);
                        }
                    }
                }
            }
        }

        // Complex
        public MKL_Complex8[] GetC8Buffer(string poolName, int length)
        {
            // MKL_Complex8 array counterpart of GetU8Buffer, guarded by _lockC8 and followed by
            // PruneC8.
            MKL_Complex8[] buf = null;

            lock (_lockC8)
            {
                int pool = -1;
                int queue = -1;
                for (int i = 0; i < _poolC8Names.Count; i++)
                {
                    if (poolName == _poolC8Names[i])
                    {
                        pool = i;
                        if (_lengthsC8[_poolC8QueueIdx[i]] != length)
                            break;
                        else
                        {
                            queue = _poolC8QueueIdx[i];
                            break;
                        }
                    }
                }
                if ((pool >= 0) && (queue < 0))
                {
                    // pool exists, but queue length mismatch
                    bool sharedQueue = false;
                    // Same shared-queue check as the byte version: a queue used by other pool
                    // names is never resized for one of them.
                    for (int i = 0; i < _poolC8Names.Count; i++)
                    {
                        if ((i != pool) && (_poolC8QueueIdx[i] == _poolC8QueueIdx[pool]))
                        {
                            sharedQueue = true;
                            break;
                        }
                    }
                    if (!sharedQueue) // reuse queue (no other pool share it)
                    {
                        queue = _poolC8QueueIdx[pool];
                        while (_queuesC8[queue].Count > 0)
                            _queuesC8[queue].TryDequeue(out MKL_Complex8[] qbuf);

                        _allocsC8[queue] = 0;
                        _lengthsC8[queue] = length;
                        _allocsC8[queue] = 0;
                    }
                    else // find or create another queue
                    {
                        for (int i = 0; i < _queuesC8.Count; i++)
                        {
                            if (_lengthsC8[i] == length) // find first queue of correct length
                            {
                                queue = i;
                                _poolC8QueueIdx[pool] = queue;
                                break;
                            }
                        }
                        if (queue < 0) // add new queue
                        {
                            queue = _queuesC8.Count;
                            _queuesC8.Add(new ConcurrentQueue<MKL_Complex8[]>());
                            _lengthsC8.Add(length);
                            _allocsC8.Add(0);
                        }
                    }
                }
                if (pool < 0) // add new pool name and queue index
                {
                    for (int i = 0; i < _queuesC8.Count; i++) // find existing queue of correct length
                    {
                        if (_lengthsC8[i] == length)
                        {
                            queue = i;
                            break;
                        }
                    }
                    if (queue < 0) // create new queue
                    {
                        queue = _queuesC8.Count;
                        _queuesC8.Add(new ConcurrentQueue<MKL_Complex8[]>());
                        _lengthsC8.Add(length);
                        _allocsC8.Add(0);
                    }

                    pool = _poolC8Names.Count;
                    _poolC8Names.Add(poolName);
                    _poolC8QueueIdx.Add(queue);
                }
                if ((pool < 0) || (queue < 0))
                    throw new Exception("BufferPool.GetC8Buffer - Index Inconsistency");

                if (length != _lengthsC8[queue])
                    throw new Exception("BufferPool.GetC8Buffer - Length Inconsistency");

                // Reuse first, retrying a failed TryDequeue every 5 ms; otherwise a new array is
                // allocated and counted.
                if (_queuesC8[queue].Count > 0)
                {
                    while (!_queuesC8[queue].TryDequeue(out buf))
                        Thread.Sleep(5);
                }
                else
                {
                    buf = new MKL_Complex8[length];
                    _allocsC8[queue]++;
                }
            }

            if (_autoPruneSec > 0.0)
                PruneC8(true);

            return buf;
        }
        /// <summary>
        /// Complex-array trimming with the PruneU8 rules under _lockC8.
        /// </summary>
        public void PruneC8(bool auto = false)
        {
            lock (_lockC8)
            {
                if ((auto) && (DateTime.Now < _lastPruneC8.AddSeconds(_autoPruneSec)))
                    return;

                for (int qid = 0; qid < _queuesC8.Count; qid++)
                {
                    int nPools = GetQueueC8Pools(qid, out string poolNames);

                    if (nPools <= 0)
                    {
                        if ((_queuesC8[qid].Count > 0) || (_lengthsC8[qid] > 0) || (_allocsC8[qid] > 0))
                        {
                            while (_queuesC8[qid].Count > 0)
                            {
                                if (!_queuesC8[qid].TryDequeue(out MKL_Complex8[] buf))
                                    Thread.Sleep(5);
                            }
                            _lengthsC8[qid] = 0;
                            _allocsC8[qid] = 0;
                        }
                    }
                    else
                    {
                        // Example: four pools sharing a queue with 100 free arrays keep 80 and
                        // drop 20.
                        int keep = nPools * 20;
                        if (_queuesC8[qid].Count >= keep)
                        {
                            int idle = _queuesC8[qid].Count - keep;
                            string msg = "    " + poolNames + " idle = " + idle.ToString() + "(keep = " + keep.ToString() + ")";

                            int max = _allocsC8[qid] - 10;
                            if ((max < 0) && (idle > max))
                            {
                                idle = max;
                                msg += " -> " + idle.ToString();
                            }

                            if (idle > IDLE_PRUNE_MAX)
                            {
                                idle = IDLE_PRUNE_MAX;
                                msg += " -> " + idle.ToString();
                            }

                            if (idle > 0)
                            {
                                int count = 0;
                                while (count < idle)
                                {
                                    if (_queuesC8[qid].TryDequeue(out MKL_Complex8[] buf))
                                    {
                                        _allocsC8[qid]--;
                                        count++;
                                    }
                                    else
                                        Thread.Sleep(5);
                                }
                            }
                        }
                    }
                }
                _lastPruneC8 = DateTime.Now;
            }
        }
        /// <summary>
        /// Complex-array version of ReleaseUnusedU8.
        /// </summary>
        public void ReleaseUnusedC8()
        {
            lock (_lockC8)
            {
                for (int qid = 0; qid < _queuesC8.Count; qid++)
                {
                    int nPools = GetQueueC8Pools(qid, out string poolNames);

                    if (nPools > 0)
                    {
                        while (_queuesC8[qid].Count > 0)
                        {
                            if (_queuesC8[qid].TryDequeue(out MKL_Complex8[] buf))
                                _allocsC8[qid]--;
                            else
                                Thread.Sleep(5);
                        }
                    }
                }
            }
        }

        // Mat
        public Mat GetMatBuffer(string poolName, int height, int width, Emgu.CV.CvEnum.DepthType depth, int chans)
        {
            // Returns a Mat with the given height, width, depth and channel count for the named
            // pool. It uses the same name-to-queue mapping as the array kinds but matches on all
            // four values. A reused Mat keeps the pixel data it had when released, and the caller
            // owns it until ReleaseMatBuffer or ReleaseBuffer takes it back.
            Mat buf = null;

            lock (_lockMat)
            {
                int pool = -1;
                int queue = -1;
                for (int i = 0; i < _poolMatNames.Count; i++)
                {
                    if (poolName == _poolMatNames[i])
                    {
                        pool = i;
                        // The pool's current queue is accepted only if all four geometry values
                        // match; any difference leaves queue at -1.
                        if ((_heightsMat[_poolMatQueueIdx[i]] != height) || (_widthsMat[_poolMatQueueIdx[i]] != width) ||
                            (_depthsMat[_poolMatQueueIdx[i]] != depth) || (_chansMat[_poolMatQueueIdx[i]] != chans))
                            break;
                        else
                        {
                            queue = _poolMatQueueIdx[i];
                            break;
                        }
                    }
                }
                if ((pool >= 0) && (queue < 0))
                {
                    // pool exists, but queue geometry mismatch
                    bool sharedQueue = false;
                    for (int i = 0; i < _poolMatNames.Count; i++)
                    {
                        if ((i != pool) && (_poolMatQueueIdx[i] == _poolMatQueueIdx[pool]))
                        {
                            sharedQueue = true;
                            break;
                        }
                    }
                    if (!sharedQueue) // reuse queue (no other pool share it)
                    {
                        // Sole owner: queued Mats of the old geometry are disposed rather than
                        // just dropped, releasing their native image memory, and the queue is
                        // relabelled with the new geometry.
                        queue = _poolMatQueueIdx[pool];
                        while (_queuesMat[queue].Count > 0)
                        {
                            if (_queuesMat[queue].TryDequeue(out Mat qbuf))
                                qbuf?.Dispose();
                        }

                        _allocsMat[queue] = 0;
                        _heightsMat[queue] = height;
                        _widthsMat[queue] = width;
                        _depthsMat[queue] = depth;
                        _chansMat[queue] = chans;
                        _allocsMat[queue] = 0;
                    }
                    else // find or create another queue
                    {
                        // Shared queue: the pool moves to the first queue with identical geometry.
                        for (int i = 0; i < _queuesMat.Count; i++)
                        {
                            if ((_heightsMat[i] == height) && (_widthsMat[i] == width) && (_depthsMat[i] == depth) && (_chansMat[i] == chans)) // find first queue of correct geometry
                            {
                                queue = i;
                                _poolMatQueueIdx[pool] = queue;
                                break;
                            }
                        }
                        if (queue < 0) // add new queue
                        {
                            queue = _queuesMat.Count;
                            _queuesMat.Add(new ConcurrentQueue<Mat>());
                            _heightsMat.Add(height);
                            _widthsMat.Add(width);
                            _depthsMat.Add(depth);
                            _chansMat.Add(chans);
                            _allocsMat.Add(0);
                        }
                    }
                }
                // First request under this name: it joins an existing queue with the same four
                // values, or a newly appended one.
                if (pool < 0) // add new pool name and queue index
                {
                    for (int i = 0; i < _queuesMat.Count; i++) // find existing queue of correct geometry
                    {
                        if ((_heightsMat[i] == height) && (_widthsMat[i] == width) && (_depthsMat[i] == depth) && (_chansMat[i] == chans))
                        {
                            queue = i;
                            break;
                        }
                    }
                    if (queue < 0) // create new queue
                    {
                        queue = _queuesMat.Count;
                        _queuesMat.Add(new ConcurrentQueue<Mat>());
                        _heightsMat.Add(height);
                        _widthsMat.Add(width);
                        _depthsMat.Add(depth);
                        _chansMat.Add(chans);
                        _allocsMat.Add(0);
                    }

                    pool = _poolMatNames.Count;
                    _poolMatNames.Add(poolName);
                    _poolMatQueueIdx.Add(queue);
                }
                // Each geometry value is checked separately so that the exception names the value
                // that disagrees.
                if ((pool < 0) || (queue < 0))
                    throw new Exception("BufferPool.GetMatBuffer - Index Inconsistency");

                if (height != _heightsMat[queue])
                    throw new Exception("BufferPool.GetMatBuffer - Height Inconsistency");

                if (width != _widthsMat[queue])
                    throw new Exception("BufferPool.GetMatBuffer - Width Inconsistency");

                if (depth != _depthsMat[queue])
                    throw new Exception("BufferPool.GetMatBuffer - Depth Inconsistency");

                if (chans != _chansMat[queue])
                    throw new Exception("BufferPool.GetMatBuffer - Chans Inconsistency");

                // Same reuse-first rule as the arrays, retrying TryDequeue every 5 ms.
                if (_queuesMat[queue].Count > 0)
                {
                    while (!_queuesMat[queue].TryDequeue(out buf))
                        Thread.Sleep(5);
                }
                else
                {
                    // New Mats are created with the requested geometry and counted toward this
                    // queue.
                    buf = new Mat(height, width, depth, chans);
                    _allocsMat[queue]++;
                }
            }

            // Throttled prune, the same as for the array kinds.
            if (_autoPruneSec > 0.0)
                PruneMat(true);

            return buf;
        }
        /// <summary>
        /// Mat trimming follows the PruneU8 rules but disposes every Mat it drops.
        /// </summary>
        public void PruneMat(bool auto = false)
        {
            lock (_lockMat)
            {
                if ((auto) && (DateTime.Now < _lastPruneMat.AddSeconds(_autoPruneSec)))
                    return;

                for (int qid = 0; qid < _queuesMat.Count; qid++)
                {
                    int nPools = GetQueueMatPools(qid, out string poolNames);

                    if (nPools <= 0)
                    {
                        // Unreferenced queue: its Mats are disposed, and all four geometry values
                        // and the count are reset to zero. As with the array slots, the entry
                        // stays in the list so indices remain stable.
                        if ((_queuesMat[qid].Count > 0) || (_heightsMat[qid] > 0) || (_widthsMat[qid] > 0) || (_depthsMat[qid] > 0) || (_chansMat[qid] > 0) || (_allocsMat[qid] > 0))
                        {
                            while (_queuesMat[qid].Count > 0)
                            {
                                if (_queuesMat[qid].TryDequeue(out Mat buf))
                                    buf?.Dispose();
                                else
                                    Thread.Sleep(5);
                            }
                            _heightsMat[qid] = 0;
                            _widthsMat[qid] = 0;
                            _depthsMat[qid] = 0;
                            _chansMat[qid] = 0;
                            _allocsMat[qid] = 0;
                        }
                    }
                    else
                    {
                        // Example: three pools sharing a queue with 70 free Mats keep 60 and
                        // dispose 10.
                        int keep = nPools * 20;
                        if (_queuesMat[qid].Count >= keep)
                        {
                            int idle = _queuesMat[qid].Count - keep;
                            string msg = "    " + poolNames + " idle = " + idle.ToString() + " (keep = " + keep.ToString() + ")";

                            int max = _allocsMat[qid] - 10;
                            if ((max < 0) && (idle > max))
                            {
                                idle = max;
                                msg += " -> " + idle.ToString();
                            }

                            if (idle > IDLE_PRUNE_MAX)
                            {
                                idle = IDLE_PRUNE_MAX;
                                msg += " -> " + idle.ToString();
                            }

                            if (idle > 0)
                            {
                                int count = 0;
                                while (count < idle)
                                {
                                    // Each removed Mat is disposed before the count is lowered, so
                                    // its native memory is freed during the pass.
                                    if (_queuesMat[qid].TryDequeue(out Mat buf))
                                    {
                                        buf?.Dispose();
                                        _allocsMat[qid]--;
                                        count++;
                                    }
                                    else
                                        Thread.Sleep(5);
                                }
                            }
                        }
                    }
                }
                _lastPruneMat = DateTime.Now;
            }
        }
        /// <summary>
        /// Disposes every free Mat in queues that pools still reference, lowering the count for
        /// each one.
        /// </summary>
        public void ReleaseUnusedMat()
        {
            lock (_lockMat)
            {
                for (int qid = 0; qid < _queuesMat.Count; qid++)
                {
                    int nPools = GetQueueMatPools(qid, out string poolNames);

                    if (nPools > 0)
                    {
                        while (_queuesMat[qid].Count > 0)
                        {
                            if (_queuesMat[qid].TryDequeue(out Mat buf))
                            {
                                buf?.Dispose();
                                _allocsMat[qid]--;
                            }
                            else
                                Thread.Sleep(5);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts the pool names mapped to queue qId and joins them with ", ". Example: names "a"
        /// and "b" both on queue 0 give 2 and "a, b"; no match gives 0 and "unused". The shown
        /// callers hold the kind's lock while it reads the lists.
        /// </summary>
        protected int GetQueueU8Pools(int qId, out string pNames)
        {
            int nPools = 0;
            pNames = string.Empty;
            for (int i = 0; i < _poolU8Names.Count; i++)
            {
                if (_poolU8QueueIdx[i] == qId)
                {
                    if (nPools > 0)
                        pNames += ", ";

                    pNames += _poolU8Names[i];
                    nPools++;
                }
            }
            if (nPools == 0)
                pNames = "unused";
            return nPools;
        }
        /// <summary>
        /// Same count-and-join for the ushort pools.
        /// </summary>
        protected int GetQueueU16Pools(int qId, out string pNames)
        {
            int nPools = 0;
            pNames = string.Empty;
            for (int i = 0; i < _poolU16Names.Count; i++)
            {
                if (_poolU16QueueIdx[i] == qId)
                {
                    if (nPools > 0)
                        pNames += ", ";

                    pNames += _poolU16Names[i];
                    nPools++;
                }
            }
            if (nPools == 0)
                pNames = "unused";
            return nPools;
        }
        /// <summary>
        /// Same count-and-join for the float pools.
        /// </summary>
        protected int GetQueueFltPools(int qId, out string pNames)
        {
            int nPools = 0;
            pNames = string.Empty;
            for (int i = 0; i < _poolFltNames.Count; i++)
            {
                if (_poolFltQueueIdx[i] == qId)
                {
                    if (nPools > 0)
                        pNames += ", ";

                    pNames += _poolFltNames[i];
                    nPools++;
                }
            }
            if (nPools == 0)
                pNames = "unused";
            return nPools;
        }
        /// <summary>
        /// Same count-and-join for the complex-array pools.
        /// </summary>
        protected int GetQueueC8Pools(int qId, out string pNames)
        {
            int nPools = 0;
            pNames = string.Empty;
            for (int i = 0; i < _poolC8Names.Count; i++)
            {
                if (_poolC8QueueIdx[i] == qId)
                {
                    if (nPools > 0)
                        pNames += ", ";

                    pNames += _poolC8Names[i];
                    nPools++;
                }
            }
            if (nPools == 0)
                pNames = "unused";
            return nPools;
        }
        /// <summary>
        /// Same count-and-join for the Mat pools.
        /// </summary>
        protected int GetQueueMatPools(int qId, out string pNames)
        {
            int nPools = 0;
            pNames = string.Empty;
            for (int i = 0; i < _poolMatNames.Count; i++)
            {
                if (_poolMatQueueIdx[i] == qId)
                {
                    if (nPools > 0)
                        pNames += ", ";

                    pNames += _poolMatNames[i];
                    nPools++;
                }
            }
            if (nPools == 0)
                pNames = "unused";
            return nPools;
        }

        /// <summary>
        /// Routes a buffer back by its runtime type to the matching Release method and returns that
        /// method's result; null or any other type returns false.
        /// </summary>
        public bool ReleaseBuffer(object buf)
        {
            if (buf != null)
            {
                if (buf is byte[])
                    return ReleaseU8Buffer((byte[])buf);

                if (buf is ushort[])
                    return ReleaseU16Buffer((ushort[])buf);

                if (buf is float[])
                    return ReleaseFltBuffer((float[])buf);

                if (buf is MKL_Complex8[])
                    return ReleaseC8Buffer((MKL_Complex8[])buf);

                if (buf is Mat)
                    return ReleaseMatBuffer((Mat)buf);
            }
            return false;
        }

        /// <summary>
        /// Puts an array back into the first queue of the same length whose free count is below its
        /// count of allocations; buf must not be null. Example: a queue with 5 allocated and 5
        /// queued refuses a further array of that length, and false then means the pool did not
        /// keep it. The lock covers the whole loop, including the early return.
        /// </summary>
        public bool ReleaseU8Buffer(byte[] buf)
        {
            lock (_lockU8)
            for (int qid = 0; qid < _queuesU8.Count; qid++)
            {
                // The count check keeps a queue from ever holding more free arrays than it
                // created, which the prune arithmetic relies on.
                if ((buf.Length == _lengthsU8[qid]) && (_queuesU8[qid].Count < _allocsU8[qid]))
                {
                    _queuesU8[qid].Enqueue(buf);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ushort version of ReleaseU8Buffer.
        /// </summary>
        public bool ReleaseU16Buffer(ushort[] buf)
        {
            lock (_lockU16)
            for (int qid = 0; qid < _queuesU16.Count; qid++)
            {
                if ((buf.Length == _lengthsU16[qid]) && (_queuesU16[qid].Count < _allocsU16[qid]))
                {
                    _queuesU16[qid].Enqueue(buf);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// float version of ReleaseU8Buffer.
        /// </summary>
        public bool ReleaseFltBuffer(float[] buf)
        {
            lock (_lockFlt)
            for (int qid = 0; qid < _queuesFlt.Count; qid++)
            {
                if ((buf.Length == _lengthsFlt[qid]) && (_queuesFlt[qid].Count < _allocsFlt[qid]))
                {
                    _queuesFlt[qid].Enqueue(buf);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Complex-array version of ReleaseU8Buffer.
        /// </summary>
        public bool ReleaseC8Buffer(MKL_Complex8[] buf)
        {
            lock (_lockC8)
            for (int qid = 0; qid < _queuesC8.Count; qid++)
            {
                if ((buf.Length == _lengthsC8[qid]) && (_queuesC8[qid].Count < _allocsC8[qid]))
                {
                    _queuesC8[qid].Enqueue(buf);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a Mat to the first queue whose four geometry values all match and which has room
        /// below its allocation count.
        /// </summary>
        public bool ReleaseMatBuffer(Mat buf)
        {
            bool found = false;
            lock (_lockMat)
            for (int qid = 0; qid < _queuesMat.Count; qid++)
            {
                // found records that some queue has this geometry, even if every such queue is
                // full.
                if ((buf.Height == _heightsMat[qid]) && (buf.Width == _widthsMat[qid]) && (buf.Depth == _depthsMat[qid]) && (buf.NumberOfChannels == _chansMat[qid]))
                {
                    found = true;
                    if (_queuesMat[qid].Count < _allocsMat[qid])
                    {
                        _queuesMat[qid].Enqueue(buf);
                        return true;
                    }
                }
            }
            // A Mat that matches no queue is disposed and false is returned. When matching queues
            // exist but are all full, false is returned and the Mat is left undisposed, still in
            // the caller's hands.
            if(!found)
                buf?.Dispose();

            return false;
        }

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Empties all five kinds: it clears pool names and queue indices, drains every queue
        /// (disposing Mats), then clears the per-queue lists, so every earlier queue index loses
        /// its meaning. Buffers still held by callers cannot be returned afterwards, because no
        /// queue of their size exists until a Get creates one.
        /// </summary>
        public void ReleaseAll()
        {
            _poolU8Names.Clear();
            _poolU8QueueIdx.Clear();

            for (int qid = 0; qid < _queuesU8.Count; qid++)
            {
                while (_queuesU8[qid].Count > 0)
                    _queuesU8[qid].TryDequeue(out byte[] buf);
            }
            _queuesU8.Clear();
            _lengthsU8.Clear();
            _allocsU8.Clear();

            _poolU16Names.Clear();
            _poolU16QueueIdx.Clear();

            for (int qid = 0; qid < _queuesU16.Count; qid++)
            {
                while (_queuesU16[qid].Count > 0)
                    _queuesU16[qid].TryDequeue(out ushort[] buf);
            }
            _queuesU16.Clear();
            _lengthsU16.Clear();
            _allocsU16.Clear();

            _poolFltNames.Clear();
            _poolFltQueueIdx.Clear();

            for (int qid = 0; qid < _queuesFlt.Count; qid++)
            {
                while (_queuesFlt[qid].Count > 0)
                    _queuesFlt[qid].TryDequeue(out float[] buf);
            }
            _queuesFlt.Clear();
            _lengthsFlt.Clear();
            _allocsFlt.Clear();

            _poolC8Names.Clear();
            _poolC8QueueIdx.Clear();

            for (int qid = 0; qid < _queuesC8.Count; qid++)
            {
                while (_queuesC8[qid].Count > 0)
                    _queuesC8[qid].TryDequeue(out MKL_Complex8[] buf);
            }
            _queuesC8.Clear();
            _lengthsC8.Clear();
            _allocsC8.Clear();

            _poolMatNames.Clear();
            _poolMatQueueIdx.Clear();

            for (int qid = 0; qid < _queuesMat.Count; qid++)
            {
                while (_queuesMat[qid].Count > 0)
                {
                    // Each dequeued Mat is disposed; a failed dequeue waits 5 ms and retries.
                    if (_queuesMat[qid].TryDequeue(out Mat buf))
                        buf?.Dispose();
                    else
                        Thread.Sleep(5);
                }
            }
            _queuesMat.Clear();
            _heightsMat.Clear();
            _widthsMat.Clear();
            _depthsMat.Clear();
            _chansMat.Clear();
            _allocsMat.Clear();

            // CompactOnce makes the next blocking full collection also compact the large object
            // heap, where big arrays are placed; GC.Collect then runs that collection, after which
            // the setting reverts.
            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
        }
#pragma warning restore IDE1006 // Naming Styles

        /// <summary>
        /// Calls each kind's ReleaseUnused in turn, each under its own lock, and optionally forces
        /// the same compacting collection as ReleaseAll.
        /// </summary>
        public void ReleaseUnused(bool garbageCollect = false)
        {
            ReleaseUnusedU8();
            ReleaseUnusedU16();
            ReleaseUnusedFlt();
            ReleaseUnusedC8();
            ReleaseUnusedMat();

            if (garbageCollect)
            {
                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
                GC.Collect();
            }
        }

        /// <summary>
        /// Runs an immediate prune of every kind, bypassing the auto-prune throttle.
        /// </summary>
        public void PruneAll()
        {
            PruneU8(false);
            PruneU16(false);
            PruneFlt(false);
            PruneC8(false);
            PruneMat(false);
        }

        // properties
        public QUAVIREX_log Logger { get => _logger; set { } }
        public bool EnableLog { get => _enableLog; set { _enableLog = value; } }
        /// <summary>
        /// Setting zero or less stops the prune attempted at the end of each Get call; explicit
        /// Prune calls still run.
        /// </summary>
        public double AutoPruneSeconds { get => _autoPruneSec; set { _autoPruneSec = value; } }

        /// <summary>
        /// Restores the construction defaults for the prune interval and the logging flag; pools
        /// and queues are left as they are.
        /// </summary>
        public void SetDefaults()
        {
            _autoPruneSec = 5.0;
            _enableLog = false;
        }
    }
}
