/*
 * Reads a layout from a stream in two stages. First NikkiLoader builds the runtime layout through
 * a little-endian binary reader. Then each runtime element becomes a visual element created by
 * reflection, and each runtime link becomes a VisualLink, all placed on one worksheet. Elements
 * still at the origin are then laid out automatically by walking chains from their inputs and
 * following output links to the right. The visited-id set is the state shared across that
 * recursive walk and is cleared at the start of each layout pass.
 */
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Engine;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Download;
using Dravevio.LogicController.Persistence;
using Dravevio.LogicController.Persistence.Binary;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using Layout = Dravevio.LogicController.Gui.Layout;

namespace Dravevio.LogicController.Gui.Persistence
{
    public class BinaryLoader : ILoader
    {
        private readonly IComObjectSourceProvider _comObjectSourceProvider;
        private readonly IWebComObjectSourceProvider _webComObjectSourceProvider;
        private readonly IDatapointProvider _datapointProvider;
        private readonly ILogger _logger;
        /// <summary>
        /// Keyed by the string form of each Id, so every element is positioned at most once and
        /// cycles in the link graph stop the recursion.
        /// </summary>
        private readonly HashSet<string> _visitedElementIds = new HashSet<string>();

        public BinaryLoader(IComObjectSourceProvider comObjectSourceProvider, IWebComObjectSourceProvider webComObjectSourceProvider, ILogger logger = null)
        {
            _comObjectSourceProvider = comObjectSourceProvider;
            _webComObjectSourceProvider = webComObjectSourceProvider;
            _datapointProvider = new FakeDatapointProvider();
            _logger = logger ?? new NoLogger();
        }

        public Layout Load(Stream source)
        {
            Circuitry.Layout runtimeLayout = new NikkiLoader(
                _comObjectSourceProvider, _webComObjectSourceProvider, _datapointProvider,
                (stream, ctx) => new BinaryRuntimeInfoProvider(ctx, stream, s => new LittleEndianBinaryReader(s, true), _logger, false),
                null).Load(source);
            source.Rewind();

            Layout layout = new Layout("new restored layout", runtimeLayout.Context, true);
            Worksheet worksheet = new Worksheet("all", new List<IVisualElement>(), new List<IVisualLink>());
            layout.AddWorksheet(worksheet);
            // Elements are populated before links because CreateVisualLink looks up both endpoint
            // elements in layout.Repository.
            runtimeLayout.Elements.Foreach(element =>
                {
                    IVisualElement visualElement = CreateVisualElement(element);
                    layout.Populate(visualElement);
                    worksheet.Elements.Add(visualElement);
                });
            runtimeLayout.Links.Foreach(runtimeLink =>
                {
                    VisualLink visualLink = CreateVisualLink(layout, runtimeLink);
                    worksheet.Links.Add(visualLink);
                    layout.Populate(visualLink);
                });

            MoveElementsOnLayout(layout);

            return layout;
        }

        public Layout LoadInto(Stream stream, Layout targetLayout)
        {
            throw new NotSupportedException();
        }

        private void MoveElementsOnLayout(Layout layout)
        {
            var chains = new ChainBuilder(layout.RuntimeLayout).Build();
            _visitedElementIds.Clear();
            // Each chain input starts one raster unit from the top-left corner and the next input
            // is placed six raster units lower.
            Point location = new Point(Raster.Size, Raster.Size);
            chains.ForEach(chain => chain.Ins.Foreach(@in =>
            {
                SetPositionOfVisualElement(@in.Id, layout, location);
                location = ShiftDown(location);
            }));
        }

        private void SetPositionOfVisualElement(Id elementId, Layout layout, Point location)
        {
            if (!_visitedElementIds.Add(elementId.ToString()))
            {
                return;
            }
            RuntimeElement element = layout.Repository.Get<RuntimeElement>(r => r.Runtime.Id.ToString() == elementId.ToString());
            // Only elements still at (0, 0) get a position. With R = Raster.Size, an input at (R,
            // R) is placed at (11R, R), its first successor at (21R, R) and its second at (21R,
            // 7R). Elements that already have a position keep it, but their successors are still
            // visited.
            if (element.Position.X == 0.0 && element.Position.Y == 0.0)
            {
                location = ShiftRight(location);
                element.Position = location;
            }
            // location is a local copy, so the downward shifts here affect only later siblings and
            // are not seen by the caller.
            element.Runtime.Outs.Where(o => o.IsLinked).Foreach(o => o.LinkIds.ForEach(li =>
            {
                FollowLink(li, layout, location);
                location = ShiftDown(location);
            }));
        }

        private void FollowLink(Id linkId, Layout layout, Point currentPosition)
        {
            Link link;
            // Link ids missing from the runtime repository are skipped without positioning
            // anything.
            if (layout.RuntimeLayout.Repository.TryLookup(linkId, out link))
            {
                SetPositionOfVisualElement(link.InPoint.ElementId, layout, currentPosition);
            }
        }

        private Point ShiftDown(Point p)
        {
            return Point.Add(p, new Vector(0.0, Raster.Size * 6));
        }

        private Point ShiftRight(Point p)
        {
            return Point.Add(p, new Vector(Raster.Size * 10, 0.0));
        }

        private static VisualLink CreateVisualLink(Layout layout, ILink runtimeLink)
        {
            // First throws if the element has no point with the link's point id.
            IVisualInPoint visualInPoint = layout.Repository.Lookup<IVisualRuntimeElement>(runtimeLink.InPoint.ElementId).Ins.First(i => i.Id == runtimeLink.InPoint.Id);
            IVisualOutPoint visualOutPoint = layout.Repository.Lookup<IVisualRuntimeElement>(runtimeLink.OutPoint.ElementId).Outs.First(i => i.Id == runtimeLink.OutPoint.Id);
            return new VisualLink(visualInPoint, visualOutPoint, null, runtimeLink);
        }

        private IVisualElement CreateVisualElement(IElement runtimeElement)
        {
            // The visual type is the first type in the calling assembly whose name, with any
            // generic suffix removed, equals the runtime element's type name; First throws when
            // none matches.
            Type type = Assembly.GetCallingAssembly().GetTypes().First(p => p.GetNameWithoutGenericAppendix() == runtimeElement.GetType().GetNameWithoutGenericAppendix());

            SetName(runtimeElement);
            IList<object> parameters = new List<object>() { runtimeElement.Name, runtimeElement };
            // For elements with a datatype, the datatype becomes the third constructor argument
            // and the generic visual type is closed over it via MakeType.
            if (runtimeElement is IWithDatatype)
            {
                Datatype datatype = (runtimeElement as IWithDatatype).DataType;
                parameters.Add(datatype);
                type = type.MakeType(datatype);
            }
            // Arguments are passed by position to the first constructor found, so that constructor
            // must accept (name, runtime element) followed by the datatype when one applies.
            return (VisualElement)type.GetConstructors().First().Invoke(parameters.ToArray());
        }

        private void SetName(IElement element)
        {
            if (string.IsNullOrEmpty(element.Name))
            {
                // The fallback name is the type name without its generic suffix, with every
                // "Element" removed, so "AndElement" becomes "And".
                element.Name = element.GetType().GetNameWithoutGenericAppendix().Replace("Element", "");
            }
        }
    }
}
