/*
 * Wraps the datapoint types of the KNX master data in IDatapointType and IDatapointSubtype
 * adapters. All of them are built once, in the constructor. Each main type wraps its subtypes
 * while it is being constructed and hands itself to each one, so a subtype can read its main
 * type's number. Names are derived rather than stored: "DPT-<main>" for a main type and
 * "DPST-<main>-<sub>" for a subtype.
 */
using System.Collections.Generic;
using System.Linq;
using Knx.Ets.Sdk.MasterData;

namespace Dravevio.LogicController.Gui.Plugin
{
    /// <summary>
    /// The datapoint main types and subtypes of the KNX master data that ETS holds for the project.
    /// </summary>
    public class DatapointTypeProvider : IDatapointProvider
    {
        private readonly List<IDatapointType> _all;

        public DatapointTypeProvider(KnxMasterData masterData)
        {
            // ToList takes a snapshot, so All returns the same wrapper instances on every call and
            // does not see later changes to masterData.DatapointTypes.
            _all = masterData.DatapointTypes.Select(type => (IDatapointType)new MainType(type)).ToList();
        }

        public IEnumerable<IDatapointType> All()
        {
            return _all;
        }

        private class MainType : IDatapointType
        {
            private readonly DatapointType _type;
            private readonly List<IDatapointSubtype> _subtypes;

            public MainType(DatapointType type)
            {
                _type = type;
                // Passes this before the constructor has finished; Subtype only stores the
                // reference and reads MainType.Number later, when Name is asked for.
                _subtypes = type.Subtypes.Select(subtype => (IDatapointSubtype)new Subtype(this, subtype)).ToList();
            }

            public string Name
            {
                // For example, main type number 9 gives "DPT-9".
                get { return string.Format("DPT-{0}", Number); }
            }

            public string Text
            {
                get { return _type.Text; }
            }

            public IEnumerable<IDatapointSubtype> Subtypes
            {
                get { return _subtypes; }
            }

            public IDatapointSubtype GetSubType(uint number)
            {
                // Returns null if no subtype has that number; if several do, the first in
                // master-data order wins.
                return _subtypes.FirstOrDefault(subtype => subtype.Number == number);
            }

            public uint Number
            {
                get { return _type.Number; }
            }
        }

        private class Subtype : IDatapointSubtype
        {
            private readonly DatapointSubtype _subtype;

            public Subtype(IDatapointType mainType, DatapointSubtype subtype)
            {
                MainType = mainType;
                _subtype = subtype;
            }

            public string Name
            {
                // For example, subtype 1 of main type 9 gives "DPST-9-1".
                get { return string.Format("DPST-{0}-{1}", MainType.Number, Number); }
            }

            public string Text
            {
                get { return _subtype.Text; }
            }

            public uint Number
            {
                get { return _subtype.Number; }
            }

            public IDatapointType MainType { get; private set; }

            /// <summary>
            /// Lets a list or combo box that shows subtypes display them by their DPST name.
            /// </summary>
            public override string ToString()
            {
                return Name;
            }
        }
    }
}
