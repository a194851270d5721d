/*
 * Holds one element's record in the element table. It is built either from a live element, using
 * mappers that turn its type, Id and datatype into indices, or read back from a binary reader.
 * Write emits the fields in the order the reader consumes them. The element type decides which
 * optional fields exist: datatype index for IWithDatatype, com object number for IExternalElement,
 * subtype for IWebElement. The read-on-init flag is present only when the given version is above
 * Statics.LegacyLayoutVersion. Input points, output points and parameters follow, each list
 * preceded by a one-byte count.
 */
namespace Dravevio.LogicController.Download
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dravevio.LogicController.Circuitry;
    using Dravevio.LogicController.Extensions;

    public class ElementTableEntry
    {
        private ushort _typeIndex;
        private ushort _idIndex;
        private ushort _coNumber;
        private byte _dptIndex;
        /// <summary>
        /// Set only for web elements. It stays null otherwise, and Write skips it then.
        /// </summary>
        private uint? _subtypeNumber;
        private bool _isWithDataType;
        private bool _isExternal;
        private bool _isWeb;
        private List<PointTableEntry> _ins;
        private List<PointTableEntry> _outs;
        private List<ParameterTableEntry> _parameters;
        /// <summary>
        /// Null when no version was given or the version is at or below the legacy layout. Write
        /// omits the byte in that case, and the reader does not read it.
        /// </summary>
        private bool? _readGroupAddress;

        public bool? ReadGroupAddress { get { return _readGroupAddress; } }
        public ushort TypeIndex { get { return _typeIndex; } }
        public ushort IdIndex { get { return _idIndex; } }
        public ushort CoNumber { get { return _coNumber; } }
        public byte DptIndex { get { return _dptIndex; } }
        public bool IsWithDataType { get { return _isWithDataType; } }
        public bool IsExternal { get { return _isExternal; } }
        public bool IsWebElement { get { return _isWeb; } }
        public List<PointTableEntry> Ins { get { return _ins; } }
        public List<PointTableEntry> Outs { get { return _outs; } }
        public List<ParameterTableEntry> Parameters { get { return _parameters; } }

        public static ElementTableEntry From(IElement element,
                                             ElementTypeMapper elementTypeMapper,
                                             ElementIdMapper elementIdMapper,
                                             DptMapper dptMapper,
                                             uint? version)
        {
            var entry = new ElementTableEntry();
            // The index comes from the runtime type. The reading side must map it back to the same
            // type, or the optional-field flags will differ and later fields will be misread.
            entry._typeIndex = elementTypeMapper.Get(element.GetType());
            entry._idIndex = elementIdMapper.Get(element.Id);
            entry._isWithDataType = element is IWithDatatype;
            entry._isExternal = element is IExternalElement;
            entry._isWeb = element is IWebElement;
            
            if (entry._isWithDataType)
                entry._dptIndex = dptMapper.Get(((IWithDatatype)element).DataType);

            if (entry._isExternal)
            {
                // The com object number is cast to ushort, so only its low 16 bits are stored.
                entry._coNumber = (ushort)((IExternalElement)element).ComObject.Number;
                if (version.HasValue && version.Value > Statics.LegacyLayoutVersion)
                {
                    entry._readGroupAddress = ((IExternalElement)element).ComObject.ReadOnInitFlag;
                }
            }

            // A web element is read through IExternalElement. If the com object has no datapoint
            // subtype, uint.MaxValue is stored.
            if (entry._isWeb)
                entry._subtypeNumber = (uint?)(((IExternalElement) element).ComObject.DatapointSubtype != null ? ((IExternalElement) element).ComObject.DatapointSubtype.Number : uint.MaxValue);

            // Inputs are kept if visible or if they carry a value; outputs are kept only if
            // visible. Point positions count every point, so stored indices can skip numbers. With
            // a hidden, valueless in A and a visible in B, only B is stored, with index 1.
            entry._ins = element.Ins
                                .Where(point => point.IsVisible || point.Value != null)
                                .Select(point => PointTableEntry.From(point, elementIdMapper, dptMapper, element.Context.DatapointTypeManager))
                                .ToList();
            entry._outs = element.Outs
                                 .Where(point => point.IsVisible)
                                 .Select(point => PointTableEntry.From(point, elementIdMapper, dptMapper, element.Context.DatapointTypeManager))
                                 .ToList();
            // Each parameter's index is its position in the full list, taken before filtering on
            // IsImportant. Kept entries therefore keep their original positions, for example 0 and
            // 2 when parameter 1 is dropped.
            var parameters = element.Parameters.ToList();
            entry._parameters = parameters
                .Select(p => ParameterTableEntry.From(p, parameters.IndexOf(p), element))
                .Where(tableEntry =>tableEntry.IsImportant)
                .ToList();

            return entry;
        }

        /// <summary>
        /// Nothing stored says which optional fields are present. They are inferred from the type
        /// mapped from the type index, and the version must match the writing side. The default
        /// null version never reads the read-on-init byte.
        /// </summary>
        public static ElementTableEntry From(IBinaryReader reader,
                                             ElementTypeMapper typeMapper,
                                             DptMapper dptMapper,
                                             uint? version = null)
        {
            var entry = new ElementTableEntry();
            entry._typeIndex = reader.Read<ushort>();
            entry._idIndex = reader.Read<ushort>();

            // The ID index is read before the optional fields because Write puts it second,
            // directly after the type index.
            var type = typeMapper.Get(entry._typeIndex);
            entry._isWithDataType = typeof(IWithDatatype).IsAssignableFrom(type);
            entry._isExternal = typeof(IExternalElement).IsAssignableFrom(type);
            entry._isWeb = typeof(IWebElement).IsAssignableFrom(type);
            if (entry._isWithDataType)
                entry._dptIndex = reader.Read<byte>();

            if (entry._isExternal)
            {
                entry._coNumber = reader.Read<ushort>();

                if (version.HasValue && version.Value > Statics.LegacyLayoutVersion)
                {
                    entry._readGroupAddress = reader.Read<bool>();
                }
            }

            if (entry._isWeb)
                entry._subtypeNumber = reader.Read<uint>();

            // Each count byte is read first. ToList forces all of that list's points to be read
            // before the next count byte, keeping the stream in order despite lazy Select.
            entry._ins = Enumerable.Range(0, reader.Read<byte>())
                                   .Select(_ => PointTableEntry.From(reader, dptMapper))
                                   .ToList();
            entry._outs = Enumerable.Range(0, reader.Read<byte>())
                                    .Select(_ => PointTableEntry.From(reader, dptMapper))
                                    .ToList();
            entry._parameters = Enumerable.Range(0, reader.Read<byte>())
                                          .Select(_ => ParameterTableEntry.From(reader))
                                          .ToList();
            return entry;
        }

        public void Dump(ILogger logger)
        {
            if (logger != null)
            {
                logger.Info("Type-Index: {0}", _typeIndex);
                logger.Info("ID-Index: {0}", _idIndex);

                logger.Info("Has datatype: {0}", _isWithDataType ? "Yes" : "No");
                if (_isWithDataType)
                    logger.Info("Datatype-Index: {0}", _dptIndex);

                logger.Info("Is external: {0}", _isExternal ? "Yes" : "No");
                if (_isExternal)
                {
                    logger.Info("CO-Number: {0}", _coNumber);
                    // If the flag is null, its value is formatted as empty text.
                    logger.Info("CO-ReadOnInit: {0}", _readGroupAddress);
                }

                logger.Info("Is Web: {0}", _isWeb ? "Yes" : "No");
                if (_isWeb)
                    logger.Info("Subtype: {0}", _subtypeNumber);

                logger.Info("In-Points: {0}", _ins.Count); 
                using (logger.Indent())
                    _ins.ForEach(entry => entry.Dump(logger));

                logger.Info("Out-Points: {0}", _outs.Count);
                using (logger.Indent())
                    _outs.ForEach(entry => entry.Dump(logger));

                logger.Info("Parameters: {0}", _parameters.Count);
                using (logger.Indent())
                    _parameters.ForEach(entry => entry.Dump(logger));
            }
        }

        public void Write(IBinaryWriter writer)
        {
            writer.Write(_typeIndex);
            writer.Write(_idIndex);
            if (_isWithDataType)
                writer.Write(_dptIndex);

            if (_isExternal)
            {
                writer.Write(_coNumber);
                // This must mirror the version check in From(reader). A value written here is only
                // read back when the reader gets a version above the legacy layout.
                if (_readGroupAddress.HasValue)
                    writer.Write(_readGroupAddress);
            }

            if (_isWeb)
                writer.Write(_subtypeNumber);

            // The count is written as one byte, matching the single byte From(reader) reads. The
            // cast keeps only the low 8 bits.
            writer.Write((byte)_ins.Count);
            _ins.Foreach(entry => entry.Write(writer));

            writer.Write((byte)_outs.Count);
            _outs.Foreach(entry => entry.Write(writer));

            writer.Write((byte)_parameters.Count);
            _parameters.Foreach(entry => entry.Write(writer));
        }

        /// <summary>
        /// Null unless the entry is for a web element. For a live element with no subtype it is
        /// uint.MaxValue.
        /// </summary>
        public uint? SubtypeNumber
        {
            get { return _subtypeNumber; }
        }
    }
}
