using Encoding;
using GeaCommunication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Utilities;

namespace Programming
{
    #region Public Classes

    public class Bootloader
    {
        #region nested constants

        // Flash write constants
        private const int TryLimit = 5;
        private const byte FlashWriteOverhead = 6;  // 3bytes for Cmd, Count and Address, 2 bytes for crc of commmand and data, 1 byte for response

        // Slave device need some time to Write flash, tweak these as necessary 
        private const int FlashWriteTryLimit = 25;
        private const int FlashWriteTimeout = 1500; // ms
        private const int FlashWriteFailBaseDelay = 50; // ms
        private const int FlashWriteFailDelayIncrement = 100; // ms

        // Heartbeat tx interval
        private const int HeartbeatPeriodMsec = 60000; // Heartbeat message is sent every 60 seconds

        #endregion nested constants

        #region Private Fields

        // GEA Protocol related members
        private readonly byte _boardAddress;
        private readonly byte _sourceAddress;
        private readonly IGeaNode _geaNode;

        // internal state variables
        private bool _raiseEvents;
        private bool _downloading;

        #endregion Private Fields

        public Bootloader(byte boardAddress, IGeaNode geaNode, byte sourceAddress = 228)
        {
            _boardAddress = boardAddress;
            _sourceAddress = sourceAddress;
            _geaNode = geaNode;
            _geaNode.RegisterAddress(_sourceAddress);
        }

        #region Public API

        #region Download Controls

        /// <summary>
        /// Asynchronously tries to program the given image to the board.
        /// </summary>
        /// <param name="image">An object containing the binary data that needs to be programmed</param>
        /// <param name="forceUpdate">A flag that will force programming even if board already has the image</param>
        /// <param name="broadcast">Set this flag to broadcast when setting the target board into bootloader mode</param>
        /// <param name="erased">The data value in the microcontroller on an unprogrammed word (8-bit)</param>
        /// <param name="changeModeDelay">Maximum time (ms) to wait for mode change in target device</param>
        public void DownloadImageAsync(ApplianceImage image, bool forceUpdate, bool broadcast = false,
            byte erased = 0xFF, ushort changeModeDelay = 5000)
        {
            Utilities.Methods.CreateBackgroundThread(() =>
            {
                // _raiseEvents is set only for the asynchronous path, so a synchronous
                // DownloadImage call raises no progress events.
                _raiseEvents = true;
                // The outcome is delivered only through the Download event, because the thread has
                // no return value.
                RaiseDownloadEvent(this.DownloadImage(image, forceUpdate, broadcast, erased, changeModeDelay));
                _raiseEvents = false;
            }
            ).Start();
        }

