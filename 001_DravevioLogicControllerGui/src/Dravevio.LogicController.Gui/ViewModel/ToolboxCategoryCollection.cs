/*
 * Builds the fixed palette of toolbox categories once, in the constructor, from hard-coded lists
 * of element types, optionally paired with a datatype. Each category gets its own new item
 * collection, an integer priority cast to Order, and the shared message bus. The last two
 * categories instead list composite function blocks. Each of them gets a separate item collection
 * that is filled from _compositeFunctionBlocks and kept in step with it by a listener stored in
 * _redirects. The constructor assigns all three fields before it builds any item, because both
 * item factories read them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Dravevio.LogicController.Gui.CFB;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Messaging;

namespace Dravevio.LogicController.Gui.ViewModel
{
    /// <summary>
    /// Observable list of toolbox categories. Categories are appended in the order written in the
    /// constructor, not in priority order. For example, the marker category with priority 15 is
    /// added second, before the boolean operators with priority 1. Nothing in this class sorts the
    /// list afterwards.
    /// </summary>
    public class ToolboxCategoryCollection : ObservableCollection<ToolboxCategory>
    {
        /// <summary>
        /// Message bus handed to every category, every plain toolbox item and every composite item
        /// built here.
        /// </summary>
        private readonly IMessageBus _message;
        /// <summary>
        /// Source of the composite function block templates. The two block categories mirror its
        /// contents through their own item collections.
        /// </summary>
        private readonly CompositeFunctionBlocks _compositeFunctionBlocks;
        /// <summary>
        /// Marker history passed to every plain toolbox item from CreateToolboxItem. Composite
        /// items are built without it.
        /// </summary>
        private readonly IMarkerHistory _markerHistory;
        /// <summary>
        /// Holds one listener per call to MakeCompositeFunctionBlockCollection, so two after
        /// construction. This list is the only reference this class keeps to those listeners, so
        /// they stay reachable as long as the collection itself does.
        /// </summary>
        private System.Collections.Generic.List<CollectionChangedWeakEventListener<IElementTemplate, ToolboxItem>> _redirects = new System.Collections.Generic.List<CollectionChangedWeakEventListener<IElementTemplate, ToolboxItem>>();


        /// <summary>
        /// Initializes a new instance of the <see cref="T:ToolboxCategoryCollection"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="compositeFunctionBlocks">The composite function blocks.</param>
        /// <param name="markerHistory">The marker history.</param>
        public ToolboxCategoryCollection(IMessageBus message, CompositeFunctionBlocks compositeFunctionBlocks, IMarkerHistory markerHistory)
        {
            // These assignments must come before the first CreateToolboxItem or
            // MakeCompositeFunctionBlockCollection call. Both methods read the fields, and moving
            // the assignments lower would hand null values to the items.
            _message = message;
            _compositeFunctionBlocks = compositeFunctionBlocks;
            _markerHistory = markerHistory;
            //InOutput
            int priority = 0;
            // Thirty entries: the same fifteen datatypes first for InElement, then in the same
            // order for OutElement. Adding a datatype to one half and not the other makes the two
            // lists differ silently.
            var items = new ObservableCollection<ToolboxItem>
                            {
                                CreateToolboxItem(typeof (InElement), Datatype.OneBit),
                                CreateToolboxItem(typeof (InElement), Datatype.FourByteFloat),
                                CreateToolboxItem(typeof (InElement), Datatype.OneByteSigned),
                                CreateToolboxItem(typeof (InElement), Datatype.OneByteUnsigned),
                                CreateToolboxItem(typeof(InElement), Datatype.FourByteUnsigned),                               
                                CreateToolboxItem(typeof (InElement), Datatype.TwoByteUnsigned),
                                CreateToolboxItem(typeof (InElement), Datatype.FourByteSigned),
                                CreateToolboxItem(typeof(InElement), Datatype.TwoByteSigned),                               
                                CreateToolboxItem(typeof (InElement), Datatype.TwoByteFloat),                               
                                CreateToolboxItem(typeof (InElement), Datatype.FourBit),                               
                                CreateToolboxItem(typeof (InElement), Datatype.DateTime),   
                                CreateToolboxItem(typeof (InElement), Datatype.TwoBit),   
                                CreateToolboxItem(typeof (InElement), Datatype.Date),
                                CreateToolboxItem(typeof (InElement), Datatype.Time),
                                CreateToolboxItem(typeof (InElement), Datatype.Color),
                                CreateToolboxItem(typeof(OutElement), Datatype.OneBit),                                
                                CreateToolboxItem(typeof (OutElement), Datatype.FourByteFloat),
                                CreateToolboxItem(typeof (OutElement), Datatype.OneByteSigned),
                                CreateToolboxItem(typeof (OutElement), Datatype.OneByteUnsigned),
                                CreateToolboxItem(typeof(OutElement), Datatype.FourByteUnsigned),                               
                                CreateToolboxItem(typeof (OutElement), Datatype.TwoByteUnsigned),
                                CreateToolboxItem(typeof (OutElement), Datatype.FourByteSigned),
                                CreateToolboxItem(typeof(OutElement), Datatype.TwoByteSigned),                               
                                CreateToolboxItem(typeof (OutElement), Datatype.TwoByteFloat),                               
                                CreateToolboxItem(typeof (OutElement), Datatype.FourBit),                               
                                CreateToolboxItem(typeof (OutElement), Datatype.DateTime),   
                                CreateToolboxItem(typeof (OutElement), Datatype.TwoBit),                             
                                CreateToolboxItem(typeof (OutElement), Datatype.Date),
                                CreateToolboxItem(typeof (OutElement), Datatype.Time),
                                CreateToolboxItem(typeof (OutElement), Datatype.Color),
                            };
            // Priority 0 becomes the Order value of the input and output category. The same
            // pattern of an integer cast to Order repeats for every fixed category below.
            Add(new ToolboxCategory((Order)priority, items, message));

            //Marker
            priority = 15;
            // Reassigning items creates a new collection object. The category added above keeps
            // its own list, and later changes to this variable do not reach it.
            items = new ObservableCollection<ToolboxItem>
                        {
                            CreateToolboxItem(typeof (InMarkerElement)),
                            CreateToolboxItem(typeof (OutMarkerElement))
                        };
            Add(new ToolboxCategory((Order)priority, items, message));

            //Boolean Operator
            priority = 1;
            // Five boolean operator types, all with Datatype.Any. The category gets priority 1,
            // even though it is added after the marker category.
            items = new ObservableCollection<ToolboxItem>
                        {
                            CreateToolboxItem(typeof (AndElement)),
                            CreateToolboxItem(typeof (OrElement)),
                            CreateToolboxItem(typeof (XOrElement)),
                            CreateToolboxItem(typeof (NotElement)),
                            CreateToolboxItem(typeof (OneHotElement))
                        };
            Add(new ToolboxCategory((Order)priority, items, message));

            //Relational Operator
            priority = 2;
            // Six comparison element types with priority 2. None of them is tied to a datatype
            // here.
            items = new ObservableCollection<ToolboxItem>
                        {
                            CreateToolboxItem(typeof (GreaterThanElement)),
                            CreateToolboxItem(typeof (LowerThanElement)),
                            CreateToolboxItem(typeof (EqualElement)),
                            CreateToolboxItem(typeof (NotEqualElement)),                                                
                            CreateToolboxItem(typeof (GreaterEqualElement)),                                                
                            CreateToolboxItem(typeof (LowerEqualElement))                                                
                        };
            Add(new ToolboxCategory((Order)priority, items, message));

            //Function
            priority = 3;
            // Five function element types with priority 3, each built with Datatype.Any.
            items = new ObservableCollection<ToolboxItem>
                        {                            
                                CreateToolboxItem(typeof(MinMaxFinderElement)),
                                CreateToolboxItem(typeof(SimpleMultiplexerElement)),
                                CreateToolboxItem(typeof(MultiplexerElement)),
                                CreateToolboxItem(typeof(GateElement)),
                                CreateToolboxItem(typeof(FilterElement))
                        };
            Add(new ToolboxCategory((Order)priority, items, message));

            //Arthmetic
            priority = 4;
            // Five arithmetic element types with priority 4.
            items = new ObservableCollection<ToolboxItem>
                            {
                                CreateToolboxItem(typeof(AddElement)),
                                CreateToolboxItem(typeof(MultiplicationElement)),
                                CreateToolboxItem(typeof(SubtractionElement)),
                                CreateToolboxItem(typeof(DivisionElement)),
                                CreateToolboxItem(typeof(ModuloElement))
                            };
            Add(new ToolboxCategory((Order)priority, items, message));

            //Timer

            priority = 6;
            // Four timer and calendar element types with priority 6. The priority value 6 follows
            // the one-item category with value 5, which is added further down.
            items = new ObservableCollection<ToolboxItem>
                            {
                                CreateToolboxItem(typeof(DelayElement)),
                                CreateToolboxItem(typeof (StaircaseLightElement)),
                                CreateToolboxItem(typeof (SimpleCalendarElement)),
                                CreateToolboxItem(typeof (ComplexCalendarElement))
                            };
            Add(new ToolboxCategory((Order)priority, items, message));

            //Converter
            priority = 9;
            // The trailing comma in this one-element initializer is allowed by the collection
            // initializer syntax and adds no extra item.
            items = new ObservableCollection<ToolboxItem>
                            {
                                CreateToolboxItem(typeof(ConverterElement)),
                            };
            Add(new ToolboxCategory((Order)priority, items, message));

            //Regelung
            priority = 5;
            // Priority 5 is assigned here, after categories 6 and 9 have already been added. This
            // shows again that Add order and priority are independent.
            items = new ObservableCollection<ToolboxItem>
                            {
                                CreateToolboxItem(typeof(RsFlipFlopElement)),
                            };
            Add(new ToolboxCategory((Order)priority, items, message));

            //Speicher
            priority = 7;
            // Single-entry category with priority 7.
            items = new ObservableCollection<ToolboxItem>
                            {
                                CreateToolboxItem(typeof(CounterElement)),                                
                            };
            Add(new ToolboxCategory((Order)priority, items, message));

            // Unlike its neighbours, this block has no heading comment. Across the whole
            // constructor the integer priorities are 0 to 12, 15 and 16, each used once. The
            // values 13 and 14 do not appear. The two block categories at the end use named Order
            // members instead of integers.
            priority = 10;
            // Single-entry category holding only PidControllerElement, with priority 10.
            items = new ObservableCollection<ToolboxItem>
                            {
                                CreateToolboxItem(typeof(PidControllerElement)),
                            };
            Add(new ToolboxCategory((Order)priority, items, message));

            //Constant
            priority = 8;
            // Fifteen constant entries, one per datatype, in the same order as the input list.
            // Here the type is the open generic definition ConstantElement<>. This class never
            // closes it, so the datatype argument is the only thing that tells these entries
            // apart.
            items = new ObservableCollection<ToolboxItem>
                            {
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.OneBit),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.FourByteFloat),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.OneByteSigned),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.OneByteUnsigned),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.FourByteUnsigned),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.TwoByteUnsigned),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.FourByteSigned),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.TwoByteSigned),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.TwoByteFloat),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.FourBit),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.DateTime),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.TwoBit),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.Date),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.Time),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.Color)
                            };
            // Priority 8 for constants. This category is added after the category with priority
            // 10.
            Add(new ToolboxCategory((Order)priority, items, message));

            //Web
            priority = 16;
            // Thirty web entries in the same layout as the first category: fifteen WebInputElement
            // datatypes, then the same fifteen for WebOutputElement.
            items = new ObservableCollection<ToolboxItem>
                            {
                                CreateToolboxItem(typeof (WebInputElement), Datatype.OneBit),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.FourByteFloat),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.OneByteSigned),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.OneByteUnsigned),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.FourByteUnsigned),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.TwoByteUnsigned),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.FourByteSigned),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.TwoByteSigned),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.TwoByteFloat),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.FourBit),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.DateTime),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.TwoBit),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.Date),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.Time),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.Color),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.OneBit),                                
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.FourByteFloat),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.OneByteSigned),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.OneByteUnsigned),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.FourByteUnsigned),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.TwoByteUnsigned),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.FourByteSigned),
                                CreateToolboxItem(typeof  (WebOutputElement), Datatype.TwoByteSigned),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.TwoByteFloat),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.FourBit),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.DateTime),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.TwoBit),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.Date),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.Time),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.Color),
                            };
            // Priority 16 is the highest integer priority used in this constructor.
            Add(new ToolboxCategory((Order)priority, items, message));

            //Gui
            priority = 11;
            // Thirty GUI entries: fifteen for GuiInElement and the same fifteen, in the same
            // order, for GuiOutElement.
            items = new ObservableCollection<ToolboxItem>
                            {
                                CreateToolboxItem(typeof (GuiInElement), Datatype.OneBit),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.FourByteFloat),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.OneByteSigned),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.OneByteUnsigned),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.FourByteUnsigned),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.TwoByteUnsigned),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.FourByteSigned),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.TwoByteSigned),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.TwoByteFloat),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.FourBit),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.DateTime),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.TwoBit),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.Date),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.Time),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.Color),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.OneBit),                                
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.FourByteFloat),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.OneByteSigned),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.OneByteUnsigned),
                                CreateToolboxItem(typeof  (GuiOutElement), Datatype.FourByteUnsigned),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.TwoByteUnsigned),
                                CreateToolboxItem(typeof  (GuiOutElement), Datatype.FourByteSigned),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.TwoByteSigned),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.TwoByteFloat),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.FourBit),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.DateTime),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.TwoBit),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.Date),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.Time),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.Color),
                            };
            // Priority 11, added after the category with priority 16 above.
            Add(new ToolboxCategory((Order)priority, items, message));

            //Graphic
            priority = 12;
            // Three graphic element types with priority 12, each with Datatype.Any.
            items = new ObservableCollection<ToolboxItem>
                            {
                                CreateToolboxItem(typeof(Label)),
                                CreateToolboxItem(typeof(Rectangle)),
                                CreateToolboxItem(typeof(Line))
                            };
            Add(new ToolboxCategory((Order)priority, items, message));

            // Each of these two lines calls MakeCompositeFunctionBlockCollection separately. The
            // own and imported categories therefore receive distinct collections of distinct
            // ToolboxCompositeItem objects, both built from the same _compositeFunctionBlocks, and
            // each with its own listener in _redirects.
            Add(new OwnBlocksToolboxCategory(Order.OwnFunctionBlocks, MakeCompositeFunctionBlockCollection(), message));
            Add(new ImportedBlocksToolboxCategory(Order.ImportedFunctionBlocks, MakeCompositeFunctionBlockCollection(), message));
        }



        /// <summary>
        /// Creates one ToolboxCompositeItem per template currently in _compositeFunctionBlocks. It
        /// then registers a listener that keeps that list in step with later changes to the source.
        /// Each call returns a new collection, so callers never share one.
        /// </summary>
        private ObservableCollection<ToolboxItem> MakeCompositeFunctionBlockCollection()
        {
            // Initial snapshot. Items are created in the enumeration order of
            // _compositeFunctionBlocks, and an empty source gives an empty collection.
            var items = new ObservableCollection<ToolboxItem>(_compositeFunctionBlocks.Select(template => new ToolboxCompositeItem(template, _message)));
            // The listener receives the source, the target collection, a factory for newly added
            // templates, and a lookup that finds the existing item whose Descriptor equals a given
            // template under ==. Both lambdas capture this call's items, so each listener only
            // touches its own collection. First throws InvalidOperationException when no item
            // matches. The cast throws if the collection ever holds an item that is not a
            // ToolboxCompositeItem.
            _redirects.Add(new CollectionChangedWeakEventListener<IElementTemplate, ToolboxItem>(_compositeFunctionBlocks, items, template => new ToolboxCompositeItem(template, _message), template => items.First(item => ((ToolboxCompositeItem)item).Descriptor == template), null));
            return items;
        }



        /// <summary>
        /// Creates the toolbox item.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="datatype">The datatype.</param>
        private ToolboxItem CreateToolboxItem(Type type, Datatype datatype = Datatype.Any)
        {
            // Every call creates a new ToolboxItem that shares this collection's message bus and
            // marker history. When the caller omits datatype, the item gets Datatype.Any.
            return new ToolboxItem(type, datatype, _message, _markerHistory);
        }
    }
}
