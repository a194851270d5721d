using System.IO;

using Knx.Ets.Sdk.Project;

namespace Dravevio.LogicController.Gui.Plugin
{
    /// <summary>
    /// Collects what is written and hands it to the device's binary data when closed.
    /// </summary>
    public class DeviceBinaryDataWriteStream : MemoryStream
    {
        private readonly BinaryData _binaryData;

        public DeviceBinaryDataWriteStream(BinaryData binaryData)
        {
            _binaryData = binaryData;
        }

        /// <summary>
        /// The device data is replaced only on an explicit Dispose, and it gets everything written
        /// up to then.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _binaryData.Data = ToArray();
            }

            base.Dispose(disposing);
        }
    }
}
