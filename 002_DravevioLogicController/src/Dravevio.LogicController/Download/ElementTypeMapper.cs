/*
 * Maps element types to and from the ushort-keyed download tables. Each type is written by its
 * simple name and resolved back from that name on read, and Dump indents the base mapping dump
 * under a heading.
 */
namespace Dravevio.LogicController.Download
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Dravevio.LogicController.Circuitry;

    public class ElementTypeMapper : UShortMapper<Type>
    {
        private Dictionary<string, Type> _typeMapping;

        protected override void WriteKey(IBinaryWriter writer, Type value)
        {
            writer.Write(value.Name);
        }

        public override void Dump(ILogger logger)
        {
            logger.Info("Element type mappings:");
            using (logger.Indent())
            {
                base.Dump(logger);
            }
        }

        protected override Type ReadKey(IBinaryReader reader)
        {
            if (_typeMapping == null)
            {
                // Built once, on the first read: every type in this assembly assignable to
                // IElement, keyed by simple name. Two such types sharing a name make ToDictionary
                // throw, and an unknown name read from the stream throws KeyNotFoundException.
                _typeMapping = System.Reflection.Assembly.GetExecutingAssembly().GetTypes().Where(type => typeof(IElement).IsAssignableFrom(type)).ToDictionary(type => type.Name, type => type);
            }

            var name = reader.Read<string>();
            return _typeMapping[name];
        }

        public ElementTypeMapper(IBinaryReader reader)
            : base(reader)
        {
        }

        public ElementTypeMapper()
        {
        }
    }
}
