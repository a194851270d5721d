// Stands in for the KNX master data ETS holds for a project: the datapoint main types and their subtypes.
namespace Knx.Ets.Sdk.MasterData
{
    using System.Collections.Generic;

    public class KnxMasterData
    {
        public KnxMasterData()
        {
            DatapointTypes = new List<DatapointType>();
        }

        public IList<DatapointType> DatapointTypes { get; private set; }
    }

    public class DatapointType
    {
        public DatapointType(uint number, string text)
        {
            Number = number;
            Text = text;
            Subtypes = new List<DatapointSubtype>();
        }

        public uint Number { get; private set; }

        public string Text { get; private set; }

        public IList<DatapointSubtype> Subtypes { get; private set; }
    }

    public class DatapointSubtype
    {
        public DatapointSubtype(DatapointType parent, uint number, string text)
        {
            Parent = parent;
            Number = number;
            Text = text;
        }

        public DatapointType Parent { get; private set; }

        public uint Number { get; private set; }

        public string Text { get; private set; }
    }
}
