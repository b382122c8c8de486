using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace Programming
{
    #region Public Classes

    /// <summary>
    /// A firmware image: its header and the sections of data to program.
    /// </summary>
    public class ApplianceImage
    {
        public ApplianceImage(ImageHeader header, IEnumerable<Section> sections)
        {
            Header = header;
            Sections = sections.ToList();
        }

        public ImageHeader Header { get; private set; }

        public List<Section> Sections { get; private set; }

        public class ImageHeader
        {
            #region Private Fields

            private readonly uint _startAddress;
            private readonly uint _size;

            #endregion Private Fields

            public ImageHeader(byte imageType, ushort headerCrc, ushort imageCrc, uint startAddress, uint size, Utilities.Constants.Endian endianess)
            {
                ImageType = imageType;
                HeaderCrc = headerCrc;
                ImageCrc = imageCrc;
                _startAddress = startAddress;
                _size = size;
                Endianess = endianess;
            }

            public byte ImageType { get; private set; }

            public ushort HeaderCrc { get; private set; }

            public ushort ImageCrc { get; private set; }

            public Utilities.Constants.Endian Endianess { get; private set; }

            /// <summary>
            /// The header as the board receives it: header CRC (2 bytes), image CRC (2), image type (1),
            /// start address (4) and size (4), each number in the header's endianness.
            /// </summary>
            public IEnumerable<byte> ToBytes()
            {
                var bytes = new List<byte>(DataConverter.GetBytes(HeaderCrc, Endianess));
                bytes.AddRange(DataConverter.GetBytes(ImageCrc, Endianess));
                bytes.Add(ImageType);
                bytes.AddRange(DataConverter.GetBytes(_startAddress, Endianess));
                bytes.AddRange(DataConverter.GetBytes(_size, Endianess));
                return bytes;
            }
        }

        public class Section
        {
            public Section(uint address, IEnumerable<byte> data)
            {
                Address = address;
                Data = data.ToList();
            }

            public uint Address { get; private set; }

            public List<byte> Data { get; private set; }

            /// <summary>
            /// Lays the sections out by address (a later section wins where two overlap), widens them
            /// to whole words of alignment bytes filled with the erased value, and joins words that
            /// follow each other into one section, in address order.
            /// </summary>
            /// <param name="sections">The sections of an image</param>
            /// <param name="alignment">The write alignment of the target device</param>
            /// <param name="erased">The data value in the microcontroller on an unprogrammed word (8-bit)</param>
            public static IEnumerable<Section> OptimizeForProgramming(IEnumerable<Section> sections, byte alignment, byte erased)
            {
                var bytes = new SortedDictionary<uint, byte>();
                foreach (var section in sections)
                {
                    for (var i = 0; i < section.Data.Count; i++)
                    {
                        bytes[section.Address + (uint)i] = section.Data[i];
                    }
                }

                var optimized = new List<Section>();
                Section current = null;
                foreach (var word in bytes.Keys.Select(address => address - (address % alignment)).Distinct())
                {
                    // A word that does not follow the last one starts a new section.
                    if (current == null || current.Address + current.Data.Count != word)
                    {
                        current = new Section(word, new List<byte>());
                        optimized.Add(current);
                    }

                    for (var address = word; address < word + alignment; address++)
                    {
                        current.Data.Add(bytes.TryGetValue(address, out var value) ? value : erased);
                    }
                }

                return optimized;
            }
        }
    }

    #endregion Public Classes
}
