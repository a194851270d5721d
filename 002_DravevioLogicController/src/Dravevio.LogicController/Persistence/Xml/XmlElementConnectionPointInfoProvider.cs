/*
 * Reads one connection point from XML: Index, Id and Visible are required, while Inverted,
 * DataType and Value fall back to defaults.
 */
using System;
using System.Xml.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Persistence.Xml {
    public class XmlElementConnectionPointInfoProvider : IElementConnectionPointInfoProvider {
        public XmlElementConnectionPointInfoProvider(XElement xml) {
            Index = xml.Value<int>("Index");
            Id = xml.Value<Id>("Id");
            IsVisible = xml.Value<bool>("Visible");
            IsInverted = xml.ValueWithDefault("Inverted", false);
            DataType = xml.ValueWithDefault<string>("DataType", null);
            var valueStr = xml.ValueWithDefault<string>("Value", null);
            // An empty or missing Value yields null. Otherwise the datatype comes from the integer
            // before the first dot of DataType, for example "9.001" gives 9, and that number is
            // cast to Datatype for parsing.
            Value = string.IsNullOrEmpty(valueStr) ? null : LogicController.Value.Parse(valueStr, (Datatype)Convert.ToInt32(xml.Value<string>("DataType").Split('.')[0]));
        }

        public Id Id { get; private set; }
        public bool IsVisible { get; private set; }
        public bool IsInverted { get; private set; }
        public Value Value { get; private set; }
        public string DataType { get; private set; }
        public int Index { get; private set; }
    }
}
