using System;
using System.Collections.ObjectModel;
using System.Linq;
using Dravevio.LogicController.Gui.CFB;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Messaging;

namespace Dravevio.LogicController.Gui.ViewModel
{
    public class ToolboxCategoryCollection : ObservableCollection<ToolboxCategory>
    {
        private readonly IMessageBus _message;
        private readonly CompositeFunctionBlocks _compositeFunctionBlocks;
        private readonly IMarkerHistory _markerHistory;
        private System.Collections.Generic.List<CollectionChangedWeakEventListener<IElementTemplate, ToolboxItem>> _redirects = new System.Collections.Generic.List<CollectionChangedWeakEventListener<IElementTemplate, ToolboxItem>>();


        /// <summary>
        /// Initializes a new instance of the <see cref="T:ToolboxCategoryCollection"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="compositeFunctionBlocks">The composite function blocks.</param>
        /// <param name="markerHistory">The marker history.</param>
        public ToolboxCategoryCollection(IMessageBus message, CompositeFunctionBlocks compositeFunctionBlocks, IMarkerHistory markerHistory)
        {
            _message = message;
            _compositeFunctionBlocks = compositeFunctionBlocks;
            _markerHistory = markerHistory;
            //InOutput
            int priority = 0;
            var items = new ObservableCollection<ToolboxItem>
                            {
                                CreateToolboxItem(typeof (InElement), Datatype.Bool),
                                CreateToolboxItem(typeof (InElement), Datatype.Float),
                                CreateToolboxItem(typeof (InElement), Datatype.Signed),
                                CreateToolboxItem(typeof (InElement), Datatype.Byte),
                                CreateToolboxItem(typeof(InElement), Datatype.UInt32),                               
                                CreateToolboxItem(typeof (InElement), Datatype.UInt16),
                                CreateToolboxItem(typeof (InElement), Datatype.Int32),
                                CreateToolboxItem(typeof(InElement), Datatype.Int16),                               
                                CreateToolboxItem(typeof (InElement), Datatype.SignedInt16ScaledTo100th),                               
                                CreateToolboxItem(typeof (InElement), Datatype.SignedInt32ScaledTo1000th),                               
                                CreateToolboxItem(typeof (InElement), Datatype.DateTime),   
                                CreateToolboxItem(typeof (InElement), Datatype.String),   
                                CreateToolboxItem(typeof (InElement), Datatype.Date),
                                CreateToolboxItem(typeof (InElement), Datatype.Time),
                                CreateToolboxItem(typeof (InElement), Datatype.Color),
                                CreateToolboxItem(typeof(OutElement), Datatype.Bool),                                
                                CreateToolboxItem(typeof (OutElement), Datatype.Float),
                                CreateToolboxItem(typeof (OutElement), Datatype.Signed),
                                CreateToolboxItem(typeof (OutElement), Datatype.Byte),
                                CreateToolboxItem(typeof(OutElement), Datatype.UInt32),                               
                                CreateToolboxItem(typeof (OutElement), Datatype.UInt16),
                                CreateToolboxItem(typeof (OutElement), Datatype.Int32),
                                CreateToolboxItem(typeof(OutElement), Datatype.Int16),                               
                                CreateToolboxItem(typeof (OutElement), Datatype.SignedInt16ScaledTo100th),                               
                                CreateToolboxItem(typeof (OutElement), Datatype.SignedInt32ScaledTo1000th),                               
                                CreateToolboxItem(typeof (OutElement), Datatype.DateTime),   
                                CreateToolboxItem(typeof (OutElement), Datatype.String),                             
                                CreateToolboxItem(typeof (OutElement), Datatype.Date),
                                CreateToolboxItem(typeof (OutElement), Datatype.Time),
                                CreateToolboxItem(typeof (OutElement), Datatype.Color),
                            };
            Add(new ToolboxCategory((Order)priority, items, message));

            //Marker
            priority = 15;
            items = new ObservableCollection<ToolboxItem>
                        {
                            CreateToolboxItem(typeof (InMarkerElement)),
                            CreateToolboxItem(typeof (OutMarkerElement))
                        };
            Add(new ToolboxCategory((Order)priority, items, message));

            //Boolean Operator
            priority = 1;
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
            items = new ObservableCollection<ToolboxItem>
                            {
                                CreateToolboxItem(typeof(ConverterElement)),
                            };
            Add(new ToolboxCategory((Order)priority, items, message));

            //Regelung
            priority = 5;
            items = new ObservableCollection<ToolboxItem>
                            {
                                CreateToolboxItem(typeof(RsFlipFlopElement)),
                            };
            Add(new ToolboxCategory((Order)priority, items, message));

            //Speicher
            priority = 7;
            items = new ObservableCollection<ToolboxItem>
                            {
                                CreateToolboxItem(typeof(CounterElement)),                                
                            };
            Add(new ToolboxCategory((Order)priority, items, message));

            priority = 10;
            items = new ObservableCollection<ToolboxItem>
                            {
                                CreateToolboxItem(typeof(PidControllerElement)),
                            };
            Add(new ToolboxCategory((Order)priority, items, message));

            //Constant
            priority = 8;
            items = new ObservableCollection<ToolboxItem>
                            {
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.Bool),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.Float),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.Signed),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.Byte),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.UInt32),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.UInt16),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.Int32),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.Int16),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.SignedInt16ScaledTo100th),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.SignedInt32ScaledTo1000th),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.DateTime),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.String),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.Date),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.Time),
                                CreateToolboxItem(typeof(ConstantElement<>), Datatype.Color)
                            };
            Add(new ToolboxCategory((Order)priority, items, message));

            //Web
            priority = 16;
            items = new ObservableCollection<ToolboxItem>
                            {
                                CreateToolboxItem(typeof (WebInputElement), Datatype.Bool),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.Float),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.Signed),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.Byte),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.UInt32),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.UInt16),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.Int32),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.Int16),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.SignedInt16ScaledTo100th),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.SignedInt32ScaledTo1000th),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.DateTime),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.String),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.Date),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.Time),
                                CreateToolboxItem(typeof (WebInputElement), Datatype.Color),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.Bool),                                
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.Float),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.Signed),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.Byte),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.UInt32),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.UInt16),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.Int32),
                                CreateToolboxItem(typeof  (WebOutputElement), Datatype.Int16),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.SignedInt16ScaledTo100th),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.SignedInt32ScaledTo1000th),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.DateTime),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.String),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.Date),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.Time),
                                CreateToolboxItem(typeof (WebOutputElement), Datatype.Color),
                            };
            Add(new ToolboxCategory((Order)priority, items, message));

            //Gui
            priority = 11;
            items = new ObservableCollection<ToolboxItem>
                            {
                                CreateToolboxItem(typeof (GuiInElement), Datatype.Bool),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.Float),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.Signed),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.Byte),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.UInt32),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.UInt16),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.Int32),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.Int16),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.SignedInt16ScaledTo100th),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.SignedInt32ScaledTo1000th),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.DateTime),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.String),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.Date),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.Time),
                                CreateToolboxItem(typeof (GuiInElement), Datatype.Color),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.Bool),                                
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.Float),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.Signed),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.Byte),
                                CreateToolboxItem(typeof  (GuiOutElement), Datatype.UInt32),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.UInt16),
                                CreateToolboxItem(typeof  (GuiOutElement), Datatype.Int32),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.Int16),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.SignedInt16ScaledTo100th),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.SignedInt32ScaledTo1000th),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.DateTime),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.String),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.Date),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.Time),
                                CreateToolboxItem(typeof (GuiOutElement), Datatype.Color),
                            };
            Add(new ToolboxCategory((Order)priority, items, message));

            //Graphic
            priority = 12;
            items = new ObservableCollection<ToolboxItem>
                            {
                                CreateToolboxItem(typeof(Label)),
                                CreateToolboxItem(typeof(Rectangle)),
                                CreateToolboxItem(typeof(Line))
                            };
            Add(new ToolboxCategory((Order)priority, items, message));

            Add(new OwnBlocksToolboxCategory(Order.OwnFunctionBlocks, MakeCompositeFunctionBlockCollection(), message));
            Add(new ImportedBlocksToolboxCategory(Order.ImportedFunctionBlocks, MakeCompositeFunctionBlockCollection(), message));
        }



        private ObservableCollection<ToolboxItem> MakeCompositeFunctionBlockCollection()
        {
            var items = new ObservableCollection<ToolboxItem>(_compositeFunctionBlocks.Select(template => new ToolboxCompositeItem(template, _message)));
            _redirects.Add(new CollectionChangedWeakEventListener<IElementTemplate, ToolboxItem>(_compositeFunctionBlocks, items, template => new ToolboxCompositeItem(template, _message), template => items.First(item => ((ToolboxCompositeItem)item).Descriptor == template), null));
            return items;
        }



        /// <summary>
        /// Creates the toolbox item.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="datatype">The datatype.</param>
        private ToolboxItem CreateToolboxItem(Type type, Datatype datatype = Datatype.Unknown)
        {
            return new ToolboxItem(type, datatype, _message, _markerHistory);
        }
    }
}
