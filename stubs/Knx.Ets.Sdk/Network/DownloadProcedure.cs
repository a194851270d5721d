// Stands in for the ETS SDK's download image: the load controls ETS runs and the memory/property segments it reads or writes.
namespace Knx.Ets.Sdk.Network
{
    using System.Collections.Generic;

    using Knx.Ets.Sdk.LoadControls;
    using Knx.Ets.Sdk.Product;

    public class DownloadProcedure
    {
        public DownloadProcedure(ApplicationProgram applicationProgram)
        {
            ApplicationProgram = applicationProgram;
            LoadControls = new List<LoadControl>();
            ImageSegments = new ImageSegments();
        }

        public ApplicationProgram ApplicationProgram { get; private set; }

        public IList<LoadControl> LoadControls { get; private set; }

        public ImageSegments ImageSegments { get; private set; }
    }

    public class ImageSegments : List<ImageSegment>
    {
    }

    public class ImageSegment
    {
        /// <summary>
        /// A segment that ETS fills with what it reads from <paramref name="resourceLocation"/>.
        /// </summary>
        public ImageSegment(ResourceLocation resourceLocation, uint length)
            : this(resourceLocation, new byte[length])
        {
        }

        public ImageSegment(ResourceLocation resourceLocation, byte[] data)
        {
            ResourceLocation = resourceLocation;
            Data = data;
        }

        public ResourceLocation ResourceLocation { get; private set; }

        public byte[] Data { get; set; }
    }

    public class ResourceLocation
    {
        public ResourceAddressSpace AddressSpace { get; set; }

        public byte InterfaceObjectRef { get; set; }

        public int Occurrence { get; set; }

        public byte PropertyId { get; set; }

        public int StartAddressOrOffset { get; set; }
    }

    public enum ResourceAddressSpace
    {
        SegmentMemory,
        KnxDeviceAddressSpace_0x3,
        KnxDeviceAddressSpace_0x4
    }
}
