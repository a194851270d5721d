/*
 * Serializes a layout into a MemoryStream as one Layout element: a Version attribute, a Worksheets
 * element built by the ToXml overloads, then the runtime layout's own xml, parsed from the stream
 * returned by the runtime persistence saver and embedded as a child. Each worksheet lists its
 * elements and links with their ids and places; attributes built through AsAttribute and the
 * conditional parts are written only where the code supplies them.
 */
namespace Dravevio.LogicController.Gui.Persistence
{
	using System.IO;
	using System.Linq;
	using System.Xml;
	using System.Xml.Linq;

	using Dravevio.LogicController.Extensions;
	using Dravevio.LogicController.Gui.Elements;
	using Dravevio.LogicController.Gui.Extensions;

	/// <summary>
	/// Writes the layout as <see cref="LayoutLoader"/> reads it: the worksheets with the places of their elements and links,
	/// followed by the runtime's own xml of the elements and links.
	/// </summary>
	public class XmlSaver : ISaver
	{
		public Stream Save(Layout layout)
		{
			var stream = new MemoryStream();
			new XElement("Layout",
				new XAttribute("Version", Statics.CurrentLayoutVersion),
				new XElement("Worksheets", layout.Worksheets.Select(ToXml)),
				XElement.Load(new LogicController.Persistence.XmlSaver().Save(layout.RuntimeLayout)))
				.Save(stream);
			return stream.Rewind();
		}

		private static XElement ToXml(Worksheet worksheet)
		{
			// OfType keeps only VisualElement instances, so any other kind of element in the
			// worksheet is not written.
			return new XElement("Worksheet",
				new XAttribute("Name", worksheet.Name),
				new XAttribute("Id", worksheet.Id),
				new XElement("Elements", worksheet.Elements.OfType<VisualElement>().Select(ToXml)),
				new XElement("Links", worksheet.Links.Select(ToXml)));
		}

		private static XElement ToXml(VisualElement element)
		{
			// Both casts may give null; XElement ignores null content, so an element that isn't a
			// layout element gets no Angle or Text, and one without persistable parameters gets no
			// Parameter children.
			var layoutElement = element as IVisualLayoutElement;
			var parameters = element as IPersistableVisualParameters;
			// The tag name comes from the element's runtime type, so reading must map these names
			// back to types. Parameters are written in order without names, and a null value gives
			// an empty Parameter element, keeping the positions aligned.
			return new XElement(element.GetType().GetNameWithoutGenericAppendix(),
				new XAttribute("Id", element.Id),
				element.Remark.AsAttribute("Remark"),
				new XAttribute("X", element.Position.X),
				new XAttribute("Y", element.Position.Y),
				new XAttribute("Width", element.Width),
				new XAttribute("Height", element.Height),
				layoutElement == null ? null : new XAttribute("Angle", layoutElement.RotationAngle),
				layoutElement == null ? null : layoutElement.Text.AsAttribute("Text"),
				parameters == null ? null : parameters.PersistableParameters.Select(parameter => new XElement("Parameter", parameter.Value == null ? null : new XAttribute("Value", parameter.Value.AsXmlString()))));
		}

		private static XElement ToXml(IVisualLink link)
		{
			// Snap points come first and the link's Position is appended last; each point is
			// written as X,Y with XmlConvert, culture-invariant, e.g. snap point (10,20) and
			// position (30.5,40) give "10,20 30.5,40".
			return new XElement("Link",
				new XAttribute("Id", link.Id),
				link.Name.AsAttribute("Name"),
				link.Remark.AsAttribute("Remark"),
				new XAttribute("SnapPoints", string.Join(" ", link.SnapPoints.Concat(new[] { link.Position }).Select(point => XmlConvert.ToString(point.X) + "," + XmlConvert.ToString(point.Y)))));
		}
	}
}
