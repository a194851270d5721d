/*
 * A toolbox entry for one element type paired with one data type. The constructor reads the title,
 * neutral name and image for the type and subscribes to FilterMessage on the bus. Visibility is a
 * predicate that each filter message replaces, followed by a change notification for IsVisible.
 * LocalizedName prefers a static ElementText string named after the data type and otherwise falls
 * back to Title. The create command sends the type, data type, drop position and marker history as
 * one message.
 */
namespace Dravevio.LogicController.Gui.ViewModel
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    using Dravevio.LogicController.Gui.Attributes;
    using Dravevio.LogicController.Gui.Elements;
    using Dravevio.LogicController.Gui.Messaging;
    using Dravevio.LogicController.Gui.Properties;

    public class ToolboxItem : NotificationObject
    {
        private readonly Type _type;
        private readonly IMessageBus _message;
        private readonly IMarkerHistory _markerHistory;
        /// <summary>
        /// Run on every IsVisible read, so a filter is tested at read time rather than when it is
        /// set. It starts as always-true.
        /// </summary>
        private Func<bool> _visibleFunc;
        private bool _isExpanded;

        public Type Type
        {
            get
            {
                return _type;
            }
        }

        public ToolboxItem(Type type, Datatype dataType, IMessageBus message, IMarkerHistory markerHistory)
        {
            // New items start expanded.
            _isExpanded = true;
            _type = type;
            _message = message;
            this._markerHistory = markerHistory;
            Title = ElementDescriptorAttribute.LocalizedDefaultName(type);
            NeutralDefaulName = ElementDescriptorAttribute.NeutralDefaultName(type);
            DataType = dataType;
            Image = ImageCache.GetImage(type, dataType);

            message.Register<FilterMessage>(OnFilterMessage);
            _visibleFunc = () => true;
        }

        private void OnFilterMessage(FilterMessage message)
        {
            // A null or empty filter shows the item. Otherwise the filter string is captured, and
            // a new Filter is built and matched on each IsVisible read.
            _visibleFunc = string.IsNullOrEmpty(message.Filter) ? new Func<bool>(() => true) : () => PassesFilter(message.Filter);
            OnPropertyChanged(() => IsVisible);
        }

        public bool PassesFilter(string filter)
        {
            var f = new Filter(filter);
            return f.IsMatch(this);
        }

        public Datatype DataType { get; set; }

        public virtual ICommand CreateElementCommand
        {
            get
            {
                // The marker history is passed as given, and composite items pass null for it.
                return new RelayCommand(pos => _message.Send(new CreateElementMessage(_type, DataType, pos != null ? (Point)pos : new Point(Raster.Padding, 0), _markerHistory)));
            }
        }

        public bool IsVisible
        {
            get
            {
                return _visibleFunc();
            }
        }

        public virtual string LocalizedName
        {
            get
            {
                if (DataType != Datatype.Any)
                {
                    // Both names are lowercased before comparing, so case differences do not
                    // matter, and the first matching static public property wins.
                    var propertyInfo = typeof(ElementText).GetProperties(BindingFlags.Static | BindingFlags.Public).FirstOrDefault(pi => pi.Name.ToLowerInvariant() == DataType.ToString().ToLowerInvariant());
                    if (propertyInfo != null)
                    {
                        // The property is static, so no target instance is passed.
                        return (string)propertyInfo.GetValue(null, null);
                    }
                }

                // Reached for Datatype.Any or when no ElementText property matches the data type.
                return Title;
            }
        }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }

            set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        public string Title { get; private set; }

        public string NeutralDefaulName { get; private set; }

        public ImageSource Image { get; private set; }

        public ToolboxCategory ParentCategory { get; set; }
    }
}
