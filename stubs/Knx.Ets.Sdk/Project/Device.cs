// Stands in for the ETS project's device: its data (parameters, binary data, property values) lives in memory.
namespace Knx.Ets.Sdk.Project
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using Knx.Ets.Sdk.Product;

    public class Device
    {
        public Device(string name, Project root, ApplicationProgram applicationProgram)
        {
            Name = name;
            Root = root;
            ApplicationProgram = applicationProgram;
            BinaryDatas = new BinaryDataCollection();
            ParameterInstanceRefs = new List<ParameterInstanceRef>();
            ComObjectInstanceRefs = new List<ComObjectInstanceRef>();
            PropertyValues = new Dictionary<int, byte[]>();
        }

        public string Name { get; private set; }

        public Project Root { get; private set; }

        public ApplicationProgram ApplicationProgram { get; private set; }

        public BinaryDataCollection BinaryDatas { get; private set; }

        public IList<ParameterInstanceRef> ParameterInstanceRefs { get; private set; }

        /// <summary>
        /// The com objects of the device's application program, one for each number and size.
        /// </summary>
        public IList<ComObjectInstanceRef> ComObjectInstanceRefs { get; private set; }

        /// <summary>
        /// False tells ETS that the parameters must be loaded into the device again.
        /// </summary>
        public bool ParametersLoaded { get; set; }

        /// <summary>
        /// The interface object properties of the device itself, as a device management reads and writes them.
        /// </summary>
        internal Dictionary<int, byte[]> PropertyValues { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class BinaryData
    {
        public BinaryData(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public byte[] Data { get; set; }
    }

    public class BinaryDataCollection : Collection<BinaryData>
    {
        public BinaryData Add(string name)
        {
            var binaryData = new BinaryData(name);
            Add(binaryData);
            return binaryData;
        }
    }

    public class ParameterInstanceRef
    {
        public ParameterInstanceRef(ParameterRef parameterRef, object value)
        {
            ParameterRef = parameterRef;
            Value = value;
        }

        public ParameterRef ParameterRef { get; private set; }

        public object Value { get; set; }
    }

    public class ParameterRef
    {
        public ParameterRef(string tag)
        {
            Tag = tag;
        }

        public string Tag { get; private set; }
    }
}
