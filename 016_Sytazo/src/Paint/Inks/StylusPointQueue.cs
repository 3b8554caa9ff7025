using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 定长的点队列，满时丢弃最早的点
    /// </summary>
    public class StylusPointQueue : IEnumerable<StylusPoint>
    {
        private readonly StylusPoint[] _buffer;
        private int _head;

        public StylusPointQueue(int capacity)
        {
            _buffer = new StylusPoint[capacity];
        }

        public int Count { get; private set; }

        /// <summary>
        /// 从最早的点起的第 index 个点
        /// </summary>
        public StylusPoint this[int index]
        {
            get => _buffer[(_head + index) % _buffer.Length];
            set => _buffer[(_head + index) % _buffer.Length] = value;
        }

        public void Enqueue(StylusPoint point)
        {
            if (Count == _buffer.Length)
            {
                Dequeue();
            }

            _buffer[(_head + Count) % _buffer.Length] = point;
            Count++;
        }

        public StylusPoint Dequeue()
        {
            var point = _buffer[_head];
            _head = (_head + 1) % _buffer.Length;
            Count--;
            return point;
        }

        /// <summary>
        /// 用队列中的点替换集合中的点
        /// </summary>
        public void CopyToStylusPointCollection(StylusPointCollection collection)
        {
            collection.Clear();
            foreach (var point in this)
            {
                collection.Add(point);
            }
        }

        public IEnumerator<StylusPoint> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
