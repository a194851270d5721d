/*
 * Displays one link whose data context is an IVisualLink and keeps its label placed on the route.
 * It listens to the model's PropertyChanged, re-attaching on Loaded and on data context changes
 * and detaching on Unloaded. A Route change recomputes the label position and then runs the
 * registered reroute callbacks. A Name change first updates the label's layout, then recomputes
 * the position. The label control is searched in the visual tree on load, and Model caches the
 * data context on first read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Extensions;

namespace Dravevio.LogicController.Gui.Controls
{
    public class Link : ContentControl
    {
        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof (bool), typeof (Link), new PropertyMetadata(default(bool)));

        /// <summary>
        /// Top-left point of the label, recomputed whenever the route or name changes.
        /// </summary>
        public static readonly DependencyProperty TextPositionProperty =
            DependencyProperty.Register("TextPosition", typeof (Point), typeof (Link),
                new PropertyMetadata(default(Point)));

        public bool IsSelected
        {
            get { return (bool) GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        private FrameworkElement _textControl;
        /// <summary>
        /// Created lazily by the first AdviseReRoute; null means nothing has been registered.
        /// </summary>
        private List<Action> _rerouteCallbacks;
        private IVisualLink _link;
        private ControlEventGuard _events;

        public void AdviseReRoute(Action action)
        {
            if (_rerouteCallbacks == null)
            {
                _rerouteCallbacks = new List<Action>();
            }

            // Duplicates are kept, so an action added twice runs twice per reroute.
            _rerouteCallbacks.Add(action);
        }

        public void UnadviseReRoute(Action action)
        {
            if (_rerouteCallbacks != null)
            {
                // List.Remove drops only the first matching entry and does nothing when the action
                // is absent.
                _rerouteCallbacks.Remove(action);
            }
        }

        public ObservableCollection<Point> RoutePoints
        {
            get { return Model.Route; }
            set { Model.Route = value; }
        }

        public Link()
        {
            _events = new ControlEventGuard(this)
                .WithLoaded(() =>
                {
                    _textControl = FindTextControl();
                    if (_link != null)
                    {
                        // Detaching before attaching keeps a repeated Loaded from subscribing the
                        // handler twice.
                        _link.PropertyChanged -= LinkChanged;
                        _link.PropertyChanged += LinkChanged;
                    }
                }, true)
                .WithUnloaded(() => If.NotNull(_link, () =>
                {
                    _link.PropertyChanged -= LinkChanged;
                }), true)
                .WithContextChanged(OnDataContextChanged, true)
                .Run();
        }

        private void OnDataContextChanged(object oldValue, object newValue)
        {
            if (_link != null)
            {
                _link.PropertyChanged -= LinkChanged;
            }

            // Only a value passing IsConnected replaces _link; otherwise _link is left as it was,
            // after its handler was detached above.
            if (newValue.IsConnected())
            {
                _link = (IVisualLink) newValue;
                _link.PropertyChanged += LinkChanged;
            }
        }

        private void LinkChanged(object sender, PropertyChangedEventArgs e)
        {
            if (DataContext.IsConnected())
            {
                if (e.PropertyName == "Route")
                {
                    // The position is set before the callbacks run, so they see the new
                    // TextPosition.
                    TextPosition = CalculateTextPosition();
                    OnReRouted();
                }
                else if (e.PropertyName == "Name")
                {
                    // Forcing layout first makes the label's DesiredSize reflect the new name
                    // before it is centred.
                    TextControl?.UpdateLayout();
                    TextPosition = CalculateTextPosition();
                }
            }            
        }

        public FrameworkElement TextControl
        {
            get { return _textControl; }
        }

        /// <summary>
        /// Search order is EditableTextBlockControl, then TextBlock, then TextBox; the first found
        /// wins, and the result is null if none exists.
        /// </summary>
        private FrameworkElement FindTextControl()
        {
            var label = this.FindVisualChild<EditableTextBlockControl>();
            if (label != null)
            {
                return label;
            }

            var text = this.FindVisualChild<TextBlock>();
            if (text != null)
            {
                return text;
            }

            var textBox = this.FindVisualChild<TextBox>();
            if (textBox != null)
            {
                return textBox;
            }

            return null;
        }

        private void OnReRouted()
        {
            if (_rerouteCallbacks != null)
            {
                _rerouteCallbacks.ForEach(action => action());
            }
        }

        /// <summary>
        /// Centres the label on the midpoint of the route's middle segment and needs at least two
        /// points. Four points use segment 1 to 2, three use 0 to 1. For start (0,0), end (100,40)
        /// and a 20 by 10 label, the result is (40,15).
        /// </summary>
        private Point CalculateTextPosition()
        {
            var route = Model.Route;

            var middle = route.Count / 2;
            var start = route[middle - 1];
            var end = route[middle];

            var diff = end - start;

            // With no label control, the size counts as zero and the point lands on the segment
            // midpoint itself.
            var width = _textControl?.DesiredSize.Width ?? 0.0;
            var height = _textControl?.DesiredSize.Height ?? 0.0;

            return new Point(
                start.X + diff.X / 2.0 - width / 2.0,
                start.Y + diff.Y / 2.0 - height / 2.0);
        }

        public IVisualLink Model
        {
            get
            {
                // DataContext is read only while _link is null; the cast throws if the context is
                // not an IVisualLink.
                if (_link == null)
                {
                    _link = (IVisualLink) DataContext;
                }

                return _link;
            }
        }

        public Point TextPosition
        {
            get { return (Point) GetValue(TextPositionProperty); }
            set { SetValue(TextPositionProperty, value); }
        }

        public string LinkName
        {
            get { return Model.Name; }
        }

        public IEnumerable SnapPoints
        {
            get { return Model.SnapPoints; }
        }

        public IEnumerable<Point> Route
        {
            get { return Model.Route; }
        }
    }
}