        /// <summary>
        /// Tries to program the given image to the board.
        /// </summary>
        /// <param name="image">An object containing the binary data that needs to be programmed</param>
        /// <param name="forceUpdate">A flag that will force programming even if board already has the image</param>
        /// <param name="broadcast">Set this flag to broadcast when setting the target board into bootloader mode</param>
        /// <param name="erased">The data value in the microcontroller on an unprogrammed word (8-bit)</param>
        /// <param name="changeModeDelay">Maximum time (ms) to wait for mode change in target device</param>
        public Constants.DownloadStatus DownloadImage(ApplianceImage image, bool forceUpdate, bool broadcast = false,
            byte erased = 0xFF, ushort changeModeDelay = 5000)
        {
            if (_raiseEvents)
            {
                RaiseProgressEvent(0);
            }

            if (image is null)
            {
                throw new ArgumentNullException(nameof(image));
            }

            if (!FindBoard(changeModeDelay, broadcast, TryLimit))
            {
                return Constants.DownloadStatus.BoardNotFound;
            }


            // If the matching image is already valid on the board, the erase and write are skipped
            // entirely.
            if (!forceUpdate)
            {
                if (CheckExistingImage(image.Header, TryLimit))
                {
                    if (_raiseEvents)
                    {
                        RaiseProgressEvent(100);
                    }

                    return Constants.DownloadStatus.ImagePresent;
                }
            }

            var geaConfig = GetGeaConfiguration(TryLimit).ToList();
            // Index 2 of the configuration reply is the max packet size and index 3 is the write
            // alignment, so fewer than 4 bytes cannot be used.
            if (geaConfig.Count < 4)
            {
                return Constants.DownloadStatus.UnableToGetGeaConfiguration;
            }

            var maxPacketSize = geaConfig[2];
            var writeAlignment = geaConfig[3];

            // The heartbeat starts at once and repeats every minute for as long as the board is
            // being programmed. Disposing the timer at the end of the block stops it on every
            // return path.
            using (var timer = new Timer(HeartBeat, null, 0, HeartbeatPeriodMsec))
            {
                // send header, check board response			
                if (SendHeader(image.Header, TryLimit) != Constants.ResultCode.Success)
                {
                    return Constants.DownloadStatus.ImageRejected;
                }

                if (!ToggleWriteToFlash(Constants.FlashState.Enable, TryLimit))
                {
                    return Constants.DownloadStatus.WriteToFlashNotAllowed;
                }

                if (!EraseFlash(3, TryLimit))
                {
                    return Constants.DownloadStatus.EraseFailed;
                }

                if (_raiseEvents)
                {
                    RaiseProgressEvent(5);
                }

                // This flag is set only around WriteImage so that it reports scaled progress.
                // Calling WriteImage on its own reports 0..100 instead.
                _downloading = true;

                // Write flash
                var success = WriteImage(image, maxPacketSize, writeAlignment, erased);

                _downloading = false;

                if (!success)
                {
                    return Constants.DownloadStatus.WriteToFlashFailed;
                }

                // Verify fwHeader crc. Check for the existence of image header and image crc
                if (!CheckExistingImage(image.Header, TryLimit)) // if Write was interrupted...
                {
                    return Constants.DownloadStatus.CrcFailed;
                }
            }

            if (_raiseEvents)
            {
                RaiseProgressEvent(100);
            }

            return Constants.DownloadStatus.ImageDownloadedSuccessfully;
        }

        #endregion Download Controls

        #region Bootloader Control

        /// <summary>
        /// Attempt to Deliver an image header to a board
        /// </summary>
        /// <param name="header">The header containing data to send to the board</param>
        /// <param name="tries">The number of times to attempt to send the header</param>
        public byte SendHeader(ApplianceImage.ImageHeader header, byte tries = 1)
        {
            var data = new List<byte>() { Constants.Command.Secondary.SendHeader };
            data.AddRange(header.ToBytes());
            var message = new GeaMessage(_sourceAddress, _boardAddress, Constants.Command.Primary, data);

            while (tries > 0)
            {
                // ExecuteRead already retries up to 3 times within each pass of this loop.
                var response = ExecuteRead(message);
                if (response != null)
                {
                    // Data[1] is the board's result code for the header, and 0 means Success.
                    return response.Data[1];
                }

                --tries;
            }

            return Constants.ResultCode.NoResponse;
        }

        /// <summary>
        /// Attempt to Write program data to a board
        /// </summary>
        /// <param name="address">The address on the board to start writing to</param>
        /// <param name="data">A list of bytes containing the binary data to be programmed</param>
        /// <param name="tries">The number of times to attempt to send the header</param>
        public byte WriteFlash(uint address, List<byte> data, byte tries = 1)
        {
            // program
            var initialTries = tries;
            // The count is cast to a byte, so a chunk must fit in 255 bytes.
            var programData = new List<byte>() { Constants.Command.Secondary.WriteFlash, (byte)data.Count };
            // The address goes on the wire as four little-endian bytes.
            programData.AddRange(DataConverter.GetBytes(address, Utilities.Constants.Endian.Little));  // Write address, four bytes, Little endian
            programData.AddRange(data);  // adding the data to write to the request data
            var message = new GeaMessage(_sourceAddress, _boardAddress, Constants.Command.Primary, programData);

            while (tries > 0)
            {
                // The reply must echo the hex address, so an acknowledgement for a different chunk
                // is not taken as success.
                var response = ExecuteRead(message, Hex.ToHexString(DataConverter.GetBytes(address, Utilities.Constants.Endian.Little), false, true), FlashWriteTimeout);
                if (response != null)
                {
                    // Data[5] is the result byte after the command, count and 4-byte address have
                    // been echoed back.
                    return response.Data[5];
                }

                tries--;
                if (tries != 0)
                {
                    // Back-off grows with each failed attempt: 150 ms after the first miss, 250 ms
                    // after the second, and so on. No sleep follows the last attempt.
                    Thread.Sleep(FlashWriteFailBaseDelay + ((initialTries - tries) * FlashWriteFailDelayIncrement));
                }
            }
            return Constants.ResultCode.NoResponse;
        }

