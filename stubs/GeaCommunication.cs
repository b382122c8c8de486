// A small working replacement for the maker's GeaCommunication library, which cannot be had here.
// It holds only the members that the Programming library calls; the caller hands in the IGeaNode.
using System.Collections.Generic;

namespace GeaCommunication
{
    public class GeaMessage
    {
        public class List : List<byte>
        {
            public List(IEnumerable<byte> bytes) : base(bytes)
            {
            }
        }

        public GeaMessage(byte source, byte destination, byte command, IEnumerable<byte> data)
        {
            Source = source;
            Destination = destination;
            Command = command;
            Data = new List(data);
        }

        public byte Source { get; private set; }
        public byte Destination { get; set; }
        public byte Command { get; private set; }
        public List Data { get; private set; }
    }

    /// <summary>
    /// A node on a GEA bus.
    /// </summary>
    public interface IGeaNode
    {
        /// <summary>
        /// The node takes the messages sent to this address.
        /// </summary>
        void RegisterAddress(byte address);

        /// <summary>
        /// Sends the message; true when it was sent.
        /// </summary>
        bool Write(GeaMessage message);

        /// <summary>
        /// Sends the message (nothing when it is null) and returns the first message to a registered
        /// address whose command, data and source, each as upper-case hex without spaces, match the
        /// three regular expressions. Each try waits up to timeout ms; null when no try gets one.
        /// </summary>
        GeaMessage Read(GeaMessage message, string commandPattern, string dataPattern, uint timeout, byte tries, string sourcePattern);
    }
}
