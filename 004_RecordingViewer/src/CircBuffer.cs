/*
 * Fixed-size ring buffer that keeps the most recent items: Add writes at head and, once the buffer
 * has filled, also advances tail so older items get overwritten. Count, ReadLast and
 * ReadBeforeHead all read relative to head, so reads return the newest data without removing
 * anything. Clear only resets the indices, and Release drops the storage for collection.
 */
using System;

namespace RecordingViewer
{
    public class CircBuffer<T>
    {
        private T[] buffer;
        private int tail, head, capacity;
        private bool bFull = false;

        public CircBuffer(int length)
        {
            buffer = new T[length];
            tail = 0;
            head = 0;
            capacity = length;
            bFull = false;
        }

        public void Add(T o)
        {
            buffer[head] = o;
            head++;
            if (head >= capacity)
                head = 0;
            // head catching up with tail means the last free slot was just used; from then on
            // bFull stays set and tail is advanced on every add.
            if (head == tail || bFull)
            {
                bFull = true;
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

        public void Release()
        {
            buffer = null;

            System.Runtime.GCSettings.LargeObjectHeapCompactionMode
                = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
        }

        public void Add(T[] o)
        {
            foreach (T item in o)
            {
                buffer[head] = item;
                head++;
                if (head >= capacity)
                    head = 0;
                if (head == tail || bFull)
                {
                    bFull = true;
                    tail++;
                    if (tail >= capacity)
                        tail = 0;
                }
            }
        }

        public int Count()
        {
            int count;
            if (!bFull && head >= tail)
            {
                count = head - tail;
            }
            else
            {
                count = capacity;
            }
            return count;
        }

        public T[] ReadLast(int count)
        {
            T[] val = new T[count];
            if (count > capacity)
                count = capacity;
            // Starts count slots behind head and wraps negative values; e.g. capacity 8, head 2,
            // count 3 gives index 7, then reads 7, 0, 1.
            int current = head - count;
            if (current < 0) current += capacity;
            for (int cnt = 0; cnt < count; cnt++)
            {
                val[cnt] = buffer[current];
                current++;
                if (current == capacity)
                    current = 0;
            }
            return val;
        }

        public T ReadBeforeHead(int index)
        {
            // index 1 is the item just added, because head already points past it.
            int current = head - index;
            if (current < 0) current += capacity;
            return buffer[current];
        }
    }
}
