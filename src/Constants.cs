/*
 * Byte codes and enums for a board bootloader protocol, used by the Bootloader class. Every
 * request it sends carries the Primary command byte with a Secondary code as the first data byte,
 * and ExecuteRead only accepts replies whose data starts with that same code. Replies are then
 * read against ResultCode, EraseCode, ImageStatus or WriteResponse.
 */
using static System.Enum;

namespace Programming
{
    public static class Constants
    {
        public enum BoardMode { Bootloader, Application }

        public static class Command
        {
            public const byte Primary = 0xDD;
            public static class Secondary
            {
                public const byte RequestVersion = 0x01;
                public const byte ReadParametric = 0x03;
                public const byte WriteParametric = 0x04;
                public const byte RequestGeaConfig = 0x05;
                public const byte GoToBootloader = 0x07;
                public const byte RequestImageStatusAndHeader = 0x08;
                public const byte SendHeader = 0x09;
                public const byte EraseFlash = 0x0A;
                public const byte WriteFlash = 0x0B;
                public const byte ReadMemory = 0x0C;
                public const byte HeartBeat = 0x0D;
                public const byte EnableFlashWrite = 0x10;
                public const byte RequestRoutingTable = 0x11;
                /// <summary>
                /// ExitBootloaderMode sends a delay byte right after this code.
                /// </summary>
                public const byte Reset = 0xF4;
            }
        }

        public static class Parametric
        {
            public static class ItemIDs
            {
                public const byte ParameterInfo = 0x00;
                public const byte BoardSku = 0x01;
                public const byte BoardSerial = 0x02;
                public const byte UnitSku = 0x03;
                public const byte UnitSerial = 0x04;
            }

            /// <summary>
            /// ReadParametricData stops with no data when the reply's byte at index 2 equals
            /// Success (0). WriteParametricData returns Failure when no reply of at least two bytes
            /// arrives.
            /// </summary>
            public enum WriteResponse : byte
            {
                InvalidImage = 1,
                Success = 0,
                MemoryNotBlank = 2,
                InsufficientSpace = 3,
                Failure = 4
            }
        }

        /// <summary>
        /// Invalid is 0 and Valid is 1. CheckExistingImage requires the byte at index 2 of the
        /// status reply to equal Valid.
        /// </summary>
        public enum ImageStatus : byte { Invalid, Valid }

        public static class ResultCode
        {
            /// <summary>
            /// SendHeader and WriteFlash return the device's result byte as is, or NoResponse
            /// (0xFF) once every try goes unanswered.
            /// </summary>
            public const byte Success = 0x00,
                              Error = 0x01,
                              InvalidAlignment = 0x02,
                              InvalidWriteLength = 0x03,
                              InvalidHardwareCode = 0x04,
                              InvalidSoftwareCode = 0x05,
                              ProgramAddressInvalid = 0x06,
                              HeadAddressRangeMismatch = 0x07,
                              FailedToErase = 0x08,
                              FailedToWrite = 0x09,
                              InvalidBlockNumber = 0x0A,
                              CrcFailure = 0x0B,
                              HeaderNotLoaded = 0x0C,
                              FlashProgramNotEnoughRam = 0x0D,
                              FlashSequenceError = 0x0E,
                              FlashSequenceWriteFailed = 0x0F,
                              NoResponse = 0xFF;
        }

        /// <summary>
        /// Success is 1 here, unlike ResultCode. On InProgress, EraseFlash waits (next byte +
        /// waitBuffer) seconds; for example, 4 + 3 gives 7000 ms.
        /// </summary>
        public enum EraseCode : byte
        {
            Failure     = 0x00,
            Success     = 0x01,
            InProgress  = 0x02
        }

        public enum DownloadStatus
        {
            ImageRejected,
            BoardNotFound,
            UnableToGetGeaConfiguration,
            WriteToFlashNotAllowed,
            ImageDownloadedSuccessfully,
            ImagePresent,
            WriteToFlashFailed,
            EraseFailed,
            CrcFailed
        }

        /// <summary>
        /// Sent as a byte after EnableFlashWrite. ToggleWriteToFlash succeeds only when reply byte
        /// 1 equals 1.
        /// </summary>
        public enum FlashState : byte
        {
            Disable,
            Enable
        }
    }
}
