/*
 * Holds the variable-length length prefix codec together with the limits, file names, defaults and
 * engine version used across the controller. SevenBitEncodedLength writes a count seven bits per
 * byte, low bits first, with the high bit marking that another byte follows, and Get reverses it.
 * Statics sets its fields in declaration order and then derives CurrentEngineVersion from the
 * running assembly in its static constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Download;
using Dravevio.LogicController.Engine;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController
{
    public static class SevenBitEncodedLength
    {
        public static int Get(IBinaryReader reader)
        {
            uint length = 0;
            int shift = 0;
            byte part;
            do
            {
                part = reader.Read<byte>();
                // Example: bytes 0xAC, 0x02 give 0x2C = 44, then 2 shifted by 7 = 256, so 300; the
                // loop stops at the first byte whose high bit is clear.
                length = length | ((part & 0x7fu) << shift);
                shift += 7;
            }
            while ((part & 0x80) == 0x80);
            return (int)length;
        }

        public static byte[] Make(byte[] valueData)
        {
            // Encodes only the array's length, not its contents.
            return Make(valueData.Length);
        }

        public static byte[] Make(int length)
        {
            List<byte> bytes = new List<byte>();
            uint num = (uint)length;
            // Example: 300 first emits (300 | 0x80) truncated to 0xAC, then 300 >> 7 = 2 is below
            // 0x80 and is written as the last byte 0x02. A negative length becomes a large uint
            // here and takes five bytes.
            while (num >= 0x80)
            {
                bytes.Add((byte)(num | 0x80));
                num = num >> 7;
            }
            bytes.Add((byte)num);
            return bytes.ToArray();
        }
    }

    /// <summary>
    /// Holds static properties about device limitations.
    /// </summary>
    public static class Statics
    {
        public static readonly ushort RealTimeDataPort = 2403;
        public static readonly ushort EngineObjectType = 0xd000;
        public static readonly byte EngineObjectInstance = 1;
        public static readonly Int32 SupportedComObjects = 500;
        public static readonly Int32 SupportedElements = 5000;
        public static readonly Int32 SupportedWorksheetElements = 500;
        public static readonly Int32 SupportedWebObjects = 60;

        /// <summary>
        /// The maximum supported size of the program image in bytes.
        /// </summary>
        public static readonly uint MaxDownloadImageSize = 307200;

        /// <summary>
        /// legacy formats
        /// </summary>
        public static readonly string EngineLayoutFilename = "layout";   
        public static readonly string EngineLoadStateFilename = "loadstate";
        public static readonly string EngineCycleTimeFilename = "cycletime";

        /// <summary>
        /// current format
        /// </summary>
        public static readonly uint CurrentLayoutVersion = 2;
        public static readonly uint LegacyLayoutVersion = 1;

        public static readonly string EnginePersistenceFile = "persistence_data";   

        public static readonly UInt16 MinEngineDelay = 200;
        public static readonly UInt16 MaxEngineDelay = 65535;
        /// <summary>
        /// Static fields initialize in textual order, so each default that copies another field
        /// relies on that field being declared above it.
        /// </summary>
        public static readonly UInt16 DefaultEngineDelay = MinEngineDelay;
        public static readonly bool UsePersistedDataDefault = true;
        public static readonly uint InOperationTimeDefault = 3600;

        public static readonly uint WaitTimeForSendingMin = 0;
        public static readonly uint WaitTimeForSendingMax = 255;
        public static readonly uint WaitTimeForSendingDefault = WaitTimeForSendingMin;
        public static readonly uint MinimumTimeBetweenTelegramsMin = 0;
        public static readonly uint MinimumTimeBetweenTelegramsMax = 2000;
        public static readonly uint MinimumTimeBetweenTelegramsDefault = MinimumTimeBetweenTelegramsMin;
        public static readonly InOperationValue InOperationValueDefault = InOperationValue.NotSending;

        static Statics()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            System.Version ver;

            // An assembly built with major version 0 is reported as engine version 1.0; otherwise
            // only major and minor are kept.
            if (version.Major == 0)
            {
                ver = new Version(1, 0);
            }
            else
            {
                ver = new Version(version.Major, version.Minor);
            }
            CurrentEngineVersion = ver;
           }

        public static Version CurrentEngineVersion { get; set; }
        /// <summary>
        /// Packs the version into one ushort with Major in the high byte and Minor in the low byte,
        /// so 2.3 gives 0x0203 = 515. A Major above 255 loses its upper bits in the cast.
        /// </summary>
        public static ushort CurrentEngineVersionUshort => (ushort)(CurrentEngineVersion.Major << 8 | CurrentEngineVersion.Minor & 255);
    }
}
