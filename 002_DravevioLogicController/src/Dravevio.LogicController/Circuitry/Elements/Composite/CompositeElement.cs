using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Persistence;
using Dravevio.LogicController.Persistence.Xml;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// A composite function block: the logic of a template in a repository of its own, whose ins and outs are the template's GuiIn and GuiOut elements ordered by their index
    /// </summary>
    public class CompositeElement : ElementBase, IComposite, IAffectsCalculation
    {
        private IContext _content;
        private IElementTemplate _template;
        private Dictionary<Id, Id> _templateIdMappings = new Dictionary<Id, Id>();

        public CompositeElement(string name, Id id = null)
            : base(name, id)
        {
        }

        public IEnumerable<IElement> CalculationStartPoints => Repository.GetAll<GuiOutElement>().OrderBy(element => element.Index.Value);

        public IObjectRepository Repository => _content.Repository;

        public IElementTemplate Template => _template;

        /// <summary>
        /// The layout XML of the template (its content is zipped with GZip)
        /// </summary>
        public Stream ExtractedContent => new GZipStream(new MemoryStream(_template.ZippedContent), CompressionMode.Decompress).AsSeekable();

        public Dictionary<Id, Id> TemplateIdMappings => _templateIdMappings;

        public void SetTemplate(IElementTemplate template, IDatapointProvider datapointProvider, Dictionary<Id, Id> templateIdMappings)
        {
            _template = template;
            _templateIdMappings = new Dictionary<Id, Id>(templateIdMappings ?? new Dictionary<Id, Id>());
            _content = new Context(new ComObjectSourceProvider(0), new WebComObjectSourceProvider(), datapointProvider);

            new NikkiLoader(_content.ComObjectProvider, _content.WebComObjectProvider, datapointProvider, (stream, _) => new XmlRuntimeInfoProvider(stream))
                .LoadInto(ContentWithMappedIds(), new Layout(_content));

            Ins = Repository.GetAll<GuiInElement>().OrderBy(element => element.Index.Value).Select(element => (IInPoint)new CompositeInPoint(Id, element)).ToArray();
            Outs = Repository.GetAll<GuiOutElement>().OrderBy(element => element.Index.Value).Select(element => (IOutPoint)new CompositeOutPoint(Id, element)).ToArray();
        }

        public void UpdateTemplateIdMappings(Dictionary<Id, Id> templateIdMappings)
        {
            templateIdMappings.Foreach(pair => _templateIdMappings[pair.Key] = pair.Value);
        }

        /// <summary>
        /// The content with the ids of its elements, points and links mapped, so that each instance of a template has ids of its own
        /// </summary>
        private Stream ContentWithMappedIds()
        {
            var content = XDocument.Load(ExtractedContent);
            var runtime = content.Descendants("Runtime").First();

            runtime.Elements("Elements").Concat(runtime.Elements("Links")).Descendants().Attributes()
                .Where(attribute => attribute.Name == "ToElement" || attribute.Name == "FromElement" || attribute.Name == "New" || (attribute.Name == "Id" && attribute.Parent.Name != "Template"))
                .Foreach(attribute => attribute.Value = MapId(Id.Parse(attribute.Value)).AsXmlString());

            var stream = new MemoryStream();
            content.Save(stream);
            return stream.Rewind();
        }

        private Id MapId(Id id)
        {
            Id mapped;
            if (!_templateIdMappings.TryGetValue(id, out mapped))
            {
                mapped = Id.New();
                _templateIdMappings.Add(id, mapped);
            }
            return mapped;
        }

        protected override IComputable CreateComputer()
        {
            return new CompositeComputer(this);
        }

        /// <summary>
        /// The content computes with the clock of the layout the block is in (the editor's simulation brings its own)
        /// </summary>
        internal void FollowClock()
        {
            _content.DateTimeProvider = Context.DateTimeProvider;
        }

        public bool RequiresRecalculation(DateTime now)
        {
            return Repository.GetAll<IAffectsCalculation>().Any(element => element.RequiresRecalculation(now));
        }
    }
}
