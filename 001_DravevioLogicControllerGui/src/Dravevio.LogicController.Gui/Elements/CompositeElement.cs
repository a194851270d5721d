/*
 * Visual element for a composite block whose pin names come from a layout stored inside the
 * runtime's extracted content. `Initialize` loads that layout, sorts its in and out pin elements
 * by `Index`, and then builds the visual points. While the points are built, `CreateInPoint` and
 * `CreateOutPoint` read names from the sorted arrays by point index. The arrays are cleared again
 * afterwards. Instances are built from an existing runtime, from a template via `FromTemplate`, or
 * by `Create` when cloning; the last two attach the template to a fresh runtime first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Persistence;
using CompositeElementRuntime = Dravevio.LogicController.Circuitry.CompositeElement;

namespace Dravevio.LogicController.Gui.Elements
{
    /// <summary>
    /// Registered with an empty datatype list; the element's name and image come from the named
    /// text resources.
    /// </summary>
    [ElementDescriptor(new Datatype[]{},DefaultNameResourceLocation = "ElementText.CompositeBlockElementName", ImageResourceLocation = "ElementText.CompositeBlockElementImage")]
    public class CompositeElement : RuntimeElement
    {
        // Hold the layout's pin elements only while `Initialize` runs; at any other time they are
        // null.
        GuiInElement[] _guiIns;
        GuiOutElement[] _guiOuts;
        // Set only through `Bind`; `Initialize` loads its own layout but does not store it here.
        private IObjectRepository _layoutRepository;

        // Delegates to the private constructor, using the datapoint provider from the runtime's
        // context.
        public CompositeElement(string name, IElement runtime)
            : this(runtime, runtime.Context.DatapointProvider)
        {
        }

        private CompositeElement(IElement runtime,IDatapointProvider datapointProvider)
            : base(runtime)
        {
            // Wraps the datapoint provider so the layout loader can get the providers it needs
            // from one context.
            var context = new FakeContext(datapointProvider);
            Initialize(context);
        }

        private void Initialize(FakeContext context)
        {
            // Loads the layout stored in the composite runtime's extracted content.
            var layout = new LayoutLoader(context.ComObjectProvider, context.WebComObjectProvider, context.DatapointProvider, null).Load(TypedRuntime<CompositeElementRuntime>().ExtractedContent);

            // Sorting by `Index` makes array position equal the runtime point index that
            // `CreateInPoint` and `CreateOutPoint` receive, so the layout and the runtime must
            // have matching pin counts.
            _guiIns = layout.Repository.GetAll<GuiInElement>().OrderBy(element=>element.Index.Value).ToArray();  
         _guiOuts = layout.Repository.GetAll<GuiOutElement>().OrderBy(element=>element.Index.Value).ToArray();

            // Clears the bound flag, so the `BindToEvents` call inside `InitializeContent`
            // attaches visibility handlers to the points created next.
            UnbindFromEvents();

            InitializeContent();
            
         // After this, creating another point on this instance would dereference null.
         _guiIns = null;
         _guiOuts = null;
        }

        // Creates a fresh runtime titled after the template, attaches the template, and then
        // builds the visual points through the shared `Initialize` path.
        CompositeElement(IElementTemplate template, IDatapointProvider datapointProvider)
            : base(new CompositeElementRuntime(template.MetaInfo.Title, null))
        {
            TypedRuntime<CompositeElementRuntime>().SetTemplate(template, datapointProvider, null);

            var context = new FakeContext(datapointProvider);

            Initialize(context);
        }

        public static CompositeElement FromTemplate(IElementTemplate template, IDatapointProvider datapointProvider)
        {
            return new CompositeElement(template, datapointProvider);
        }

        // Every input is configurable here, unlike the base rule that keeps only points whose
        // visibility can be edited.
        public override IEnumerable<IVisualInPoint> ConfigurableIns
        {
            get { return Ins; }
        }

        protected override IVisualInPoint CreateInPoint(IInPoint point, int index)
        {
            // The long and short descriptions of the layout pin at the same index become the
            // point's names.
            return new VisualInPoint(point, (string)_guiIns[index].LongDescription.Value, (string)_guiIns[index].ShortDescription.Value, this){CanEditVisibility = true};
        }

        protected override IVisualOutPoint CreateOutPoint(IOutPoint point, int index)
        {
            return new VisualOutPoint(point, (string)_guiOuts[index].LongDescription.Value, (string)_guiOuts[index].ShortDescription.Value, this);
        }

        // Metadata comes from the attached template rather than from a type attribute.
        public override MetaInformation MetaInfo
        {
            get
            {
                return TypedRuntime<CompositeElementRuntime>().Template.MetaInfo;
            }
        }

        public IObjectRepository LayoutRepository
        {
            get { return _layoutRepository; }
        }

        // Clone path: a new runtime gets the same template and datapoint provider, and its name
        // comes from `nameProvider`.
        protected override IVisualElement Create(Func<string> nameProvider)
        {
            var runtimeElement = TypedRuntime<CompositeElementRuntime>();
            var newRuntime = new CompositeElementRuntime(nameProvider(),null);
            var datapointProvider = runtimeElement.Context.DatapointProvider;
            newRuntime.SetTemplate(runtimeElement.Template, datapointProvider,null);
            return new CompositeElement(newRuntime,datapointProvider);
        }

        // Left empty, so datatype changes on composite pins trigger no remapping.
        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
        }

        // No point of a composite restricts the datatype of another.
        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return Enumerable.Empty<IVisualConnectionPoint>();
        }

        // Stores the repository returned by `LayoutRepository`; nothing else in this class reads
        // it.
        public void Bind(IObjectRepository repository)
        {
            _layoutRepository = repository;
        }
    }
}
