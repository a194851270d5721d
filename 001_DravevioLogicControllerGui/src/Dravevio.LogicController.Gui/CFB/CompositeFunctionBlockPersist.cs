/*
 * Converts composite function block templates to and from an XML document. Its CFB root carries
 * Id, Protected and Imported attributes, a MetaInfo element with descriptive attributes, and a
 * Content element with the gzipped layout bytes. Load and Save serve the local store and always
 * carry the bytes as Base64 text. An unprotected Export writes the decompressed layout as nested
 * XML, which Import compresses again, while protected exports stay Base64. Both load paths go
 * through FromXElement, which rejects content whose Runtime version is newer than the current
 * layout version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Persistence;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.CFB
{
    public class CompositeFunctionBlockPersist
    {
        public static class Attribute
        {
            public const string Author = "Author";
            public const string Protected = "Protected";
            public const string Imported = "Imported";
            public const string Description = "Description";
            public const string Keywords = "Keywords";
            public const string LicenseAgreement = "LicenseAgreement";
            public const string Title = "Title";
            public const string Version = "Version";
            public const string Id = "Id";
        }

        public static class Element
        {
            public const string Root = "CFB";
            public const string MetaInfo = "MetaInfo";
            public const string Content = "Content";
        }

        /// <summary>
        /// Disposes the given stream. The Imported flag is kept as stored, and the content is
        /// always decoded as Base64.
        /// </summary>
        public static IElementTemplate Load(Stream stream)
        {
            using (stream)
            {
                return FromXElement(XElement.Load(stream), imported => imported, (_, content) => Convert.FromBase64String(content));
            }
        }

        /// <summary>
        /// asImported lets the caller keep or override the stored Imported flag. dataConverter
        /// turns the content text into gzipped bytes, given the Protected flag.
        /// </summary>
        private static IElementTemplate FromXElement(XElement element, Func<bool, bool> asImported, Func<bool, string, byte[]> dataConverter)
        {
            var metaInfoElement = element.Descendants(Element.MetaInfo).First();
            var metaInformation = new MetaInformation
                                      {
                                          Author = metaInfoElement.ValueWithDefault<string>(Attribute.Author), 
                                          Description = metaInfoElement.ValueWithDefault<string>(Attribute.Description),
                                          Keywords = metaInfoElement.ValueWithDefault<string>(Attribute.Keywords, string.Empty).Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries),
                                          LicenseAgreement = metaInfoElement.ValueWithDefault<string>(Attribute.LicenseAgreement), 
                                          Title = metaInfoElement.Value<string>(Attribute.Title),
                                          Version = MetaInformation.GetVersion(metaInfoElement.ValueWithDefault<string>(Attribute.Version))
                                      };
                                      
            var isImported = asImported(element.ValueWithDefault(Attribute.Imported, false));
            var isProtected = element.ValueWithDefault(Attribute.Protected, false);
            var content = element.Descendants(Element.Content).First();
            // An unprotected export nests the layout as an XML element, so its markup is taken
            // from the first child node. Otherwise the element's text holds Base64.
            var bytes = dataConverter(isProtected, content.HasElements ? content.FirstNode.ToString() : content.Value);
            DoVersionChecks(bytes);
            return new CompositeFunctionBlockTemplate(metaInformation, isProtected, isImported, bytes, element.Value<Id>(Attribute.Id));
        }

        /// <summary>
        /// Decompresses the bytes and scans only up to the first Runtime element. A missing or
        /// empty Version throws, and so does a value above Statics.CurrentLayoutVersion. Content
        /// with no Runtime element passes without error.
        /// </summary>
        private static void DoVersionChecks(byte[] content)
        {
            var contentStream = new GZipStream(new MemoryStream(content), CompressionMode.Decompress);

            var settings = new XmlReaderSettings();
            settings.CloseInput = true;
            using (var reader = XmlReader.Create(contentStream, settings))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "Runtime")
                    {
                        var currentVersion = reader.GetAttribute("Version");
                        if (string.IsNullOrEmpty(currentVersion))
                        {
                            throw InvalidLayoutDataException.MakeNoVersionFound();
                        }

                        // A non-numeric Version makes XmlConvert throw a FormatException, which
                        // Import wraps like any other parse error.
                        var version = XmlConvert.ToUInt32(currentVersion);
                        if (version >Statics.CurrentLayoutVersion)
                        {
                            throw InvalidLayoutDataException.MakeDifferentVersionFound(version);
                        }
                        break;
                    }
                }
            }
        }

        public static IElementTemplate Import(string source)
        {
            using (var stream = new FileStream(source, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    // With no resolver set, external resources that the file refers to are not
                    // loaded.
                    var readerSettings = new XmlReaderSettings { XmlResolver = null };
                    using (var reader = XmlReader.Create(stream, readerSettings))
                    {
                        // Imported blocks are always flagged as imported, whatever the file says,
                        // and their content goes through GetContent.
                        return FromXElement(XElement.Load(reader), _ => true, GetContent);
                    }
                }
                catch (InvalidLayoutDataException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new InvalidDataException(string.Format(ErrorText.InvalidOrCorruptedCompositeFunctionBlockData, source), ex);
                }
            }
        }

        /// <summary>
        /// Protected content is Base64 text. Unprotected content is layout XML, which is reparsed,
        /// saved and gzipped, so both forms end up as the same compressed bytes that Load expects.
        /// </summary>
        private static byte[] GetContent(bool isProtected, string content)
        {
            if (isProtected)
            {
                return Convert.FromBase64String(content);
            }
            var xml = new MemoryStream();
            var gzipped = new MemoryStream();
            XElement.Parse(content).Save(xml);
            // The gzip stream must be disposed before ToArray so that its final block and trailer
            // are written into gzipped.
            using (var gzip = new GZipStream(gzipped, CompressionMode.Compress))
            {
                xml.Rewind().CopyTo(gzip);
            }
            return gzipped.ToArray();
        }

        public static void Save(IElementTemplate template, Stream stream)
        {
            using (stream)
            {
                ToXElement(template, template.IsProtected, template.IsImported, Convert.ToBase64String).Save(stream);
            }
        }

        /// <summary>
        /// dataConverter returns either a Base64 string, which gives text content, or an XElement
        /// from ToXml, which gives nested XML. FromXElement tells the two apart with HasElements.
        /// </summary>
        private static XElement ToXElement(IElementTemplate template, bool isProtected, bool isImported, Func<byte[], object> dataConverter)
        {
            return new XElement(Element.Root,
                                       new XAttribute(Attribute.Id, template.Id.ToString()),
                                       new XAttribute(Attribute.Protected, isProtected),
                                       new XAttribute(Attribute.Imported, isImported),
                                       new XElement(Element.MetaInfo, template.MetaInfo.Author.AsAttribute(Attribute.Author),
                                                    template.MetaInfo.Description.AsAttribute(Attribute.Description),
                                                    template.MetaInfo.Keywords.AsAttribute(Attribute.Keywords), template.MetaInfo.LicenseAgreement.AsAttribute(Attribute.LicenseAgreement),
                                                    template.MetaInfo.Title.AsAttribute(Attribute.Title), template.MetaInfo.Version.AsAttribute(Attribute.Version)),
                                       new XElement(Element.Content, dataConverter(template.ZippedContent.ToArray())));
        }

        public static void Export(IElementTemplate template, string target, bool asProtected)
        {
            // A protected block may only be exported as protected; an unprotected one can go
            // either way.
            if (template.IsProtected && !asProtected)
            {
                throw new NotSupportedException(string.Format(ErrorText.CannotExportProtectedCompositeFunctionBlockAsUnprotected,
                                                              template.MetaInfo.Title));
            }

            using (var stream = new FileStream(target, FileMode.Create, FileAccess.Write))
            {
                if (asProtected)
                {
                    // Exported files always carry Imported=false; Import sets the flag again when
                    // they are read back.
                    ToXElement(template, true, false, Convert.ToBase64String).Save(stream);
                }
                else
                {
                    ToXElement(template, false, false, ToXml).Save(stream);
                }
            }
        }

        /// <summary>
        /// Decompresses the bytes into memory and loads the layout XML from the start of that
        /// buffer.
        /// </summary>
        private static XElement ToXml(byte[] bytes)
        {
            var target = new MemoryStream();
            using (var source = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
            {
                source.CopyTo(target);
            }

            return XElement.Load(target.Rewind());
        }
    }
}
