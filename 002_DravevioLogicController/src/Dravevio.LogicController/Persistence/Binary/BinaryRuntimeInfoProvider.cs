/*
 * Reads a binary image in a fixed sequence. The constructor consumes the layout version, the
 * element type table, the datatype table and the element id table. Elements and then Links each
 * read a 16-bit count followed by that many records from the same reader. Both are lazy iterators
 * that advance the shared reader, so Elements must be fully enumerated before Links, and each only
 * once. Hash is computed on demand and cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Dravevio.LogicController.Download;

namespace Dravevio.LogicController.Persistence.Binary
{
    public class BinaryRuntimeInfoProvider : IRuntimeInfoProvider
    {
        private readonly IContext _context;
        private readonly Stream _stream;
        private readonly bool _withInfoLogging;
        private readonly IBinaryReader _reader;
        private readonly ElementTypeMapper _elementTypeMapper;
        private readonly DptMapper _dptMapper;
        private readonly ElementIdMapper _elementIdMapper;
        private readonly TypeInfoLogger _logger;
        private byte[] _hash;

        public BinaryRuntimeInfoProvider(IContext context, Stream stream, Func<Stream, IBinaryReader> createdReader, ILogger logger = null, bool withInfoLogging = false)
        {
            // A missing logger is replaced with a NoLogger so later calls need no null checks.
            _logger = new TypeInfoLogger(GetType(), logger ?? new NoLogger());
            _context = context;
            _stream = stream;
            _withInfoLogging = withInfoLogging;

            _reader = createdReader(stream);

            Version = _reader.Read<uint>();
            _logger.Info("Binary layout version is '{0}'", Version);
            _elementTypeMapper = new ElementTypeMapper(_reader);
            _dptMapper = DptMapper.FromTable(_reader);
            // These three mappers are shared by every element and link provider created later, so
            // they must be read before any record.
            _elementIdMapper = ElementIdMapper.FromTable(context.Repository, _reader);

            withInfoLogging.True(InfoLogBaseTables);
        }

        private void InfoLogBaseTables()
        {
            _logger.Info("Loading binary image:");

            Using.Do(_logger.Indent(), () =>
                {
                    _logger.Info("Version: {0}", Version);
                    _elementTypeMapper.Dump(_logger);
                    _dptMapper.Dump(_logger);
                    _elementIdMapper.Dump(_logger);
                });
        }
        #region IRuntimeInfoProvider implementation

        public uint? Version { get; private set; }

        public byte[] Hash
        {
            get
            {
                if (_hash == null)
                {
                    // A hash-aware stream supplies its own hash. Otherwise a seekable stream is
                    // MD5-hashed from its start, and its position is restored so parsing resumes
                    // where it stopped. For any other stream the hash stays null, so the check
                    // repeats on each access.
                    if (_stream is IHashStream)
                    {
                        _hash = (_stream as IHashStream).Hash;
                    }
                    else if (_stream.CanSeek)
                    {
                        var csp = _stream.Position;
                        _stream.Seek(0, SeekOrigin.Begin);
                        _hash = MD5.Create().ComputeHash(_stream);
                        _stream.Position = csp;
                    }
                }
                return _hash;
            }
        }

        public IEnumerable<IElementInfoProvider> Elements
        {
            get
            {
                using (_logger.Indent())
                {
                    // Because this is an iterator, the count is read only when enumeration starts,
                    // not when the property is fetched.
                    int count = _reader.Read<UInt16>();
                    _withInfoLogging.True(() => _logger.Info("Reading elements ({0})", count));

                    for (int index = 0; index < count; ++index)
                    {
                        // Each element is parsed only when the consumer advances to it, so
                        // stopping early leaves the reader partway through the element table.
                        yield return new BinaryElementInfoProvider(
                                _reader,
                                _elementTypeMapper,
                                _dptMapper,
                                _elementIdMapper,
                                _context.DatapointTypeManager,
                                _logger,
                                _withInfoLogging,
                                Version);
                    }
                }
            }
        }

        public IEnumerable<IElementTemplate> Templates
        {
            get
            {
                return Enumerable.Empty<IElementTemplate>();
            }
        }

        public IEnumerable<ILinkInfoProvider> Links
        {
            get
            {
                using (_logger.Indent())
                {
                    int count = _reader.Read<UInt16>();
                    _withInfoLogging.True(() => _logger.Info("Reading links ({0})", count));

                    for (int index = 0; index < count; ++index)
                    {
                        yield return new BinaryLinkInfoProvider(_reader, _elementIdMapper, _logger, _withInfoLogging);
                    }
                }
            }
        }

        #endregion
    }
}
