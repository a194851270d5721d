/*
 * Streams a saved runtime layout through one forward-only XmlReader. The constructor reads the
 * Runtime Version, converts every Composites child into a template, and stops on the Elements
 * element. Because Elements and Links advance that same reader, they must be enumerated once each,
 * in that order. Elements yields one provider per element, and Links then scans forward to the
 * links. Templates whose id is already among the existing templates are replaced by those existing
 * instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Persistence.Xml {
    public class XmlRuntimeInfoProvider : IRuntimeInfoProvider {
        private readonly XmlReader _reader;
        private readonly IList<IElementTemplate> _templates = new List<IElementTemplate>();

        public XmlRuntimeInfoProvider(Stream source, IEnumerable<IElementTemplate> existingTemplates = null) {
            // ToDictionary throws if two existing templates share an id.
            var allExistingTemplates = existingTemplates ?? Enumerable.Empty<CompositeFunctionBlockTemplate>();
            var memory = allExistingTemplates.ToDictionary(template => template.Id);
            // CloseInput makes the reader own source, so closing the reader closes the stream.
            // IgnoreWhitespace keeps whitespace nodes from breaking the element checks below.
            _reader = XmlReader.Create(source, new XmlReaderSettings { CloseInput = true, IgnoreWhitespace = true});
            if (_reader.ReadToDescendant("Runtime")) {
                // A missing or empty attribute gives null. Otherwise the text is parsed as uint,
                // for example "3" gives 3, and non-numeric text throws.
                Version = string.IsNullOrEmpty(_reader.GetAttribute("Version", string.Empty)) ? (uint?) null : XmlConvert.ToUInt32(_reader.GetAttribute("Version", string.Empty));
            
                var depth = _reader.Depth;
                // The depth check limits the scan to the children of Runtime.
                while (_reader.Read() && _reader.Depth > depth) {
                    if (_reader.NodeType == XmlNodeType.Element && _reader.LocalName == "Composites") {
                        var subReader = _reader.ReadSubtree();
                        subReader.MoveToContent();
                        // Each child read from the Composites subtree is loaded whole into an
                        // XElement and converted to a template.
                        while (subReader.Read() && _reader.NodeType == XmlNodeType.Element) {
                            var xElement = XElement.Load(subReader.ReadSubtree());
                            var template = MakeTemplate(xElement); 
                            // An existing template with the same id is added in place of the
                            // freshly parsed one.
                            _templates.Add(memory.ContainsKey(template.Id) ? memory[template.Id] : template);
                        }
                    }
                    // Stopping here leaves the reader on Elements for the Elements property. If
                    // there is no Elements element, the loop runs to the end of Runtime.
                    if (_reader.NodeType == XmlNodeType.Element && _reader.LocalName == "Elements") break;
                }
            }
        }

        public uint? Version { get; private set; }
        public IEnumerable<IElementInfoProvider> Elements {
            get {
                // This yields only while the reader still sits on the Elements start tag. Once the
                // reader has moved past it, enumerating again yields nothing.
                if (_reader.NodeType == XmlNodeType.Element &&_reader.LocalName == "Elements") {
                    var subReader = _reader.ReadSubtree();
                    subReader.MoveToContent();
                    while (subReader.Read() && _reader.NodeType == XmlNodeType.Element) {
                        var xElement = XElement.Load(subReader.ReadSubtree());
                        yield return new XmlElementInfoProvider(xElement);
                    }
                }
            }
        }

        public IEnumerable<IElementTemplate> Templates { get { return _templates; } }

        private IElementTemplate MakeTemplate(XElement element) {
            // First throws InvalidOperationException if MetaInfo is missing, and Title is
            // required.
            var metaData = element.Descendants("MetaInfo").First();

            var meta = new MetaInformation {
                Title = metaData.Value<string>("Title"),
                Description = metaData.ValueWithDefault<string>("Description", null),
                Author = metaData.ValueWithDefault<string>("Author", null),
                LicenseAgreement = metaData.ValueWithDefault<string>("LicenseAgreement", null),
                Version = MetaInformation.GetVersion(metaData.ValueWithDefault<string>("Version", null))
            };

            // Keywords are split on spaces with empty entries dropped, so "a  b" gives two entries
            // and a missing value gives an empty array.
            meta.Keywords = metaData.ValueWithDefault<string>("Keywords", string.Empty).Split(new [] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // Content must be valid base64, or Convert.FromBase64String throws FormatException.
            // The third argument is always false here.
            return new CompositeFunctionBlockTemplate(meta, 
                element.ValueWithDefault("Protected", false), 
                false,
                Convert.FromBase64String(element.Descendants("Content").First().Value),
                element.Value<Id>("Id"));
        }

        public IEnumerable<ILinkInfoProvider> Links {
            get {
                // ReadToFollowing scans forward from the current position. If Elements was not
                // enumerated first, its content is skipped.
                if (_reader.ReadToFollowing("Links")) {
                    var subReader = _reader.ReadSubtree();
                    subReader.MoveToContent();
                    // Links are read from the outer reader one element at a time. Reading stops at
                    // the first node that is not an element, such as the closing Links tag.
                    while (_reader.Read() && _reader.NodeType == XmlNodeType.Element) {
                        yield return new XmlLinkInfoProvider(_reader);
                    }
                }
            }
        }

        /// <summary>
        /// This provider supplies no hash and always returns null.
        /// </summary>
        public byte[] Hash { get { return null; } }
    }
}
