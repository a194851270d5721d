/*
 * Builds the in-memory set of communication objects: for each number from 1 to the count, one
 * object per size in BitSize.All. Each object keeps its value, name, datapoint type and flags
 * locally. Only SendNewValue and TriggerRequestValue reach outside, by enqueuing data on the
 * optional queue; without a queue they change only local state. Deactivating an object resets its
 * name and subtype so it can be handed out again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Extensions;
using System.Collections;
using Dravevio.LogicController.Pipes;
using Dravevio.LogicController.ValueConverter;

namespace Dravevio.LogicController
{
    public class ComObjectSourceProvider : IComObjectSourceProvider
    {
        private readonly List<IComObject> _comObjects = new List<IComObject>();

        /// <param name="queue">On the device: where sent values and value read requests go to the KNX stack</param>
        public ComObjectSourceProvider(int count = -1, PipeDataQueue queue = null)
        {
            // A negative count, including the default -1, falls back to
            // Statics.SupportedComObjects; 0 creates no objects.
            count = count < 0 ? Statics.SupportedComObjects : count;
            MaxCount = count;

            // If BitSize.All held three sizes, count 2 would add six objects: three numbered 1
            // with default name "Object 1", then three numbered 2.
            Enumerable.Range(1, count).Foreach(
                number => BitSize.All.Foreach(
                    size =>
                    {
                        _comObjects.Add(new ComObject((uint) number, size, string.Format("Object {0}", number), queue));
                    }
                    )
                );
        }

        public IEnumerable<IComObject> All()
        {
            return _comObjects;
        }

        public IEnumerable<IComObject> Active()
        {
            return _comObjects.Where(comObject => comObject.IsActive);
        }

        public void CommitChanges()
        {
        }

        /// <summary>
        /// Holds the resolved count, after the fallback for negative input.
        /// </summary>
        public int MaxCount { get; private set; }

        private class ComObject : IComObject
        {
            private readonly uint _number;
            private readonly int _bitSize;
            private readonly string _defaultName;
            private string _name;
            private bool _isActive;
            private Value _value;
            private readonly PipeDataQueue _queue;
            /// <summary>
            /// Shared by all objects; SendNewValue picks a converter from it per data type.
            /// </summary>
            private static readonly KnxValueConverterFactory s_converters = new KnxValueConverterFactory();

            public ComObject(uint number, int bitSize, string defaultName, PipeDataQueue queue)
            {
                _queue = queue;
                _number = number;
                _bitSize = bitSize;
                _defaultName = defaultName;
                // Set to -1 here; nothing else in this class changes it.
                DptFault = -1;
            }

            public int SizeInBit
            {
                get { return _bitSize; }
            }

            public uint Number
            {
                get { return _number; }
            }

            public IDatapointType DatapointType { get; set; }

            public IDatapointSubtype DatapointSubtype { get; set; }

            public Value Value
            {
                get { return _value; }
            }

            public IDatapointTypeFault DatapointTypeFault
            {
                get { return null; }
            }

            public string Name
            {
                // Stays null until assigned or until the object is deactivated, since the
                // constructor only stores the default name.
                get { return _name; }
                set
                {
                    _name = value;
                }
            }

            public IEnumerable<IGroupAddress> GroupAddresses { get { return Enumerable.Empty<IGroupAddress>(); } }

            public void CommitChanges()
            {
            }

            public bool IsActive
            {
                get { return _isActive; }
                // Setting false, even when already inactive, restores the default name and clears
                // the subtype but keeps DatapointType; setting true changes nothing else.
                set
                {
                    _isActive = value;
                    if (!IsActive)
                    {
                        _name = _defaultName;
                        DatapointSubtype = null;
                    }
                }
            }

            public bool ReadOnInitFlag { get; set; }

            public void SendNewValue(Value value)
            {
                // The value is stored first. When a queue exists, the value is enqueued as KNX
                // bytes from the converter for the current DatapointType, under the number cast to
                // ushort.
                _value = value;
                If.NotNull(_queue, () => _queue.Enqueue(new ComObjectData { ComObjectNumber = (ushort)_number, Data = s_converters.GetFor(DatapointType.AsDataType()).ToKnx(value) }));
            }

            public bool NewValuePopulated { get; set; }

            public int DptFault { get; private set; }

            /// <summary>
            /// Marks the value as newly arrived without enqueuing anything, unlike SendNewValue.
            /// </summary>
            public void PopulateNewValue(Value value)
            {
                NewValuePopulated = true;
                _value = value;
            }

            /// <summary>
            /// Sets the value without setting NewValuePopulated and without enqueuing.
            /// </summary>
            public void RestoreValue(Value value)
            {
                _value = value;
            }

            /// <summary>
            /// Requests the current value by enqueuing a request; without a queue nothing happens.
            /// </summary>
            public void TriggerRequestValue()
            {
                If.NotNull(_queue, () => _queue.Enqueue(new RequestValueData { ComObjectNumber = (ushort)_number }));
            }

            /// <summary>
            /// An unmatched subtype number leaves DatapointSubtype null, and a null subtypeNumber
            /// keeps the previous subtype.
            /// </summary>
            public void InitDatapointType(IDatapointType datapointType, uint? subtypeNumber, bool fromLoader = false)
            {
                DatapointType = datapointType;

                if (subtypeNumber.HasValue)
                {
                    DatapointSubtype = datapointType.Subtypes.FirstOrDefault(subtype => subtype.Number == subtypeNumber.Value);
                }
            }

            /// <summary>
            /// Captures the number and the subtype number, which is null when no subtype is set, in
            /// the same nullable form that InitDatapointType takes.
            /// </summary>
            public ComObjectInitInfo GetRestoreInfo()
            {
                return new ComObjectInitInfo
                       {
                           Number = Number,
                           SubTypeNumber = DatapointSubtype == null ? (uint?) null : DatapointSubtype.Number
                       };
            }


            public bool WriteFlag { get; set; }

            public bool TransmitFlag { get; set; }

            public bool CommunicationFlag { get; set; }

            public bool ReadFlag { get; set; }

            public bool UpdateFlag { get; set; }
        }
    }
}
