using System;
using System.Buffers;

namespace RecordingViewer
{
    /// <summary>
    /// A fixed-capacity ring that overwrites the oldest items once it is full.
    /// </summary>
    public class CircBufferOld<T>
    {
        T[] buffer;
        int tail;
        int head;
        int capacity;
        bool bFull;

        public CircBufferOld(int length)
        {
            buffer = new T[length];
            tail = head = 0;
            capacity = length;
            bFull = false;
        }

        public void Add(T o)
        {
            buffer[head] = o;
            head++;
            if (head >= capacity)
                head = 0;

            // When head catches up to tail, the buffer is full. From then on, tail advances with
            // every add until Clear is called.
            if (head == tail || bFull)
            {
                bFull = true;           // Note this is only reset by a Clear operation
                tail++;
                if (tail >= capacity)
                    tail = 0;
            }
        }

        public void Clear()
        {
            tail = 0;
            head = 0;
            bFull = false;
        }

        /// <summary>
        /// Drops the array and forces one large-object-heap compaction. The ring cannot be used
        /// after this.
        /// </summary>
        public void Release()
        {
            buffer = null;
            System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
        }

        // This could be made more efficient
        public void Add(T[] o)
        {
            int num = o.Length;
            for (int i = 0; i < num; i++)
            {
                buffer[head] = o[i];
                head++;
                if (head >= capacity)
                    head = 0;

                if (head == tail || bFull)
                {
                    bFull = true;           // Note this is only reset by a Clear operation
                    tail++;
                    if (tail >= capacity)
                        tail = 0;
                }
            }
        }

        /// <summary>
        /// Once the head has wrapped behind the tail, this reports the full capacity.
        /// </summary>
        public int Count()
        {
            int cnt;
            if (head >= tail)
                cnt = head - tail;
            else
                cnt = capacity;

            return cnt;

        }

        // Returns the last 'count' contents of the circular buffer
        // If that many are not available they are returned as zeros
        // If count > capacity, then it is limited to capacity
        public T[] ReadLast(int count)
        {
            T[] ret = new T[count];
            if (count > capacity)
                count = capacity;
            int idx = head - count;
            if (idx < 0)
                idx += capacity;

            for (int i = 0; i < count; i++)
            {
                ret[i] = buffer[idx];
                idx++;
                if (idx == capacity)
                    idx = 0;
            }

            return ret;
        }

        /// <summary>
        /// An index of 0 is the newest item. The index is expected to be below the capacity.
        /// </summary>
        public T ReadBeforeHead(int index)
        {
            int idx = head - 1 - index;
            if (idx < 0)
                idx += capacity;

            return buffer[idx];
        }

    }


}
