/*
 * Adapts one point table entry from a binary image to the connection point interface. The entry's
 * datatype index is resolved through the DptMapper, and for the type name also through the
 * DatapointTypeManager.
 */
using System;
using Dravevio.LogicController.Download;
using Dravevio.LogicController.Persistence;

namespace Dravevio.LogicController.Persistence.Binary
{
    public class BinaryElementConnectionPointInfoProvider : IElementConnectionPointInfoProvider
    {
        private readonly PointTableEntry _entry;
        private readonly DptMapper _dptMapper;
        private readonly DatapointTypeManager _datapointTypeManager;

        public BinaryElementConnectionPointInfoProvider(PointTableEntry entry, DptMapper dptMapper, DatapointTypeManager datapointTypeManager)
        {
            _entry = entry;
            _dptMapper = dptMapper;
            _datapointTypeManager = datapointTypeManager;
            // The binary entry stores no identifier, so each provider instance gets a fresh Id.
            // Two providers built from the same entry get different Ids.
            Id = Circuitry.Id.New();
        }

        #region IElementConnectionPointInfoProvider implementation

        public Circuitry.Id Id { get; private set; }
        public bool IsVisible { get { return _entry.BitField.IsVisible; } }
        public bool IsInverted { get { return _entry.BitField.IsInverted; } }

        public Value Value
        {
            get
            {
                // With no stored value this returns null, and ElementCreator then leaves the
                // point's current value untouched.
                if (!_entry.BitField.HasValue)
                {
                    return null;
                }

                return Value.Create(_entry.Value, _dptMapper.Get(_entry.DptIndex));
            }
        }

        public string DataType { get { return _datapointTypeManager.GetFor(_dptMapper.Get(_entry.DptIndex)).ToString(); } }
        public int Index { get { return _entry.Index; } }

        #endregion
    }
}
