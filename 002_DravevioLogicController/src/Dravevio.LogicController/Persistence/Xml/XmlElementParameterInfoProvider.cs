/*
 * Reads a parameter's Index and keeps its raw Value text. That text is converted only when
 * GetValue asks for a target type, through the XmlValue extension.
 */
using System;
using System.Xml.Linq;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Persistence.Xml {
    public class XmlElementParameterInfoProvider : IElementParameterInfoProvider {
        public XmlElementParameterInfoProvider(XElement xml) {
            Index = xml.Value<int>("Index");
            Value = xml.Value<string>("Value");
        }

        public int Index { get; private set; }

        public object GetValue(Type type) {
            return Value.XmlValue(type);
        }

        private string Value { get; set; }
    }
}
