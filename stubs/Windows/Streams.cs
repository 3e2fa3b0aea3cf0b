// Stand-in for Windows.Storage.Streams (IBuffer, DataReader, DataWriter): a buffer is a byte
// array; the reader hands out its bytes, the writer collects bytes into a new buffer.
using System;
using System.Collections.Generic;

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        uint Capacity { get; }
        uint Length { get; set; }
    }

    internal class ByteBuffer : IBuffer
    {
        public readonly byte[] Bytes;

        public ByteBuffer(byte[] bytes) { Bytes = bytes; }

        public uint Capacity => (uint)Bytes.Length;

        public uint Length { get => (uint)Bytes.Length; set { } }
    }

    public class DataReader
    {
        private readonly byte[] _bytes;
        private int _position;

        private DataReader(byte[] bytes) { _bytes = bytes; }

        public static DataReader FromBuffer(IBuffer buffer) => new DataReader(((ByteBuffer)buffer).Bytes);

        public uint UnconsumedBufferLength => (uint)(_bytes.Length - _position);

        public void ReadBytes(byte[] value)
        {
            Array.Copy(_bytes, _position, value, 0, value.Length);
            _position += value.Length;
        }
    }

    public class DataWriter
    {
        private readonly List<byte> _bytes = new List<byte>();

        public void WriteBytes(byte[] value) => _bytes.AddRange(value);

        public IBuffer DetachBuffer()
        {
            IBuffer buffer = new ByteBuffer(_bytes.ToArray());
            _bytes.Clear();
            return buffer;
        }
    }
}
