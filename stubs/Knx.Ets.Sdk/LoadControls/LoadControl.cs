// Stands in for the ETS SDK's load controls: the steps of a download procedure (KNX load procedure elements).
namespace Knx.Ets.Sdk.LoadControls
{
    public abstract class LoadControl
    {
    }

    public class Connect : LoadControl
    {
    }

    public class Disconnect : LoadControl
    {
    }

    /// <summary>
    /// Allocates a relative segment of <see cref="Size"/> bytes for the load state machine <see cref="LsmIndex"/>.
    /// </summary>
    public class RelSegment : LoadControl
    {
        public RelSegment(byte lsmIndex, uint size, byte mode, byte fill)
        {
            LsmIndex = lsmIndex;
            Size = size;
            Mode = mode;
            Fill = fill;
        }

        public byte LsmIndex { get; private set; }

        public uint Size { get; private set; }

        public byte Mode { get; private set; }

        public byte Fill { get; private set; }
    }

    /// <summary>
    /// Writes <see cref="Size"/> bytes at <see cref="Offset"/> into the relative segment of the object <see cref="ObjectIndex"/>.
    /// </summary>
    public class WriteRelMem : LoadControl
    {
        public WriteRelMem(byte objectIndex, int offset, uint size, bool verify)
        {
            ObjectIndex = objectIndex;
            Offset = offset;
            Size = size;
            Verify = verify;
        }

        public byte ObjectIndex { get; private set; }

        public int Offset { get; private set; }

        public uint Size { get; private set; }

        public bool Verify { get; private set; }
    }

    /// <summary>
    /// Reads the property <see cref="PropertyId"/> of the object <see cref="ObjectIndex"/> into the image.
    /// </summary>
    public class LoadImageProp : LoadControl
    {
        public LoadImageProp(byte objectIndex, byte propertyId)
        {
            ObjectIndex = objectIndex;
            PropertyId = propertyId;
        }

        public byte ObjectIndex { get; private set; }

        public byte PropertyId { get; private set; }
    }
}
