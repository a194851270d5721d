/*
 * Builds an element description from one XML element. The element's tag name becomes TypeName. Id,
 * Name and DataType are read directly, while the number, flag and subtype fields are optional and
 * stay null when absent. It also reads comma-separated marker ids, the In and Out points, the
 * parameters and an optional template id mapping. Points and parameters are parsed eagerly into
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Persistence.Xml {
    public class XmlElementInfoProvider : IElementInfoProvider {
        public XmlElementInfoProvider(XElement xml) {
            TypeName = xml.Name.LocalName;
            Datatype enu;
            var dt = xml.Value<string>("DataType");
            // DataType is set only when the text parses as a Datatype name or number, ignoring
            // case. Otherwise it keeps the enum's default value.
            if (!string.IsNullOrEmpty(dt) && Enum.TryParse(dt, true, out enu)) DataType = enu;
            Name = xml.Value<string>("Name");
            Id = xml.Value<Id>("Id");
            ComObjectNumber = xml.ValueWithDefault<uint?>("CoNumber", null);
            ReadGroupAddress = xml.ValueWithDefault<bool?>("ReadGroupAddress", null);
            SubtypeNumber = xml.ValueWithDefault<uint?>("DatapointSubtype", null);
            var markerValue = xml.ValueWithDefault("MarkerId", "");
            // "a,b" yields two ids. Select is deferred, so a badly formed id throws only when
            // MarkerIds is enumerated.
            MarkerIds = !string.IsNullOrEmpty(markerValue) 
                ? markerValue.Split(',').Select(Id.Parse) 
                : Enumerable.Empty<Id>();
            
            // Descendants matches In and Out elements at any depth, not only direct children.
            Ins = xml.Descendants("In").Select(pointXml => new XmlElementConnectionPointInfoProvider(pointXml)).ToList();
            Outs = xml.Descendants("Out").Select(pointXml => new XmlElementConnectionPointInfoProvider(pointXml)).ToList();
            // Every node under each Parameters element is cast to XElement, so a text or comment
            // node there would throw InvalidCastException.
            Parameters = xml.Descendants("Parameters").SelectMany(x => x.DescendantNodes().Cast<XElement>().Select(p => new XmlElementParameterInfoProvider(p))).ToList();
            // Only the first Template is used. Each Id element under it adds an Orig-to-New pair,
            // and a repeated Orig throws ArgumentException.
            var template = xml.Descendants("Template").FirstOrDefault();
            if (template != null) {
                TemplateId = template.Value<Id>("Id");
                TemplateIdMappings = new Dictionary<Id, Id>();
                template.Descendants("Id").Foreach((element) => {
                    TemplateIdMappings.Add(element.Value<Id>("Orig"), element.Value<Id>("New"));
                });
            } else {
                // Without a template, TemplateId keeps its default and the mapping is empty but
                // never null.
                TemplateIdMappings = new Dictionary<Id, Id>(0);
            }
            
        }

        public string TypeName { get; private set; }
        public Id Id { get; private set; }
        public Id TemplateId { get; private set; }
        public string Name { get; private set; }
        public uint? ComObjectNumber { get; private set; }
        public bool? ReadGroupAddress { get; private set; }
        public uint? SubtypeNumber { get; private set; }
        public Datatype DataType { get; private set; }
        public IEnumerable<Id> MarkerIds { get; private set; }
        public IEnumerable<IElementConnectionPointInfoProvider> Ins { get; private set; }
        public IEnumerable<IElementConnectionPointInfoProvider> Outs { get; private set; }
        public IEnumerable<IElementParameterInfoProvider> Parameters { get; private set; }
        public Dictionary<Id, Id> TemplateIdMappings { get; private set; }
    }
}
