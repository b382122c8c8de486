using Stubs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;
using Endian = Utilities.Constants.Endian;

namespace Programming.Tests
{
    public class BootloaderTests
    {
        private const byte BoardAddress = 0x23;
        private const ushort Delay = 10;

        /// <summary>
        /// Two sections with a gap between them, 286 bytes from start in all: not a multiple of the
        /// board's write alignment of 4. The CRC is that of the range with 0xFF in the gap, as the
        /// image's build would compute it; the header's own CRC is one the build would give it.
        /// </summary>
        private static ApplianceImage MakeImage(uint start = 0x1000, Endian endian = Endian.Little, ushort? crc = null, ushort headerCrc = 0x5AC3)
        {
            var low = Enumerable.Range(0, 100).Select(i => (byte)i).ToArray();
            var high = Enumerable.Range(0, 30).Select(i => (byte)(0xA0 + i)).ToArray();
            var laidOut = low.Concat(Enumerable.Repeat((byte)0xFF, 0x100 - low.Length)).Concat(high).ToList();
            var header = new ApplianceImage.ImageHeader(1, headerCrc, crc ?? SimulatedBoard.Crc16(laidOut), start, (uint)laidOut.Count, endian);
            return new ApplianceImage(header, new[]
            {
                new ApplianceImage.Section(start, low),
                new ApplianceImage.Section(start + 0x100, high),
            });
        }

        [Fact]
        public void DownloadImage_ProgramsTheImageThenFindsItPresentUnlessForced()
        {
            var bootloader = new Bootloader(BoardAddress, new SimulatedBoard(BoardAddress));
            var image = MakeImage();

            Assert.Equal(Constants.DownloadStatus.ImageDownloadedSuccessfully, bootloader.DownloadImage(image, false, changeModeDelay: Delay));
            Assert.Equal(Constants.DownloadStatus.ImagePresent, bootloader.DownloadImage(image, false, changeModeDelay: Delay));
            Assert.False(bootloader.CheckExistingImage(MakeImage(headerCrc: 0x1234).Header));
            Assert.Equal(Constants.DownloadStatus.ImageDownloadedSuccessfully, bootloader.DownloadImage(image, true, changeModeDelay: Delay));
        }

        [Fact]
        public void DownloadImageAsync_RaisesProgressInOrderThenDownload()
        {
            var bootloader = new Bootloader(BoardAddress, new SimulatedBoard(BoardAddress));
            var percentages = new List<int>();
            var status = (Constants.DownloadStatus?)null;
            var done = new ManualResetEventSlim();
            bootloader.Progress += (sender, e) => percentages.Add(e.Percentage);
            bootloader.Download += (sender, e) =>
            {
                status = e.Status;
                done.Set();
            };

            bootloader.DownloadImageAsync(MakeImage(), false, changeModeDelay: Delay);

            Assert.True(done.Wait(10000));
            Assert.Equal(Constants.DownloadStatus.ImageDownloadedSuccessfully, status);
            Assert.Equal(0, percentages.First());
            Assert.Equal(100, percentages.Last());
            Assert.Equal(percentages.OrderBy(p => p), percentages);
        }

        [Fact]
        public void DownloadImage_ReportsWhatStopsIt()
        {
            var bootloader = new Bootloader(BoardAddress, new SimulatedBoard(BoardAddress));

            Assert.Throws<ArgumentNullException>(() => bootloader.DownloadImage(null, false, changeModeDelay: Delay));
            Assert.Equal(Constants.DownloadStatus.BoardNotFound,
                new Bootloader(0x24, new SimulatedBoard(BoardAddress)).DownloadImage(MakeImage(), false, changeModeDelay: Delay));
            Assert.Equal(Constants.DownloadStatus.CrcFailed, bootloader.DownloadImage(MakeImage(crc: 0x1234), false, changeModeDelay: Delay));
            Assert.Equal(Constants.DownloadStatus.ImageRejected, bootloader.DownloadImage(MakeImage(start: 0xFF80), false, changeModeDelay: Delay));
        }

        [Fact]
        public void DownloadImage_WorksWithABigEndianBoardAndHeader()
        {
            var bootloader = new Bootloader(BoardAddress, new SimulatedBoard(BoardAddress, Endian.Big));
            var image = MakeImage(endian: Endian.Big);

            Assert.Equal(Constants.DownloadStatus.ImageDownloadedSuccessfully, bootloader.DownloadImage(image, false, changeModeDelay: Delay));
            Assert.Equal(Constants.DownloadStatus.ImagePresent, bootloader.DownloadImage(image, false, changeModeDelay: Delay));
        }

        [Fact]
        public void Modes_OnlyTheBootloaderAnswersTheVersion()
        {
            var bootloader = new Bootloader(BoardAddress, new SimulatedBoard(BoardAddress));
            Assert.True(bootloader.EnterBootloaderMode());
            Assert.NotEmpty(bootloader.GetSoftwareVersion());

            Assert.True(bootloader.ExitBootloaderMode());
            Assert.Empty(bootloader.GetSoftwareVersion());

            Assert.True(bootloader.ToggleMode(Constants.BoardMode.Bootloader, true));
            Assert.Equal(new byte[] { Constants.Command.Secondary.RequestVersion, 0x01, 0x00, 0x02 }, bootloader.GetSoftwareVersion());
        }

        [Fact]
        public void ParametricData_ReadsBackWhatWasWritten()
        {
            var bootloader = new Bootloader(BoardAddress, new SimulatedBoard(BoardAddress));
            bootloader.EnterBootloaderMode();
            var serial = new List<byte> { 0x53, 0x4E, 0x30, 0x31, 0x32 };

            Assert.Equal((byte)Constants.Parametric.WriteResponse.Success, bootloader.WriteParametricData(Constants.Parametric.ItemIDs.BoardSerial, serial));
            Assert.Equal(serial, bootloader.ReadParametricData(Constants.Parametric.ItemIDs.BoardSerial));
            Assert.Empty(bootloader.ReadParametricData(Constants.Parametric.ItemIDs.UnitSerial));
        }

        [Fact]
        public void Steps_OutOfOrderGiveTheBoardsResult()
        {
            var bootloader = new Bootloader(BoardAddress, new SimulatedBoard(BoardAddress));
            bootloader.EnterBootloaderMode();
            var word = new List<byte> { 1, 2, 3, 4 };

            Assert.Equal(Constants.ResultCode.HeaderNotLoaded, bootloader.WriteFlash(0x1000, word));
            Assert.Equal(Constants.ResultCode.Success, bootloader.SendHeader(MakeImage().Header));
            Assert.False(bootloader.EraseFlash());
            Assert.True(bootloader.ToggleWriteToFlash(Constants.FlashState.Enable));
            Assert.Equal(Constants.ResultCode.InvalidAlignment, bootloader.WriteFlash(0x1002, word));
        }
    }
}
