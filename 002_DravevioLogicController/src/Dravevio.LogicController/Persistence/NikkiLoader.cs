/*
 * Builds a Layout from a stream. An injected factory turns the stream into a runtime info
 * provider, whose version is then checked and whose element counts are checked against com object
 * and web in/out limits. Elements are created next, then the links between them. Load makes a
 * fresh Context and Layout, while LoadInto adds to an existing layout and reuses its context. The
 * context, id mapping, point mapper and element creator are instance fields that each load
 * replaces, so IdMapping reflects only the most recent load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Persistence
{
    public class NikkiLoader : ILoader
    {
        private readonly IComObjectSourceProvider _comObjectSourceProvider;
        private readonly IWebComObjectSourceProvider _webComObjectSourceProvider;
        private readonly IDatapointProvider _datapointProvider;
        private readonly Func<Stream, IContext, IRuntimeInfoProvider> _createProvider;
        private readonly IDateTimeProvider _clock;
        /// <summary>
        /// Set by Load or LoadInto before DoLoad runs; CreateLink resolves elements through this
        /// context's repository.
        /// </summary>
        private IContext _context;
        private PointMapper _pointMapper;
        private ElementCreator _elementCreator;
        private IdMapping _idMapping;

        /// <summary>
        /// When clock is omitted, null is passed on to each Context that Load creates.
        /// </summary>
        public NikkiLoader(IComObjectSourceProvider comObjectSourceProvider, IWebComObjectSourceProvider webComObjectSourceProvider, IDatapointProvider datapointProvider, Func<Stream, IContext, IRuntimeInfoProvider> createProvider, IDateTimeProvider clock = null)
        {
            _comObjectSourceProvider = comObjectSourceProvider;
            _webComObjectSourceProvider = webComObjectSourceProvider;
            _datapointProvider = datapointProvider;
            _createProvider = createProvider;
            _clock = clock;
        }

        public Layout Load(Stream source)
        {
            // Leaves the stream open for the caller.
            return Load(source, false);
        }

        public Layout LoadInto(Stream source, Layout targetLayout)
        {
            // Reusing the target's context lets the new elements share its repository; the stream
            // is not closed, and new com objects are requested.
            _context = targetLayout.Context;
            return DoLoad(source, targetLayout, false, true);
        }

        public Layout Load(Stream source, bool closeStream)
        {
            _context = new Context(_comObjectSourceProvider, _webComObjectSourceProvider, _datapointProvider, _clock);
            _context.ComObjectManager.FreeAll();
            return DoLoad(source, new Layout(_context), closeStream, false);
        }

        private Layout DoLoad(Stream source, Layout layout, bool closeStream, bool useNewComObjects)
        {
            // These helpers are rebuilt on every call, so mappings from an earlier load do not
            // carry into this one.
            _pointMapper = new PointMapper();
            _idMapping = new IdMapping(layout.Repository);
            _elementCreator = new ElementCreator(_context, useNewComObjects, _idMapping);

            // With a null source, the layout comes back without any loaded content and its Hash is
            // left untouched.
            if (source != null)
            {
                var runtime = DoLoad(source, layout);
                If.True(closeStream, source.Close);
                layout.Hash = runtime.Hash;
            }

            return layout;
        }

        /// <summary>
        /// Null until a load has run; afterwards it holds the mapping from the last load.
        /// </summary>
        public IdMapping IdMapping
        {
            get { return _idMapping; }
        }

        private IRuntimeInfoProvider DoLoad(Stream source, Layout layout)
        {
            var runtime = _createProvider(source, _context);
            DoVersionCheck(runtime);

            // ToDictionary throws if two templates share an Id.
            var templates = runtime.Templates.ToDictionary(template => template.Id);
            // Materialised once because it is enumerated twice, first by the limit check and then
            // by element creation.
            var elementInfoProviders = runtime.Elements.ToList();

            // Runs before any element is created, so an overflow throws before the layout changes.
            DoCheckForRestrictedElementsOverflow(elementInfoProviders, layout);

            elementInfoProviders.Foreach(info => CreateElement(layout, info, templates));
            // Links come after all elements because CreateLink looks up both ends by their mapped
            // ids.
            runtime.Links.Foreach(info => CreateLink(layout, info));

            return runtime;
        }

        private void DoCheckForRestrictedElementsOverflow(List<IElementInfoProvider> elementInfoProviders, Layout layout)
        {
            // Counts in/out elements already in the target plus incoming ones whose TypeName
            // equals the simple class name. For example, 3 existing, 2 new and MaxCount 4 give 5 >
            // 4, which throws; a total equal to MaxCount passes.
            var inOutInElements = layout.Repository.GetAll<InElement>().Count() + layout.Repository.GetAll<OutElement>().Count();
            var inOutTypeNameInName = typeof (InElement).Name;
            var inOutTypeNameOutName = typeof (OutElement).Name;
            var newInOutinTheElementInfoProviders = elementInfoProviders.Count(provider => provider.TypeName == inOutTypeNameInName ||  provider.TypeName == inOutTypeNameOutName);
            if (inOutInElements + newInOutinTheElementInfoProviders > _comObjectSourceProvider.MaxCount)
            {
                throw InvalidLayoutDataException.MakeWouldResultInTooManyComObjects(inOutInElements + newInOutinTheElementInfoProviders, _comObjectSourceProvider.MaxCount);
            }

            // Same check for web inputs and outputs, bounded by Statics.SupportedWebObjects.
            var webInOutinElements = layout.Repository.GetAll<WebInputElement>().Count() + layout.Repository.GetAll<WebOutputElement>().Count();

            var webInOutTypeNameInName = typeof (WebInputElement).Name;
            var webInOutTypeNameOutName = typeof (WebOutputElement).Name;
            var newWebInOutinTheElementInfoProviders = elementInfoProviders.Count(provider => provider.TypeName == webInOutTypeNameInName || provider.TypeName == webInOutTypeNameOutName);
            if (webInOutinElements + newWebInOutinTheElementInfoProviders > Statics.SupportedWebObjects)
            {
                throw InvalidLayoutDataException.MakeWouldResultInTooManyWebInOuts(webInOutinElements + newWebInOutinTheElementInfoProviders);
            }
        }

        #region create element

        private void CreateLink(Layout layout, ILinkInfoProvider info)
        {
            // File ids are translated through the id mapping before lookup. FromIndex selects from
            // the source's Outs and ToIndex from the target's Ins.
            var fromElement = _context.Repository.Lookup<IElement>(_idMapping.GetFor(info.FromElement));
            var outPoint = fromElement.Outs[info.FromIndex];

            var toElement = _context.Repository.Lookup<IElement>(_idMapping.GetFor(info.ToElement));
            var inPoint = toElement.Ins[info.ToIndex];

            // The link's own id is mapped as well.
            var link = new Link(outPoint, inPoint, _idMapping.GetFor(info.Id));

            layout.AddLink(link);
        }

        private void CreateElement(Layout layout, IElementInfoProvider elementInfoProvider, Dictionary<Id, IElementTemplate> templates)
        {
            var elementToAdd = _elementCreator.CreatElement(elementInfoProvider, templates);
            _pointMapper.Add(elementToAdd);

            layout.AddElement(elementToAdd, true);
        }

        #endregion

        private static void DoVersionCheck(IRuntimeInfoProvider runtime)
        {
            // A missing version is rejected, and so is any version above CurrentLayoutVersion;
            // older or equal versions load.
            if (!runtime.Version.HasValue)
            {
                throw InvalidLayoutDataException.MakeNoVersionFound();
            }

            if (runtime.Version.Value > Statics.CurrentLayoutVersion)
            {
                throw InvalidLayoutDataException.MakeDifferentVersionFound(runtime.Version.Value);
            }
        }
    }
}
