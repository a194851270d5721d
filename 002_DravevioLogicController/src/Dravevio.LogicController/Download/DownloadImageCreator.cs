/*
 * Builds the binary download image of a logic layout. CreateImage composes a flattened copy of the
 * repository, then writes each section into its own MemoryStream through the injected writer
 * factory. The Image class concatenates the sections in push order and appends an MD5 hash.
 * Sections follow the version in this order: element type table, DPT table, element id table,
 * element table and link table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Download
{
    public class DownloadImageCreator
    {
        private readonly IContext _context;
        private readonly Func<Stream, IBinaryWriter> _createWriter;
        private readonly uint? _version;

        public DownloadImageCreator(IContext context, Func<Stream, IBinaryWriter> createWriter, uint? version = null)
        {
            _context = context;
            _createWriter = createWriter;
            // A null version falls back to the current layout version, so _version is set from
            // here on.
            _version = version ?? Statics.CurrentLayoutVersion;
        }

        public IContext Context => _context;

        public Image CreateImage()
        {
            var elementTypeMapper = new ElementTypeMapper();
            var dptMapper = DptMapper.FromDatatypes();
            // Composition replaces markers and flattens composites into a separate repository, so
            // the id mapper and element list reflect the downloaded layout, not the editing one.
            var composer = new DownloadLayoutComposer(_context.Repository).Compose();
            var elementIdMapper = ElementIdMapper.FromLayout(composer.Repository);
            var elements = composer.GetElements();
            // Elements are written before the mapper sections are pushed, and writing them can
            // register types, ids and DPTs in the mappers. The mapper tables pushed earlier in the
            // image are therefore complete.
            var elementStream = WriteElements(elements, elementTypeMapper, elementIdMapper, dptMapper);

            return new Image(elements.Count, _context.ComObjectManager.Active().Count(), _context.WebComObjectManager.Active().Count())
                .Push(Write(WriteVersion))
                .Push(Write(elementTypeMapper.Write))
                .Push(Write(writer => dptMapper.Write(writer, elementIdMapper.HasAny)))
                .Push(Write(elementIdMapper.Write))
                .Push(elementStream)
                .Push(WriteLinks(elementIdMapper, composer.GetLinks()));
        }

        private MemoryStream WriteLinks(ElementIdMapper elementIdMapper, List<ILink> links)
        {
            return Write(writer =>
            {
                // Counts are written as ushort, so the table assumes at most 65535 entries.
                writer.Write((ushort) links.Count());
                links.Foreach(link => LinkTableEntry.From(link, elementIdMapper).Write(writer));
            });
        }

        private MemoryStream WriteElements(List<IElement> elements, ElementTypeMapper elementTypeMapper, ElementIdMapper elementIdMapper, DptMapper dptMapper)
        {
            return Write(writer =>
            {
                writer.Write((ushort) elements.Count);
                // Sorting by type name and then id gives the same byte order for the same layout
                // on every run.
                elements
                    .OrderBy(e => e.GetType().Name)
                    .ThenBy(e => e.Id)
                    .Foreach(e => ElementTableEntry.From(e, elementTypeMapper, elementIdMapper, dptMapper, _version).Write(writer));
            });
        }

        private void WriteVersion(IBinaryWriter writer)
        {
            writer.Write(_version);
        }

        private MemoryStream Write(Action<IBinaryWriter> writeAction)
        {
            var stream = new MemoryStream();
            var writer = _createWriter(stream);
            writeAction(writer);
            return stream;
        }

        /// <summary>
        /// Collects section streams into one buffer and produces the final bytes plus their MD5
        /// hash, together with counts reported alongside.
        /// </summary>
        public class Image
        {
            private MemoryStream _imageStream;
            private byte[] _image;
            private byte[] _hash;

            public Image(int elementCount, int usedComObjectCount, int usedWebObjectCount)
            {
                UsedWebObjectCount = usedWebObjectCount;
                ElementCount = elementCount;
                UsedComObjectCount = usedComObjectCount;
                _imageStream = new MemoryStream();
            }

            /// <summary>
            /// The first read concatenates the pushed bytes with their hash and caches the result.
            /// It then drops the buffer, so every Push must happen before DownloadImage is read.
            /// Hash is read before the buffer is dropped.
            /// </summary>
            public byte[] DownloadImage
            {
                get
                {
                    if (_image == null)
                    {
                        var bytes = new List<byte>(_imageStream.ToArray());
                        bytes.AddRange(Hash);
                        _image = bytes.ToArray();
                        _imageStream = null;
                    }
                    return _image;
                }
            }

            public int ImageSize => DownloadImage.Length;

            /// <summary>
            /// The hash covers only the pushed sections, not itself.
            /// </summary>
            public byte[] Hash
            {
                get
                {
                    if (_hash == null)
                    {
                        _hash = MD5.Create().ComputeHash(_imageStream.ToArray());
                    }
                    return _hash;
                }
            }

            public Image Push(MemoryStream stream)
            {
                // Each section stream is positioned at its end after writing, so it is rewound
                // before copying.
                stream.Rewind().CopyTo(_imageStream);
                return this;
            }

            public int ElementCount { get; private set; }
            public int UsedComObjectCount { get; private set; }
            public int UsedWebObjectCount { get; private set; }
        }
    }
}
