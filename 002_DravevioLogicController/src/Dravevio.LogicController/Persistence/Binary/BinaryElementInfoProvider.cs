/*
 * Reads one element table entry from the shared reader during construction and exposes it through
 * the element info interface, translating stored type, id and datatype indexes through the shared
 * mappers. Data the binary layout lacks comes back as fixed defaults: no template, empty name, no
 * content, no markers and an empty template mapping. Because construction consumes bytes, elements
 * must be built in stream order.
 */
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Download;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Persistence.Binary
{
    public class BinaryElementInfoProvider : IElementInfoProvider
    {
        private readonly ElementTypeMapper _elementTypeMapper;
        private readonly DptMapper _dptMapper;
        private readonly ElementIdMapper _idMapper;
        private readonly DatapointTypeManager _datapointTypeManager;
        private readonly uint? _version;
        private readonly ElementTableEntry _entry;

        public BinaryElementInfoProvider(
            IBinaryReader reader,
            ElementTypeMapper elementTypeMapper,
            DptMapper dptMapper,
            ElementIdMapper idMapper,
            DatapointTypeManager datapointTypeManager,
            ILogger logger,
            bool withInfoLogging,
            uint? version)
        {
            _elementTypeMapper = elementTypeMapper;
            _dptMapper = dptMapper;
            _idMapper = idMapper;
            _datapointTypeManager = datapointTypeManager;
            _version = version;
            _entry = ElementTableEntry.From(reader, elementTypeMapper, dptMapper, version);

            withInfoLogging.True(() => _entry.Dump(logger));
        }
        #region IElementInfoProvider implementation

        public string TypeName { get { return _elementTypeMapper.Get(_entry.TypeIndex).GetNameWithoutGenericAppendix(); } }
        public Id Id { get { return _idMapper.Get(_entry.IdIndex); } }
        public Id TemplateId { get { return null; } }
        public string Name { get { return string.Empty; } }

        public uint? ComObjectNumber
        {
            // Only external elements report a com object number, and null makes ElementCreator
            // skip com object linking.
            get { return _entry.IsExternal ? (uint?)_entry.CoNumber : null; }
        }

        public bool? ReadGroupAddress
        {
            // Null is returned for non-external elements and for layouts at or below the legacy
            // version. A null version also yields null, since a lifted comparison with null is
            // false.
            get { return _entry.IsExternal && _version > Statics.LegacyLayoutVersion ?  _entry.ReadGroupAddress : (bool?)null; }
        }

        public uint? SubtypeNumber
        {
            // uint.MaxValue acts as a no-subtype marker. A web element storing 5 yields 5, while
            // one storing uint.MaxValue yields null, as does any non-web element.
            get { return !_entry.IsWebElement || _entry.SubtypeNumber == uint.MaxValue ? (uint?)null : _entry.SubtypeNumber; }
        }

        public byte[] Content
        {
            get { return null; }
        }

        public Datatype DataType
        {
            get
            {
                return !_entry.IsWithDataType ? Datatype.Any : _dptMapper.Get(_entry.DptIndex);
            }
        }

        public IEnumerable<Id> MarkerIds
        {
            get
            {
                return Enumerable.Empty<Id>();
            }
        }

        public IEnumerable<IElementConnectionPointInfoProvider> Ins
        {
            get
            {
                // Every enumeration builds new providers, each with a new Id, so enumerating Ins
                // twice gives different Ids for the same point.
                return (from entry in _entry.Ins
                        select new BinaryElementConnectionPointInfoProvider(entry, _dptMapper, _datapointTypeManager));
            }
        }

        public IEnumerable<IElementConnectionPointInfoProvider> Outs
        {
            get
            {
                return (from entry in _entry.Outs
                        select new BinaryElementConnectionPointInfoProvider(entry, _dptMapper, _datapointTypeManager));
            }
        }

        public IEnumerable<IElementParameterInfoProvider> Parameters { get { return (from entry in _entry.Parameters select new BinaryElementParameterInfoProvider(entry)); } }
        public Dictionary<Id, Id> TemplateIdMappings { get { return new Dictionary<Id, Id>(0); } }
        #endregion
    }
}
