// A small working replacement for the maker's Utilities library, which cannot be had here.
// It holds only the members that the Programming library calls.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Utilities
{
    public static class Constants
    {
        public enum Endian { Little, Big }
    }

    public static class DataConverter
    {
        public static byte[] GetBytes(uint value, Constants.Endian endian)
        {
            var bytes = new byte[4];
            if (endian == Constants.Endian.Little)
            {
                BinaryPrimitives.WriteUInt32LittleEndian(bytes, value);
            }
            else
            {
                BinaryPrimitives.WriteUInt32BigEndian(bytes, value);
            }
            return bytes;
        }

        public static byte[] GetBytes(ushort value, Constants.Endian endian)
        {
            var bytes = GetBytes((uint)value, endian);
            return endian == Constants.Endian.Little ? bytes[..2] : bytes[2..];
        }

        public static ushort ToUInt16(IList<byte> bytes, int index, Constants.Endian endian)
        {
            var pair = bytes.Skip(index).Take(2).ToArray();
            return endian == Constants.Endian.Little
                ? BinaryPrimitives.ReadUInt16LittleEndian(pair)
                : BinaryPrimitives.ReadUInt16BigEndian(pair);
        }
    }

    public static class Methods
    {
        /// <summary>
        /// Makes a background thread that runs the action; the caller starts it.
        /// </summary>
        public static Thread CreateBackgroundThread(Action action)
        {
            return new Thread(new ThreadStart(action)) { IsBackground = true };
        }
    }
}
