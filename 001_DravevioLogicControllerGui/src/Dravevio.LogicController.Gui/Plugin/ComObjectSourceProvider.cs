/*
 * Wraps each com object instance of an ETS device in an IComObject that copies its name, active
 * state and flags when it is created. Edits change only the copies and reach the device when
 * CommitChanges writes them all back. Data point types and values stay in the wrapper: sending a
 * value and requesting one do nothing, and a populated or restored value is only stored.
 */
using System.Collections.Generic;
using System.Linq;
using Knx.Ets.Sdk.Project;

namespace Dravevio.LogicController.Gui.Plugin
{
    /// <summary>
    /// The com objects of the ETS device: the logic's names, flags and use are kept here and handed to ETS on
    /// <see cref="CommitChanges"/>; values live in memory (simulation).
    /// </summary>
    public class ComObjectSourceProvider : IComObjectSourceProvider
    {
        private readonly List<IComObject> _comObjects;

        public ComObjectSourceProvider(Device device)
        {
            _comObjects = device.ComObjectInstanceRefs.Select(co => (IComObject)new ComObject(co)).ToList();
            // Counts distinct numbers, so instance refs that share a number count once. Example:
            // refs numbered 0, 1, 1 and 2 give 3.
            MaxCount = _comObjects.Select(co => co.Number).Distinct().Count();
        }

        public IEnumerable<IComObject> All()
        {
            return _comObjects;
        }

        public void CommitChanges()
        {
            // Writes every wrapper back to its device object; with no com objects nothing happens.
            _comObjects.ForEach(co => co.CommitChanges());
        }

        public int MaxCount { get; private set; }

        private class ComObject : IComObject
        {
            private readonly ComObjectInstanceRef _comObject;
            /// <summary>
            /// Unset until PopulateNewValue or RestoreValue stores a value.
            /// </summary>
            private Value _value;

            public ComObject(ComObjectInstanceRef comObject)
            {
                _comObject = comObject;
                Name = comObject.Text;
                IsActive = comObject.IsActive;
                ReadOnInitFlag = comObject.ReadOnInitFlag;
                WriteFlag = comObject.WriteFlag;
                TransmitFlag = comObject.TransmitFlag;
                CommunicationFlag = comObject.CommunicationFlag;
                ReadFlag = comObject.ReadFlag;
                UpdateFlag = comObject.UpdateFlag;
            }

            public int SizeInBit
            {
                // Read from the device object on each access and not cached.
                get { return _comObject.ObjectSize.SizeInBit(); }
            }

            public uint Number
            {
                get { return _comObject.Number; }
            }

            public IDatapointType DatapointType { get; set; }

            public IDatapointSubtype DatapointSubtype { get; set; }

            public Value Value
            {
                get { return _value; }
            }

            public IDatapointTypeFault DatapointTypeFault
            {
                // Null while no data point type is set; otherwise it is evaluated anew on each
                // read against the device's com object.
                get { return DatapointType == null ? null : EtsDatapointCheck.Evaluate(_comObject, DatapointType, DatapointSubtype); }
            }

            public string Name { get; set; }

            // the first group address of a com object is the one it sends to
            public IEnumerable<IGroupAddress> GroupAddresses
            {
                // The third argument is true only for index 0, and the address wrappers are
                // rebuilt on each read.
                get { return _comObject.GroupAddresses.Select((address, index) => new GroupAddress(address.Name, address.ToStyleDependentString(), index == 0)); }
            }

            public void CommitChanges()
            {
                // Writes back every field the constructor read, so adding a field means changing
                // both places.
                _comObject.Text = Name;
                _comObject.IsActive = IsActive;
                _comObject.ReadOnInitFlag = ReadOnInitFlag;
                _comObject.WriteFlag = WriteFlag;
                _comObject.TransmitFlag = TransmitFlag;
                _comObject.CommunicationFlag = CommunicationFlag;
                _comObject.ReadFlag = ReadFlag;
                _comObject.UpdateFlag = UpdateFlag;
            }

            public bool IsActive { get; set; }

            public void SendNewValue(Value value)
            {
            }

            public bool NewValuePopulated { get; set; }

            public void PopulateNewValue(Value value)
            {
                // Sets the flag, unlike RestoreValue, which stores the value without marking it as
                // new.
                NewValuePopulated = true;
                _value = value;
            }

            public void RestoreValue(Value value)
            {
                _value = value;
            }

            public void TriggerRequestValue()
            {
            }

            public void InitDatapointType(IDatapointType datapointType, uint? subtypeNumber, bool fromLoader = false)
            {
                DatapointType = datapointType;
                // With no subtype number, DatapointSubtype is left as it was.
                if (subtypeNumber.HasValue)
                {
                    DatapointSubtype = datapointType.GetSubType(subtypeNumber.Value);
                }
            }

            public ComObjectInitInfo GetRestoreInfo()
            {
                // Only the number and the subtype number are kept; the type and the value are not.
                // Example: a subtype numbered 5 gives SubTypeNumber 5, and no subtype gives null.
                return new ComObjectInitInfo
                       {
                           Number = Number,
                           SubTypeNumber = DatapointSubtype == null ? (uint?) null : DatapointSubtype.Number
                       };
            }

            public bool ReadOnInitFlag { get; set; }

            public bool WriteFlag { get; set; }

            public bool TransmitFlag { get; set; }

            public bool CommunicationFlag { get; set; }

            public bool ReadFlag { get; set; }

            public bool UpdateFlag { get; set; }
        }
    }
}
