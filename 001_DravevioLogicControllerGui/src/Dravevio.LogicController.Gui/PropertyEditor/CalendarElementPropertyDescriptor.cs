/*
 * Exposes a calendar element to the property grid as three properties: name, remark and a calendar
 * parameter object. The Name and Remark setters pass the old value, the new value, this.Set and a
 * lambda that writes the element to ChangeProperty.Do, using the context's command creator. The
 * parameter object is built once in the constructor, and its variant depends on the element type.
 * A weak PropertyChanged listener on the element resets that parameter and raises a change for
 * every property, so the grid rereads all values.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using Dravevio.LogicController.Gui.Commands;
    using Dravevio.LogicController.Gui.Elements;
    using Dravevio.LogicController.Gui.PropertyEditor.Attributes;
    using Dravevio.LogicController.Gui.PropertyEditor.Editors;
    using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

    public class CalendarElementPropertyDescriptor : NotificationObject, IWeakEventListener, IDisposable
    {
        /// <summary>
        /// The wrapped element; it is both the source of all shown values and the only sender that
        /// ReceiveWeakEvent reacts to.
        /// </summary>
        private readonly CalendarElement _element;
        private readonly IPropertyGridContext _context;
        private readonly SimpleCalendarParameter _parameter;

        public CalendarElementPropertyDescriptor(CalendarElement element, IPropertyGridContext context)
        {
            _element = element;
            _context = context;
            _parameter = this.CreateCalendarParameter(element, _context);
            // An empty property name subscribes to changes of any property of the element, and the
            // weak event manager holds only a weak reference to this descriptor.
            System.ComponentModel.PropertyChangedEventManager.AddListener(_element, this, string.Empty);
        }

        private SimpleCalendarParameter CreateCalendarParameter(CalendarElement element, IPropertyGridContext context)
        {
            // Any element that is not a SimpleCalendarElement gets a ComplexCalendarParameter; for
            // an element that is neither, the as cast hands null to that constructor.
            if (!(element is SimpleCalendarElement))
            {
                return new ComplexCalendarParameter(element as ComplexCalendarElement, context.CommandCreator, context.DatatypeQueryProvider.Manager);
            }

            return new SimpleCalendarParameter(element, context.CommandCreator, context.DatatypeQueryProvider.Manager); 
        }

        public CalendarElement GetElement()
        {
            return _element;
        }

        [Editor(typeof(TextboxEditor), typeof(TextboxEditor))]
        [LocalizableDisplayName("PropertyEditorText.NameDisplayName")]
        [LocalizableDescription("PropertyEditorText.NameDescription")]
        [PropertyOrder(1)]
        [CommonPropertiesCategory]
        public string Name
        {
            get
            {
                return _element.Name;
            }

            set
            {
                // The lambda hands ChangeProperty.Do the current name, the new value, this.Set and
                // a writer for the element's Name, so the element is not assigned directly here.
                this.Set(this.Name, value, val =>
                                                {
                                                    ChangeProperty.Do(
                                                        _context.CommandCreator,
                                                        this.Name,
                                                        val,
                                                        this.Set,
                                                        name => _element.Name = name);
                                                });
            }
        }

        [Editor(typeof(TextboxEditor), typeof(TextboxEditor))]
        [LocalizableDisplayName("PropertyEditorText.RemarkDisplayName")]
        [LocalizableDescription("PropertyEditorText.RemarkDescription")]
        [PropertyOrder(2)]
        [CommonPropertiesCategory]
        public string Remark
        {
            get
            {
                return _element.Remark;
            }

            set
            {
                // Same pattern as Name: the current remark, the new value, this.Set and a writer
                // for the element's Remark are handed to ChangeProperty.Do.
                this.Set(
                    this.Remark,
                    value,
                    val =>
                        {
                            ChangeProperty.Do(
                                _context.CommandCreator,
                                this.Remark,
                                val,
                                this.Set,
                                remark => _element.Remark = remark);
                        });
            }
        }

        [Editor(typeof(SimpleCalendarEditor), typeof(SimpleCalendarEditor))]
        [LocalizableDisplayName("PropertyEditorText.SimpleCalendarParameterDisplayName")]
        [LocalizableDescription("PropertyEditorText.SimpleCalendarParameterDescription")]
        [PropertyOrder(3)]
        [ParametersCategory]
        public SimpleCalendarParameter Parameter
        {
            get
            {
                return _parameter;
            }

            // Assignments are discarded; the parameter instance is created once in the constructor
            // and stays the same for the descriptor's lifetime.
            set
            {
            }
        }

        public void Dispose()
        {
            this.RedirectionEndsNow();
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Only events from the wrapped element reset the parameter, and the empty name in
            // OnPropertyChanged tells WPF bindings that all properties changed; true is returned
            // for every sender.
            if (sender == _element)
            {
                this.Parameter.Reset();
                this.OnPropertyChanged(string.Empty);
            }

            return true;
        }
    }
}
