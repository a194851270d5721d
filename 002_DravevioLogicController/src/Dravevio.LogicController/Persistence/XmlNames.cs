/*
 * Holds the string constants for the persistence XML format's element and attribute names, plus
 * helpers that derive an element's XML name from its type.
 */
using System;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Persistence
{
    /// <summary>
    /// XML keeps track of names carefully, lets do the same job as it
    /// does
    /// </summary>
    public static class XmlNames
    {
        /// <summary>
        /// Element tag names. IdMapping maps to "Id", which is the same text as Attribute.Id.
        /// </summary>
        public static class Element
        {
            public const string LogicEngine = "LogicEngine";
            public const string Runtime = "Runtime";
            public const string Elements = "Elements";
            public const string Links = "Links";
            public const string Link = "Link";
            public const string Ins = "Ins";
            public const string In = "In";
            public const string Outs = "Outs";
            public const string Out = "Out";
            public const string Parameter = "Parameter";
            public const string Parameters = "Parameters";
            public const string Composites = "Composites";
            public const string Composite = "Composite";
            public const string MetaInfo = "MetaInfo";
            public const string Content = "Content";
            public const string Template = "Template";
            public const string IdMapping = "Id";
        }

        public static class Attribute
        {
            public const string Id = "Id";
            public const string Version = "Version";
            public const string Name = "Name";
            public const string Index = "Index";

            /// <summary>
            /// These two attributes pair an original id with its replacement.
            /// </summary>
            public const string OriginalId = "Orig";
            public const string NewId = "New";

            public const string Visible = "Visible";
            public const string Value = "Value";

            /// <summary>
            /// The "In" side is the link's target ("To") and the "Out" side its source ("From").
            /// This matches the loader, which takes Outs[FromIndex] and Ins[ToIndex].
            /// </summary>
            public const string InPointElement = "ToElement";
            public const string OutPointElement = "FromElement";

            public const string InPointIndex = "ToIndex";
            public const string OutPointIndex = "FromIndex";

            public const string DataType = "DataType";
            public const string ComObjectNumber = "CoNumber";
            public const string ReadGroupAddress = "ReadGroupAddress";
            public const string Inverted = "Inverted";
            /// <summary>
            /// The constant name is plural but the attribute text is singular.
            /// </summary>
            public const string MarkerIds = "MarkerId";

            public const string Datapoint = "Datapoint";
            public const string DatapointSubtype = "DatapointSubtype";

            public const string Title = "Title";
            public const string Description = "Description";
            public const string Keywords = "Keywords";
            public const string LicenseAgreement = "LicenseAgreement";
            public const string Author = "Author";
            public const string Protected = "Protected";
        } 

        /// <summary>
        /// Uses the compile-time type's Name, so a generic type keeps its arity suffix, for example
        /// "Foo`1".
        /// </summary>
        public static string ElementName<T>() where T : IElement
        {
            return typeof (T).Name;
        }

        /// <summary>
        /// Uses the runtime type and strips the generic suffix. For a generic element type, this
        /// result can therefore differ from ElementName&lt;T&gt;().
        /// </summary>
        public static string ElementName(IElement element)
        {
            Type type = element.GetType();
            if (type.IsGenericType)
            {
                return type.GetNameWithoutGenericAppendix();
            }

            return type.Name;
        }
    }
}
