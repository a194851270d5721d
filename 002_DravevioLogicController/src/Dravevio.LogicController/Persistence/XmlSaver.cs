/*
 * Serializes a Layout into an XML document in memory, under a Runtime root element that carries
 * the layout version. Save writes three sections in a fixed order: the distinct composite
 * templates, then every element with its ins, outs, changed parameters and composite mapping, then
 * the links. A single PointMapper is filled while elements are written and read while links are
 * written, so elements must always come before links. Extra attributes for each kind of element
 * come from an ordered table of predicate/writer pairs, and the first pair that matches is the
 * only one used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Persistence
{
    public class XmlSaver : ISaver
    {
        /// <summary>
        /// Ordered table consulted by GetOtherInfoWriter: each entry pairs a test on the element
        /// with the writer for its extra attributes, and only the first entry whose test passes is
        /// used.
        /// </summary>
        private readonly IList<Tuple<Predicate<IElement>, Action<XmlWriter, IElement>>> _addtionalInfoWriterMapping;

        public XmlSaver()
        {
            // Order matters here. IExternalElement comes before IWithDatatype, so an element that
            // is both gets its DataType and COM object attributes from the first entry only. An
            // InMarkerElement whose OutMarkerId is null fails its test and falls through to the
            // later entries. The last entry accepts anything and writes nothing, so First in
            // GetOtherInfoWriter always finds a match.
            _addtionalInfoWriterMapping = new List<Tuple<Predicate<IElement>, Action<XmlWriter, IElement>>>
                {
                    new Tuple<Predicate<IElement>, Action<XmlWriter, IElement>>(
                        d => d is IExternalElement,
                        (writer, element) => {
                                                writer.WriteAttributeString("DataType", (element as IExternalElement).DataType.ToString());
                                                WriteComObject(writer, element as IExternalElement);
                                             }),
                    new Tuple<Predicate<IElement>, Action<XmlWriter, IElement>>(
                        d => d is InMarkerElement && (d as InMarkerElement).OutMarkerId != null,
                        (writer, element) => writer.WriteAttributeString("MarkerId", (element as InMarkerElement).OutMarkerId.AsXmlString())),
                    new Tuple<Predicate<IElement>, Action<XmlWriter, IElement>>(
                        d => d is OutMarkerElement,
                        (writer, element) => writer.WriteAttributeString("MarkerId", string.Join(",", (element as OutMarkerElement).InMarkersIds))),
                    new Tuple<Predicate<IElement>, Action<XmlWriter, IElement>>(
                        d => d is IWithDatatype,
                        (writer, element) => writer.WriteAttributeString("DataType", (element as IWithDatatype).DataType.ToString())),
                    new Tuple<Predicate<IElement>, Action<XmlWriter, IElement>>(
                        d => true,
                        (writer, element) => { }),
                };
        }

        /// <summary>
        /// Returns a new MemoryStream holding the XML; the stream is not disposed here, so the
        /// caller owns it.
        /// </summary>
        public Stream Save(Layout layout)
        {
            var stream = new MemoryStream();
            Using.Do(() => XmlFormatting.CreateWriter(stream), writer =>
                {
                    // One mapper per save: WriteElement registers each element's points in it, and
                    // WriteLink later asks it for point indexes.
                    var mapper = new PointMapper();
                    writer.WriteStartElement("Runtime");
                    writer.WriteAttributeString("Version", XmlConvert.ToString(Statics.CurrentLayoutVersion));
                    WriteComposites(writer, layout.Repository.GetAll<IComposite>().ToList());
                    WriteElements(writer, layout.Repository.GetAll<IElement>().ToList(), layout.Context, mapper);
                    // Links are written last because their indexes come from the mapper that
                    // WriteElements has just filled.
                    WriteLinks(writer, layout.Repository.GetAll<ILink>().ToList(), mapper);
                    writer.WriteEndElement();
                });
            // The stream is rewound before it is returned, so the caller can read the XML from the
            // beginning.
            return stream.Rewind();
        }

        private void WriteComposites(XmlWriter writer, List<IComposite> composites)
        {
            // With no composites the whole Composites section is left out, so the document has no
            // empty wrapper; the other sections do the same.
            if (!composites.Any())
            {
                return;
            }

            // Several composites can share one template, and Distinct writes each shared template
            // only once, for example two instances of the same template give one Composite entry.
            var templates = composites.Select(composite => composite.Template).Distinct().ToList();
            writer.WriteStartElement("Composites");
            templates.ForEach(template => WriteComposite(writer, template));
            writer.WriteEndElement();
        }

        private void WriteComposite(XmlWriter writer, IElementTemplate template)
        {
            writer.WriteStartElement("Composite");
            writer.WriteAttributeString("Id", template.Id.ToString());
            writer.WriteAttribute("Protected", template.IsProtected, false);
            writer.WriteStartElement("MetaInfo");
            writer.WriteAttributeString("Title", template.MetaInfo.Title);
            writer.WriteAttributeString("Description", template.MetaInfo.Description);
            writer.WriteAttributeString("Author", template.MetaInfo.Author);
            writer.WriteAttributeString("LicenseAgreement", template.MetaInfo.LicenseAgreement);
            writer.WriteAttributeString("Version", template.MetaInfo.Version.ToString());
            writer.WriteAttributeString("Keywords", string.Join(" ", template.MetaInfo.Keywords));
            writer.WriteEndElement();
            writer.WriteStartElement("Content");
            // The template's zipped content is embedded as Base64 text so the binary data fits
            // into the XML.
            writer.WriteValue(Convert.ToBase64String(template.ZippedContent.ToArray()));
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        private void WriteLinks(XmlWriter writer, List<ILink> links, PointMapper mapper)
        {
            if (!links.Any())
            {
                return;
            }

            writer.WriteStartElement("Links");
            links.ForEach(link => WriteLink(writer, link, mapper));
            writer.WriteEndElement();
        }

        /// <summary>
        /// A link is stored as element id plus point index on each end, not as point id. The index
        /// comes from the mapper, so both elements must already have been passed to mapper.Add.
        /// </summary>
        private void WriteLink(XmlWriter writer, ILink link, PointMapper mapper)
        {
            writer.WriteStartElement("Link");
            writer.WriteAttributeString("Id", link.Id.AsXmlString());
            writer.WriteAttributeString("ToElement", link.InPoint.ElementId.AsXmlString());
            writer.WriteAttributeString("ToIndex", mapper.Get(link.InPoint.Id).Index.AsXmlString());
            writer.WriteAttributeString("FromElement", link.OutPoint.ElementId.AsXmlString());
            writer.WriteAttributeString("FromIndex", mapper.Get(link.OutPoint.Id).Index.AsXmlString());
            writer.WriteEndElement();
        }

        private void WriteElements(XmlWriter writer, List<IElement> elements, IContext context, PointMapper mapper)
        {
            if (!elements.Any())
            {
                return;
            }

            writer.WriteStartElement("Elements");
            elements.ForEach(element => WriteElement(writer, element, context, mapper));
            writer.WriteEndElement();
        }

        private void WriteParameters(XmlWriter writer, IElement element)
        {
            var parameters = element.Parameters;
            if (!element.Parameters.Any())
            {
                return;
            }

            writer.WriteStartElement("Parameters");
            parameters.For((i, p) => WriteParameter(p, i, writer));
            writer.WriteEndElement();
        }

        /// <summary>
        /// A parameter is written only when its value differs from its default. Index is its
        /// position in the full parameter list, so skipped parameters leave gaps; with parameters
        /// [unchanged, changed], only Index 1 is written.
        /// </summary>
        private void WriteParameter(IParameter parameter, int index, XmlWriter writer)
        {
            if(Equals(parameter.DefaultValue, parameter.Value))
            {
                return;
            }

            writer.WriteStartElement("Parameter");
            writer.WriteAttributeString("Index", index.AsXmlString());
            writer.WriteAttributeString("Value", parameter.Value.AsXmlString());
            writer.WriteEndElement();
        }

        private Action<XmlWriter, IElement> GetOtherInfoWriter(IElement forThis)
        {
            return _addtionalInfoWriterMapping.First(m => m.Item1.Invoke(forThis)).Item2;
        }
        
        private void WriteAdditional(XmlWriter writer, IElement element)
        {
            GetOtherInfoWriter(element).Invoke(writer, element);
        }

        /// <summary>
        /// mapper.Add runs before anything else so that the element's points are registered before
        /// any link that refers to them.
        /// </summary>
        private void WriteElement(XmlWriter writer, IElement element, IContext context, PointMapper mapper)
        {
            mapper.Add(element);
            // The XML element name depends on the element itself through XmlNames, not on a fixed
            // tag.
            writer.WriteStartElement(XmlNames.ElementName(element));
            writer.WriteAttributeString("Id", element.Id.AsXmlString());
            writer.WriteAttributeString("Name", element.Name);
            WriteAdditional(writer, element);
            WriteIns(writer, element.Ins.ToList(), context);
            WriteOuts(writer, element.Outs.ToList(), context);
            WriteParameters(writer, element);
            // The as-cast gives null for elements that are not composites, and
            // WriteCompositeInstance then writes nothing.
            WriteCompositeInstance(writer, element as IComposite);
            writer.WriteEndElement();
        }

        private void WriteCompositeInstance(XmlWriter writer, IComposite composite)
        {
            if (composite == null)
            {
                return;
            }

            writer.WriteStartElement("Template");
            writer.WriteAttributeString("Id", composite.Template.Id.ToString());
            // Each pair records how an id inside the template (Orig) maps to the id used in this
            // instance (New).
            composite.TemplateIdMappings.Foreach(pair =>
                {
                    writer.WriteStartElement("Id");
                    writer.WriteAttributeString("Orig", pair.Key.ToString());
                    writer.WriteAttributeString("New", pair.Value.ToString());
                    writer.WriteEndElement();
                });
            writer.WriteEndElement();
        }

        private static void WriteComObject(XmlWriter writer, IExternalElement element)
        {
            // No COM object attributes are written when the element has no COM object or is an
            // IFakeExternalEelement.
            if (element.ComObject == null || element is IFakeExternalEelement)
            {
                return;
            }

            writer.WriteAttributeString("CoNumber", element.ComObject.Number.AsXmlString());
            writer.WriteAttributeString("Datapoint", element.ComObject.DatapointType.Number.AsXmlString());
            // DatapointSubtype is read only when the condition confirms a subtype exists, because
            // the value is passed as a delegate.
            writer.WriteAttributeIf("DatapointSubtype", () => element.ComObject.DatapointSubtype.Number, () => element.ComObject != null && element.ComObject.DatapointSubtype != null);
            var flag = element.ComObject.ReadOnInitFlag;
            If.Has(flag, () => writer.WriteAttributeString("ReadGroupAddress", element.ComObject.ReadOnInitFlag.AsXmlString()));
        }

        private void WriteOuts(XmlWriter writer, IList<IOutPoint> outs, IContext context)
        {
            if (!outs.Any())
            {
                return;
            }

            writer.WriteStartElement("Outs");
            // The index comes from IndexOf on the list, which gives each point's position among
            // the element's outs.
            outs.Foreach(point => WriteOutPoint(writer, point, outs.IndexOf(point), context));
            writer.WriteEndElement();
        }

        private void WriteOutPoint(XmlWriter writer, IOutPoint point, int index, IContext context)
        {
            writer.WriteStartElement("Out");
            writer.WriteAttributeString("Id", point.Id.AsXmlString());
            writer.WriteAttributeString("Index", XmlConvert.ToString(index));
            writer.WriteAttributeString("Visible", XmlConvert.ToString(point.IsVisible));
            writer.WriteAttribute("Inverted", point.IsInverted, false);
            this.WriteDataType(writer, point, context);
            writer.WriteEndElement();
        }
        
        /// <summary>
        /// Writes the point's current data type. When that type is Any and the point already holds
        /// a value, the type is taken from the value instead, so a point typed Any that holds a
        /// boolean value is saved with the boolean's datapoint type.
        /// </summary>
        private void WriteDataType(XmlWriter writer, IConnectionPoint point, IContext context)
        {
            var dataTypeInfo = context.DatapointTypeManager.GetCurrentFor(point);
            if(dataTypeInfo.Type.AsDataType() == Datatype.Any && (point.Value != null))
            {
                dataTypeInfo = DataTypeInfo.For(context.DatapointTypeManager.GetFor(point.Value.DataType), null);
            }

            writer.WriteAttribute("DataType", dataTypeInfo.AsNumberString(), null);
        }

        private void WriteIns(XmlWriter writer, IList<IInPoint> ins, IContext context)
        {
            if (!ins.Any())
            {
                return;
            }

            writer.WriteStartElement("Ins");
            ins.Foreach(point =>
                {
                    writer.WriteStartElement("In");
                    writer.WriteAttributeString("Id", point.Id.AsXmlString());
                    writer.WriteAttributeString("Index", XmlConvert.ToString(ins.IndexOf(point)));
                    writer.WriteAttributeString("Visible", XmlConvert.ToString(point.IsVisible));
                    // A fixed Value is saved only for hidden inputs that hold a value; visible
                    // inputs do not store one.
                    writer.WriteAttributeIf("Value", () => point.Value.TheValue, () => !point.IsVisible && point.Value != null);
                    writer.WriteAttribute("Inverted", point.IsInverted, false);
                    this.WriteDataType(writer, point, context);
                    writer.WriteEndElement();
                });
            writer.WriteEndElement();
        }
    }
}