        /// <summary>
        /// Write a full binary image to the target device using multiple packets of data
        /// </summary>
        /// <param name="image">The binary image to write to the target device</param>
        /// <param name="maxPacketSize">The maximum size of a packet that the target device can accept (Determined with GeaCommand 0x05)</param>
        /// <param name="alignment">The alignment that the target device supports (Determined with GeaCommand 0x05)</param>
        /// <param name="erased">The data value in the microcontroller on an unprogrammed word (8-bit)</param>
        public bool WriteImage(ApplianceImage image, byte maxPacketSize, byte alignment, byte erased = 0xFF)
        {
            // Room for a data chunk is the packet size less 14 bytes of framing and command
            // overhead, rounded down to the write alignment. For example, packet 64 and alignment
            // 4 gives 50, then 48.
            var maxWrite = maxPacketSize - 14;
            // An alignment of 0 would throw here.
            maxWrite -= (byte)(maxWrite % alignment);

            // This returns nothing when the image has no data, and that case counts as success.
            var segments = ApplianceImage.Section.OptimizeForProgramming(image.Sections, alignment, erased).ToList();
            if (!segments.Any())
            {
                return true;
            }

            var totalWritten = 0; // Acummulated data size written
            var totalSize = segments.Sum(section => section.Data.Count);

            // Write each segment
            while (segments.Count > 0)
            {
                var section = segments.First();
                var address = section.Address;
                var data = section.Data;

                while (data.Count > 0)
                {
                    // Each chunk is at most maxWrite bytes and is removed only after the board
                    // acknowledges it. A failed chunk aborts the whole image.
                    var chunk = data.GetRange( 0, Math.Min(data.Count, maxWrite));
                    var result = WriteFlash(address, chunk, FlashWriteTryLimit);
                    if (result == Constants.ResultCode.Success)
                    {
                        data.RemoveRange(0, chunk.Count);
                        address += (uint)(chunk.Count);
                        totalWritten += chunk.Count;

                        // give progress event
                        int percentage = (totalWritten * 100) / totalSize;
                        if (_downloading)
                        {
                            // While a full download runs, the write phase is mapped onto 5..95
                            // percent so that the erase step (5) and the final check (100) stay
                            // outside it. For example, half written gives 50 * 9 / 10 + 5 = 50.
                            percentage = percentage * 9 / 10 + 5;
                        }

                        if (_raiseEvents)
                        {
                            RaiseProgressEvent(percentage);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                segments.RemoveAt(0);
            }

            if (_raiseEvents)
            {
                RaiseProgressEvent(_downloading ? 95 : 100);
            }

            return true;
        }

        /// <summary>
        /// Erase the Write memory of the target device. 
        /// </summary>
        /// <param name="waitBuffer">Time units (seconds, seconds/10, minutes, etc) added to 'wait time' reported by the target device to compensate for latency between nodes</param>
        /// <param name="tries">The number of times to attempt to erase the flash</param>
        /// <returns> Return whether the Write memory has been erased.</returns>
        public bool EraseFlash(byte waitBuffer = 1, byte tries = 1)
        {
            var message = new GeaMessage(_sourceAddress, _boardAddress, Constants.Command.Primary, new List<byte>() { Constants.Command.Secondary.EraseFlash });
            while (tries > 0)
            {
                // The erase can take a long time, so each read waits up to 10 s and is tried up to
                // 40 times.
                var response = ExecuteRead(message, timeout: 10000, tries: 40);
                if (response != null)
                {
                    switch (response.Data[1])
                    {
                        case (byte)Constants.EraseCode.Success: return true; // erase successful
                        case (byte)Constants.EraseCode.InProgress: // erase is in process
                            // The board reports its remaining erase time in seconds in Data[2],
                            // and waitBuffer seconds are added for bus latency. For example, 4
                            // reported plus a buffer of 3 gives a 7000 ms wait.
                            var totalWait = ((uint)response.Data[2] + waitBuffer) * 1000; //changing seconds to milliseconds
                            // This passes no outgoing message, so it only listens for the erase
                            // reply that follows the in-progress answer instead of sending the
                            // erase again.
                            response = _geaNode.Read(null, message.Command.ToString("X2"), $"^{Constants.Command.Secondary.EraseFlash:X2}", totalWait, 3, ".*");
                            if (response != null)
                            {
                                return response.Data[1] == (byte)Constants.EraseCode.Success;
                            }
                            // If no final reply arrives, the outer loop counts a try and sends the
                            // erase command again.
                            break;
                    }
                }

                tries--;
            }

            return false;
        }

        /// <summary>
        /// Toggle writing to flash.
        /// </summary>
        /// <param name="state">The state to set the write flash status</param>
        /// <param name="tries">The number of times to attempt to send the header</param>
        public bool ToggleWriteToFlash(Constants.FlashState state, byte tries = 1)
        {
            var data = new List<byte> { Constants.Command.Secondary.EnableFlashWrite, (byte)state };
            var message = new GeaMessage(_sourceAddress, _boardAddress, Constants.Command.Primary, data);

            while (tries > 0)
            {
                var response = ExecuteRead(message);
                if (response != null)
                {
                    // A reply byte of 1 means the board accepted the change of flash-write state.
                    return response.Data[1] == 1;
                }
                tries--;
            }

            return false;
        }

        /// <summary>
        /// Heartbeat timer callback, sends heartbeat message to target device(s)
        /// </summary>
        /// <param name="o">Parameter required to use Heartbeat in the timer callback</param>
        private void HeartBeat(object o) => SendHeartBeat();

        public void SendHeartBeat(bool broadcast = true)
        {
            // 0xFF is the broadcast destination, reaching every board on the bus.
            var destination = (byte)0xFF;
            if (!broadcast)
            {
                destination = _boardAddress;
            }
            var message = new GeaMessage(_sourceAddress, destination, Constants.Command.Primary, new byte[] { Constants.Command.Secondary.HeartBeat });
            _geaNode.Write(message);
        }

        /// <summary>
        /// Find a board in bootloader mode by broadcasting GoToBootloader and then querying for version
        /// </summary>
        private bool FindBoard(ushort delay, bool broadcast = false, byte tries = 1)
        {
            while (tries > 0)
            {
                if (EnterBootloaderMode(broadcast))
                {
                    // This gives the board time to restart into its loader before the version is
                    // queried.
                    Thread.Sleep(delay);

                    if (GetSoftwareVersion().Any())
                    {
                        return true;
                    }
                }

                --tries;
            }

            return false;
        }

        /// <summary>
        /// Instructs the target board to enter bootloader mode 
        /// </summary>
        /// <param name="broadcast">Whether or not to set all boards in the vicinity into bootloader mode</param>
        /// <param name="tries">The number of times to retry the write to enter bootloader mode</param>
        public bool EnterBootloaderMode(bool broadcast = false, byte tries = 1)
        {
            var parameters = new GeaMessage.List(new byte[] { Constants.Command.Secondary.GoToBootloader });
            // The board expects the ASCII bytes "BOOT" after the command byte.
            parameters.AddRange(System.Text.Encoding.ASCII.GetBytes("BOOT"));
            var message = new GeaMessage(_sourceAddress, _boardAddress, Constants.Command.Primary, parameters);
            return ExecuteWrite(message, broadcast, tries);
        }

        /// <summary>
        /// Instructs the target board to exit bootloader mode 
        /// </summary>
        /// <param name="broadcast">Whether or not to set all boards in the vicinity out of bootloader mode</param>
        /// <param name="delay">Time units (seconds, seconds/10, minutes, etc) to wait before exiting bootloader mode</param>
        /// <param name="tries">The number of times to retry the write to exit bootloader mode</param>
        public bool ExitBootloaderMode(bool broadcast = false, byte delay = 0x01, byte tries = 1)
        {
            var message = new GeaMessage(_sourceAddress, _boardAddress, Constants.Command.Primary, new byte[] { Constants.Command.Secondary.Reset, delay });
            return ExecuteWrite(message, broadcast, tries);
        }

        /// <summary>
        /// Toggles the mode as specified
        /// </summary>
        public bool ToggleMode(Constants.BoardMode mode, bool broadcast, byte delay = 0x01, byte tries = 1)
        {
            return mode switch
            {
                Constants.BoardMode.Bootloader => EnterBootloaderMode(broadcast, tries),
                Constants.BoardMode.Application => ExitBootloaderMode(broadcast, delay, tries),
                _ => false,
            };
        }

        /// <summary>
        /// Reads a message from the Gea Network and optionally retries on communication failure.
        /// </summary>
        /// <param name="msg">The message to attempt to send</param>
        /// <param name="expectedData">A regular expression string matching any expected return data in the message.</param>
        /// <param name="timeout">The maximum time to wait (ms) for a valid response to a message</param>
        /// <param name="tries">The maximum number of times to attempt to send the message</param>
        private GeaMessage ExecuteRead(GeaMessage msg, string expectedData = ".*", uint timeout = 500, byte tries = 3)
        {
            // Replies are matched on the same command and on the first data byte, which is the
            // secondary command, followed by expectedData.
            return _geaNode.Read(msg, Hex.ToHexString(msg.Command, false, true), Hex.ToHexString(msg.Data.First(), false, true) + expectedData, timeout, tries, ".*");
        }

        /// <summary>
        /// This method executes a Write and handles retries and broadcasts
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="broadcast"></param>
        /// <param name="tries"></param>
        /// <returns></returns>
        private bool ExecuteWrite(GeaMessage msg, bool broadcast, byte tries)
        {
            if (broadcast)
            {
                // This changes the destination of the message passed in.
                msg.Destination = 0xFF;
            }

            while (tries > 0)
            {
                if (_geaNode.Write(msg))
                {
                    return true;
                }
                else
                {
                    tries--;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the software version from the target device
        /// </summary>
        public IEnumerable<byte> GetSoftwareVersion(byte tries = 1)
        {
            var message = new GeaMessage(_sourceAddress, _boardAddress, Constants.Command.Primary, new byte[] { Constants.Command.Secondary.RequestVersion });
            
            while (tries > 0)
            {
                var response = ExecuteRead(message);
                if (response != null)
                {
                    return response.Data;
                }
                tries--;
            }
            return new List<byte>();
        }

        /// <summary>
        /// Gets the status of a target image and it's corresponding header.
        /// </summary>
        /// <param name="imageType">Type of image for which status and header are desired</param>
        /// <param name="tries">The number of times to attempt to retrieve the status and header</param>
        public IEnumerable<byte> GetImageStatusAndHeader(byte imageType, byte tries = 1)
        {
            var data = new List<byte>()
            {
                Constants.Command.Secondary.RequestImageStatusAndHeader,
                imageType
            };

            var message = new GeaMessage(_sourceAddress, _boardAddress, Constants.Command.Primary, data);
            while (tries > 0)
            {
                var response = ExecuteRead(message, timeout: 10000);
                if (response != null)
                {
                    return response.Data;
                }

                tries--;
            }
            return new List<byte>();
        }

        /// <summary>
        /// Checks whether a certain image (as specified in the image header) is currently loaded onto the target device
        /// </summary>
        /// <param name="header">Image header containing the image type and CRC that is being checked for</param>
        /// <param name="tries">The number of times to attempt to check for an image</param>
        public bool CheckExistingImage(ApplianceImage.ImageHeader header, byte tries = 1)
        {
            var statusAndHeader = GetImageStatusAndHeader(header.ImageType, tries).ToList();
            // A reply needs more than 8 bytes to hold the status at index 2 and the two 16-bit
            // CRCs at 3 and 5. An empty or short reply counts as "image absent".
            if (statusAndHeader.Count <= 8)
            {
                return false;
            }

            // check that image is valid
            if (statusAndHeader[2] != (byte)Constants.ImageStatus.Valid)
            {
                return false;
            }

            // check image crc
            if (DataConverter.ToUInt16(statusAndHeader, 3, Utilities.Constants.Endian.Little) != header.ImageCrc && DataConverter.ToUInt16(statusAndHeader, 3, header.Endianess) != header.ImageCrc)
            {
                return false;
            }
            
            // check header crc
            if (DataConverter.ToUInt16(statusAndHeader, 5, header.Endianess) != header.HeaderCrc)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets basic Gea configuration info from the target device
        /// </summary>
        /// <param name="tries">The number of times to attempt to retrieve the basic Gea Configuration</param>
        public IEnumerable<byte> GetGeaConfiguration(byte tries = 1)
        {
            var message = new GeaMessage(_sourceAddress, _boardAddress, Constants.Command.Primary, new List<byte>()
            {
                Constants.Command.Secondary.RequestGeaConfig
            });

            while (tries > 0)
            {
                var response = ExecuteRead(message);
                if (response != null)
                {
                    return response.Data;
                }

                tries--;
            }

            return new List<byte>();
        }

        /// <summary>
        /// Attempts to read parametric data from a target device and returns the data as a list of bytes.
        /// </summary>
        /// <param name="parameter">The parameter to read</param>
        /// <param name="tries">The number of times to attempt to read the parameter</param>
        public List<byte> ReadParametricData(byte parameter, byte tries = 1)
        {
            var readParametric = new List<byte>();

            var data = new List<byte>() { Constants.Command.Secondary.ReadParametric, parameter };
            var message = new GeaMessage(_sourceAddress, _boardAddress, Constants.Command.Primary, data);

            while (tries > 0)
            {
                var response = ExecuteRead(message, Hex.ToHexString(parameter, false, true));
                // A reply of fewer than 3 bytes counts as a failed try.
                if (response != null && response.Data.Count >= 3)
                {
                    var length = response.Data[2];
                    // A length byte of 0 is treated as an empty value and ends the loop with no
                    // data.
                    if (length == (byte)Constants.Parametric.WriteResponse.Success)
                    {
                        break;
                    }
                    // A 4-byte success reply carries a 2-byte value starting at index 2.
                    if (response.Data[1] == Constants.ResultCode.Success && response.Data.Count == 4)
                    {
                        readParametric.AddRange(response.Data.GetRange(2, 2));
                        break;
                    }
                    // Otherwise the reply must be exactly 3 header bytes plus length data bytes.
                    if (response.Data.Count == 3 + length) // checks for valid message Count
                    {
                        readParametric.AddRange(response.Data.GetRange(3, length));
                        break;
                    }
                }

                tries--;
            }

            return readParametric;
        }

        /// <summary>
        /// Attempts to Write parametric data to a target device and returns the result.
        /// </summary>
        /// <param name="parameter">The parameter to read</param>
        /// <param name="bytes">A list of bytes containing the data to write to the parameter</param>
        /// <param name="tries">The number of times to attempt to read the parameter</param>
        public byte WriteParametricData(byte parameter, List<byte> bytes, byte tries = 1)
        {
            // The count is cast to a byte, so more than 255 bytes would wrap around.
            var dataToWrite = new List<byte>() { Constants.Command.Secondary.WriteParametric, parameter, (byte)bytes.Count };
            dataToWrite.AddRange(bytes);
            var message = new GeaMessage(_sourceAddress, _boardAddress, Constants.Command.Primary, dataToWrite);
            while (tries > 0)
            {
                var response = ExecuteRead(message);
                if (response != null && response.Data.Count >= 2)
                {
                    return response.Data[1];
                }
                else
                {
                    --tries;
                }
            }

            // If the board never replies, the result is Failure, not NoResponse.
            return (byte)Constants.Parametric.WriteResponse.Failure;
        }

        #endregion Bootloader Control

        #endregion Public API

        #region events

        /// <summary>
        /// Event emitted as the image is programmed, at varying levels of completion
        /// </summary>
        public event EventHandler<ProgressEventArgs> Progress;

        public event EventHandler<DownloadEventArgs> Download;

        public class ProgressEventArgs : EventArgs
        {
            public int Percentage { get; private set; }

            public ProgressEventArgs(int percentage)
            {
                Percentage = percentage;
            }
        }

        private void RaiseProgressEvent(int percentage)
        {
            if (Progress != null)
            {
                Progress(this, new ProgressEventArgs(percentage));
            }
        }

        public class DownloadEventArgs : EventArgs
        {
            public Constants.DownloadStatus Status { get; private set; }

            public DownloadEventArgs(Constants.DownloadStatus status)
            {
                Status = status;
            }
        }

        private void RaiseDownloadEvent(Constants.DownloadStatus status)
        {
            if (Download != null)
            {
                Download(this, new DownloadEventArgs(status));
            }
        }

        #endregion events
    }

    #endregion Public Classes
}
