using Programming;
using Stubs;
using System;
using System.Linq;
using System.Threading;

// Programs a two-section image into the stand-in board at address 0x23, then again.
var board = new SimulatedBoard(0x23);
var bootloader = new Bootloader(0x23, board);

var low = Enumerable.Range(0, 100).Select(i => (byte)i).ToArray();
var high = Enumerable.Range(0, 30).Select(i => (byte)(0xA0 + i)).ToArray();
// The image's build computes its CRC over the whole range, gaps holding the erased value 0xFF,
// and gives the header its own CRC.
var laidOut = low.Concat(Enumerable.Repeat((byte)0xFF, 0x100 - low.Length)).Concat(high).ToArray();
var header = new ApplianceImage.ImageHeader(1, 0x5AC3, SimulatedBoard.Crc16(laidOut), 0x1000, (uint)laidOut.Length, Utilities.Constants.Endian.Little);
var image = new ApplianceImage(header, new[]
{
    new ApplianceImage.Section(0x1000, low),
    new ApplianceImage.Section(0x1100, high),
});

var done = new ManualResetEventSlim();
bootloader.Progress += (sender, e) => Console.WriteLine($"{e.Percentage}%");
bootloader.Download += (sender, e) =>
{
    Console.WriteLine(e.Status);
    done.Set();
};
bootloader.DownloadImageAsync(image, false, changeModeDelay: 100);
done.Wait();

Console.WriteLine(bootloader.DownloadImage(image, false, changeModeDelay: 100));
