/*
 * Reads one link from the attributes of the element the reader is currently on. It does not move
 * the reader.
 */
using System.Xml;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Persistence.Xml {
    public class XmlLinkInfoProvider : ILinkInfoProvider {
        public XmlLinkInfoProvider(XmlReader reader) {
            Id = Id.Parse(reader.GetAttribute("Id"));
            FromElement = Id.Parse(reader.GetAttribute("FromElement"));
            // XmlConvert.ToInt32 throws if the attribute is missing or not an integer.
            FromIndex = XmlConvert.ToInt32(reader.GetAttribute("FromIndex"));
            ToElement = Id.Parse(reader.GetAttribute("ToElement"));
            ToIndex = XmlConvert.ToInt32(reader.GetAttribute("ToIndex"));
        }

        public Id Id { get; private set; }
        public Id FromElement { get; private set; }
        public Id ToElement { get; private set; }
        public int FromIndex { get; private set; }
        public int ToIndex { get; private set; }
    }
}
