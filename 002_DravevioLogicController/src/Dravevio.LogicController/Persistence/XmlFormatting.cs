/*
 * Creates an XmlWriter with defaults of two-space indentation, fragment conformance and an open
 * underlying stream, and an optional callback may override them.
 */
using System;
using System.IO;
using System.Xml;

namespace Dravevio.LogicController.Persistence
{
    public static class XmlFormatting
    {
        public static XmlWriter CreateWriter(Stream stream, Action<XmlWriterSettings> modifySettings = null)
        {
            // With CloseOutput false, disposing the writer leaves the caller's stream open.
            var settings = new XmlWriterSettings
            {
                CloseOutput = false,
                ConformanceLevel = ConformanceLevel.Fragment,
                Indent = true,
                IndentChars = "  ",
            };

            // Runs after the defaults are set, so the callback's changes take precedence.
            if (modifySettings != null)
            {
                modifySettings(settings);
            }

            return XmlWriter.Create(stream, settings);
        }
    }
}
