/*
 * Reads a GUI layout from one stream in two passes. First a NikkiLoader builds the runtime
 * circuitry and its id mapping. Then the stream is rewound and parsed as XML to create worksheets,
 * visual elements and links that wrap the runtime objects, translating persisted ids through that
 * mapping. Elements come before links because links look up their visual endpoints in the layout
 * repository. LoadInto merges into an existing layout inside a snapshot and widens the known
 * templates with the target's composites.
 */
namespace Dravevio.LogicController.Gui.Persistence
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Windows;
	using System.Xml;
	using System.Xml.Linq;

	using Dravevio.LogicController.Circuitry;
	using Dravevio.LogicController.Extensions;
	using Dravevio.LogicController.Gui.Elements;
	using Dravevio.LogicController.Persistence;
	using Dravevio.LogicController.Persistence.Xml;
	using Layout = Dravevio.LogicController.Gui.Layout;

	public class LayoutLoader : ILoader
	{
		private readonly IComObjectSourceProvider _comObjectSourceProvider;
		private readonly IWebComObjectSourceProvider _webComObjectSourceProvider;
		private readonly IDatapointProvider _datapointProvider;
		/// <summary>
		/// Passed to every XmlRuntimeInfoProvider; LoadInto replaces it with itself plus the target
		/// layout's composite templates.
		/// </summary>
		private IEnumerable<IElementTemplate> _existingTemplates;
		/// <summary>
		/// Replaced by the mapping of the most recent runtime pass; worksheet, element and link ids
		/// read from XML are translated through it.
		/// </summary>
		private IdMapping _idMapping;

		public LayoutLoader(IComObjectSourceProvider comObjectSourceProvider, IWebComObjectSourceProvider webComObjectSourceProvider, IDatapointProvider datapointProvider, IEnumerable<IElementTemplate> existingTemplates = null)
		{
			_comObjectSourceProvider = comObjectSourceProvider;
			_webComObjectSourceProvider = webComObjectSourceProvider;
			_datapointProvider = datapointProvider;
			_existingTemplates = existingTemplates;
			_idMapping = new IdMapping(null);
		}

		public Layout Load(Stream source)
		{
			return DoLoad(source, (loader, stream) => loader.Load(stream), ctx => new Layout("", ctx, true));
		}

		private Layout DoLoad(Stream source, Func<NikkiLoader, Stream, Circuitry.Layout> loadCircuitry, Func<IContext, Layout> getLayout)
		{
			try
			{
				var loader = new NikkiLoader(_comObjectSourceProvider, _webComObjectSourceProvider, _datapointProvider, (stream, _) => new XmlRuntimeInfoProvider(stream, _existingTemplates), null);
				var runtimeLayout = loadCircuitry(loader, source);

				_idMapping = loader.IdMapping;

				// The runtime pass has already read the stream, so it must start over before the
				// XML pass.
				source.Rewind();

				var layout = getLayout(runtimeLayout.Context);

				var settings = new XmlReaderSettings
				{
					CloseInput = true,
					IgnoreWhitespace = true,
					ConformanceLevel = ConformanceLevel.Fragment,
				};
				var dataXml = XmlReader.Create(source, settings);
				// Only the first Layout element is read; if it is absent, no worksheets are loaded
				// and no version check happens.
				if (dataXml.ReadToFollowing("Layout"))
				{
					DoVersionCheck(dataXml);
					if (dataXml.ReadToFollowing("Worksheets"))
					{
						while (dataXml.Read())
						{
							if (dataXml.NodeType == XmlNodeType.Element && dataXml.LocalName == "Worksheet")
							{
								LoadWorksheet(dataXml, layout, runtimeLayout);
							}
						}
					}
				}

				// bind input-output markers

				layout.Repository.GetAll<Gui.Elements.InMarkerElement>(null).Foreach(element =>
				{
					// This runs only after every worksheet is loaded, so markers on different
					// worksheets can find each other in the repository.
					element.BindOutMarker(layout.Repository);
				});
				layout.Repository.GetAll<Gui.Elements.OutMarkerElement>(null).Foreach(element =>
				{
					element.BindInMarkers(layout.Repository);
				});

				return layout;
			}
			catch (InvalidLayoutDataException)
			{
				// Rethrown as is so it is not wrapped a second time by the general handler below.
				throw;
			}
			catch (Exception ex)
			{
				// Any other failure, such as a missing element type or a bad number, is wrapped as
				// a generic layout-data error.
				throw InvalidLayoutDataException.MakeGeneric(ex);
			}
		}

		public Layout LoadInto(Stream source, Layout targetLayout)
		{
			// Distinct keeps a template that is both already known and used in the target from
			// appearing twice.
			_existingTemplates = (_existingTemplates ?? Enumerable.Empty<IElementTemplate>()).Concat(targetLayout.Elements
				.OfType<IVisualRuntimeElement>()
				.Where(element => element.Runtime is IComposite)
				.Select(element => ((IComposite) element.Runtime).Template))
				.Distinct();

			// A layout with exactly one worksheet and no elements counts as a blank placeholder
			// and is removed after loading; with two worksheets, or any element, nothing is
			// removed.
			var templateWorksheet = targetLayout.Worksheets.Count() == 1 && !targetLayout.Elements.Any()
				? targetLayout.Worksheets.First()
				: null;

			using (var snapshot = targetLayout.TakeSnapshot())
			{
				// getLayout returns the target itself, so loaded worksheets are added to it rather
				// than to a new layout.
				var layout = DoLoad(source, (loader, stream) => loader.LoadInto(stream, targetLayout.RuntimeLayout), _ => targetLayout);

				if (templateWorksheet != null)
					layout.RemoveWorksheet(templateWorksheet);

				// Apply runs only when TakeSnapshot returned a snapshot.
				If.NotNull(snapshot,
					() => snapshot.Apply());

				return layout;
			}
		}

		private static void DoVersionCheck(XmlReader reader)
		{
			var version = reader.GetAttribute("Version", string.Empty);

			// A missing or empty Version attribute is rejected.
			if (string.IsNullOrEmpty(version))
				throw InvalidLayoutDataException.MakeNoVersionFound();

			var versionNumber = XmlConvert.ToUInt32(version);
			// Older or equal versions load; newer ones are rejected. For example, with a current
			// version of 3, a file marked 4 throws. A non-numeric or negative value makes ToUInt32
			// throw, and DoLoad wraps that error.
			if (versionNumber > Statics.CurrentLayoutVersion)
				throw InvalidLayoutDataException.MakeDifferentVersionFound(versionNumber);
		}

		private void LoadWorksheet(XmlReader dataXml, Layout layout, Circuitry.Layout runtimeLayout)
		{
			if (dataXml.LocalName == "Worksheet")
			{
				// The subtree confines the later ReadToFollowing calls to this worksheet, so they
				// cannot run into the next one.
				var worksheetXml = dataXml.ReadSubtree();
				worksheetXml.MoveToContent();

				CreateWorksheet(layout, runtimeLayout, worksheetXml);
			}
		}

		private void CreateWorksheet(Layout layout, Circuitry.Layout runtimeLayout, XmlReader worksheetXml)
		{
			var name = worksheetXml.GetAttribute("Name");
			var id = _idMapping.GetFor(Id.Parse(worksheetXml.GetAttribute("Id")));
			var worksheet = new Worksheet(name, null, null)
			{
				Id = id,
			};
			layout.AddWorksheet(worksheet, -1);
			// Elements must precede Links in the XML, since the reader only moves forward and
			// links need the visual elements to be populated already.
			if (worksheetXml.ReadToFollowing("Elements"))
			{
				var elementsXml = worksheetXml.ReadSubtree();
				elementsXml.MoveToContent();

				LoadElements(elementsXml, worksheet, layout, runtimeLayout);
			}
			if (worksheetXml.ReadToFollowing("Links"))
			{
				var linksXml = worksheetXml.ReadSubtree();
				linksXml.MoveToContent();

				LoadLinks(linksXml, worksheet, layout, runtimeLayout);
			}

		}

		private void LoadElements(XmlReader elementsXml, Worksheet worksheet, Layout layout, Circuitry.Layout runtimeLayout)
		{
			// The loop ends at the first node that is not an element, normally the closing
			// Elements tag.
			while (elementsXml.Read() && elementsXml.NodeType == XmlNodeType.Element)
			{
				// The XML element name is matched to a type name in the calling assembly, ignoring
				// the generic suffix; First throws when no type matches.
				var elementType = Assembly.GetCallingAssembly().GetTypes()
					.First(p => p.GetNameWithoutGenericAppendix() == elementsXml.LocalName);

				// Loading the subtree consumes the whole element, so the next Read lands on its
				// sibling.
				var elementXml = XElement.Load(elementsXml.ReadSubtree());
				var visualElement = CreateElement(elementType, elementXml, runtimeLayout);

				if (visualElement is Gui.Elements.CompositeElement)
				{
					((Gui.Elements.CompositeElement) visualElement).Bind(layout.Repository);
				}

				if (visualElement is IPersistableVisualParameters)
				{
					LoadParameters(elementXml, ((IPersistableVisualParameters) visualElement));
				}

				layout.Populate(visualElement);

				worksheet.Elements.Add(visualElement);
			}

		}

		private VisualElement CreateElement(Type elementType, XElement elementXml, Circuitry.Layout runtimeLayout)
		{
			VisualElement visualElement;
			IElement runtimeElement;
			// If the persisted id maps to a runtime element, the visual wraps it. Its constructor
			// gets the name and the element, plus the data type for typed elements, whose generic
			// type is then closed over that data type. Otherwise a plain layout element is built
			// with angle and text.
			if (runtimeLayout.Repository.TryLookup(_idMapping.GetFor(elementXml.Value<Id>("Id")), out runtimeElement))
			{
				var ctorParameters = new List<object> { runtimeElement.Name, runtimeElement };
				if (runtimeElement is IWithDatatype)
				{
					var dataType = ((IWithDatatype) runtimeElement).DataType;
					ctorParameters.Add(dataType);
					elementType = elementType.MakeType(dataType);
				}
				// Only the first constructor is used, so it must accept exactly this argument
				// list.
				visualElement = (VisualElement) elementType.GetConstructors().First().Invoke(ctorParameters.ToArray());
			}
			else
			{
				visualElement = (LayoutElement) elementType.GetConstructors().First().Invoke(new object[0]);
				(visualElement as LayoutElement).RotationAngle = elementXml.Value<double>("Angle");
				(visualElement as LayoutElement).Text = elementXml.Value<string>("Text");
			}

			visualElement.Remark = elementXml.Value<string>("Remark");
			visualElement.Height = elementXml.Value<double>("Height");
			visualElement.Width = elementXml.Value<double>("Width");
			visualElement.Position = new Point(elementXml.Value<double>("X"), elementXml.Value<double>("Y"));

			return visualElement;
		}

		private void LoadParameters(XElement elementXml, IPersistableVisualParameters element)
		{
			var parameters = element.PersistableParameters.ToArray();

			// Matching is by position: the i-th Parameter sets the i-th persistable parameter, and
			// one without Value leaves it unchanged. There must not be more Parameter elements
			// than parameters.
			elementXml.Descendants("Parameter").For((i, param) =>
			{
				param.DoIfHasValue<string>("Value", valueString =>
				{
					parameters[i].Value = valueString.XmlValue(parameters[i].Type);
				});
			});
		}

		private void LoadLinks(XmlReader linksXml, Worksheet worksheet, Layout layout, Circuitry.Layout runtimeLayout)
		{
			// Collects the runtime links that have their own Link XML, to tell which referenced
			// links still lack a visual.
			IList<ILink> links = new List<ILink>();
			while (linksXml.Read() && linksXml.NodeType == XmlNodeType.Element)
			{
				var singleLinkXml = XElement.Load(linksXml.ReadSubtree());
				CreateVisualLink(singleLinkXml, layout, runtimeLayout, @new =>
				{
					AddLink(worksheet, layout, @new);

					links.Add(@new.Runtime);
				});
			}
			// Gathers the link ids of every linked in and out point of the runtime elements on
			// this worksheet.
			var linkIdsOfInPoints = worksheet.Elements.OfType<IVisualRuntimeElement>()
				.SelectMany(e => e.Runtime.Ins
					.Where(p => p.IsLinked)
					.Select(i => i.LinkId)
				)
				.ToArray();
			var linkIdsOfOutPoints = worksheet.Elements.OfType<IVisualRuntimeElement>()
				.SelectMany(e => e.Runtime.Outs
					.Where(o => o.IsLinked)
					.SelectMany(o => o.LinkIds)
				)
				.ToArray();
			var allLinkIds = linkIdsOfInPoints.Concat(linkIdsOfOutPoints).Distinct().ToList();

			// Referenced links without XML get a dummy with no snap points. For example, if points
			// reference A, B and C but only A and B are persisted, a visual is created for C.
			allLinkIds.Except(links.Select(l => l.Id))
				.Foreach(linkId =>
				{
					CreateVisualLink(CreateLinkDummy(linkId), layout, runtimeLayout, @new =>
					{
						AddLink(worksheet, layout, @new);
					});
				});
		}

		private void AddLink(Worksheet worksheet, Layout layout, VisualLink @new)
		{
			worksheet.Links.Add(@new);
			layout.Populate(@new);
		}

		private static XElement CreateLinkDummy(Id i)
		{
			return new XElement("Link",
				new XAttribute("Id", i),
				new XAttribute("SnapPoints", ""));
		}

		private void CreateVisualLink(XElement linksXml, Layout layout, Circuitry.Layout runtimeLayout, Action<VisualLink> createdLinkAction)
		{
			var runtimeId = _idMapping.GetFor(linksXml.Value<Id>("Id"));
			var runtimeLink = runtimeLayout.Repository.Lookup<Link>(runtimeId);
			// Both endpoint elements must already be populated in the GUI repository, or First
			// throws.
			var visualInPoint = layout.Repository.Lookup<IVisualRuntimeElement>(runtimeLink.InPoint.ElementId).Ins.First(i => i.Id == runtimeLink.InPoint.Id);
			var visualOutPoint = layout.Repository.Lookup<IVisualRuntimeElement>(runtimeLink.OutPoint.ElementId).Outs.First(i => i.Id == runtimeLink.OutPoint.Id);
			var linkPersisted = new VisualLink(visualInPoint, visualOutPoint, null, runtimeLink)
			{
				Name = ((string) linksXml.Attribute("Name")),
				Remark = ((string) linksXml.Attribute("Remark")),
			};
			linkPersisted.InitSnapPoints(BuildSnapPoints(linksXml));

			createdLinkAction(linkPersisted);
		}

		private static List<Point> BuildSnapPoints(XElement linksXml)
		{
			// SnapPoints holds space-separated x,y pairs parsed culture-invariantly: "10,20
			// 30.5,40" gives (10,20) and (30.5,40). A missing or empty attribute gives an empty
			// list.
			var snapPointString = linksXml.Attribute("SnapPoints");
			if (snapPointString != null && !string.IsNullOrEmpty(snapPointString.Value))
			{
				var snapPointStringList = snapPointString.Value.Split(' ');
				return
					new List<Point>(
						snapPointStringList.Select(s =>
						{
							var x = XmlConvert.ToDouble(s.Split(',')[0]);
							return new Point(x, XmlConvert.ToDouble(s.Split(',')[1]));
						})
						.ToArray()
					);

			}
			return new List<Point>();
		}
	}
}
