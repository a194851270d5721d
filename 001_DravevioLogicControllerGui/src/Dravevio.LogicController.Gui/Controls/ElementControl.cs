/*
 * Draws one logic element, taken from the data context, as a rounded body holding its name, an
 * optional sub text and an icon, with labelled input connection points on the left edge and output
 * points on the right. MeasureOverride rebuilds the connection point infos and the body text sizes
 * and writes the resulting size back to the element. ArrangeOverride spaces those infos evenly and
 * shifts the control left. OnRender, hit testing and double-click handling then all read the same
 * cached geometry. While the control is loaded, it listens to the element, its point collections
 * and each point, and re-measures, re-renders or recomputes absolute point positions when they
 * change.
 */
namespace Dravevio.LogicController.Gui.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Dravevio.LogicController.Circuitry;
    using Dravevio.LogicController.Extensions;
    using Dravevio.LogicController.Gui.Elements;
    using Dravevio.LogicController.Gui.Extensions;
    using Dravevio.LogicController.Gui.Messaging;

    /// <summary>
    /// Implements IWeakEventListener so that PropertyChangedEventManager can deliver changes from
    /// the element and its points to ReceiveWeakEvent without those sources keeping the control
    /// alive.
    /// </summary>
    public class ElementControl : UserControl, IWeakEventListener
    {
        /// <summary>
        /// Despite its name, this margin is also used as horizontal and vertical padding around the
        /// body in MeasureBodySize and MeasureOverride.
        /// </summary>
        private const double ConnectorVerticalMargin = 8.0;
        private const double ConnectorToTextMargin = 3.0;
        /// <summary>
        /// This is used only to enlarge connector rectangles for hit testing, not for layout.
        /// </summary>
        private const double BodyToConnectorMargin = 4.0;
        private const double BodyTextSize = 12;
        private const double BodyTextMaxWidth = 150;
        /// <summary>
        /// The name wraps to at most this many lines, while the sub text is limited to
        /// SubTextMaxLinies.
        /// </summary>
        private const int BodyTextMaxLinies = 2;
        private const double SubTextSize = 10;
        private const int SubTextMaxLinies = 1;

        private ControlEventGuard _events;
        private Canvas _container;

        private IVisualRuntimeElement _element;
        /// <summary>
        /// Both lists are cleared and rebuilt on every measure pass, and arrange and render read
        /// them afterwards. Their contents are only current once a measure has run since the last
        /// change to the element's points.
        /// </summary>
        private readonly List<ConnectionPointInfo> _inInfos = new List<ConnectionPointInfo>();
        private readonly List<ConnectionPointInfo> _outInfos = new List<ConnectionPointInfo>();
        /// <summary>
        /// The text sizes are set in MeasureBodySize, but TextBounds is set only in OnRender.
        /// Double-click and EditName therefore use the text rectangle from the last render.
        /// </summary>
        private readonly BodyInfo _bodyInfo = new BodyInfo();
        /// <summary>
        /// These hold the last measured sizes of the input and output columns. A zero size means no
        /// measurement yet, which suppresses the first snap point reset.
        /// </summary>
        private Size _inputSize = new Size(0, 0);
        private Size _outputSize = new Size(0, 0);

        public ElementControl()
        {
            // Registers the data-context, loaded and unloaded handlers through the guard, which is
            // kept in a field for the lifetime of the control.
            _events = new ControlEventGuard(this)
                .WithContextChanged(ContextChanged, initialActive: true)
                .WithLoaded(OnLoaded, initialActive: true)
                .WithUnloaded(OnUnloaded, initialActive: true)
                .Run();
        }

        /// <summary>
        /// Drops every subscription made by AdviseEvents, so an unloaded control stops re-measuring
        /// on model changes.
        /// </summary>
        private void OnUnloaded()
        {
            UnadviseEvents(Element);
        }

        private void OnLoaded()
        {
            if (Element != null)
            {
                // Unsubscribing first keeps a repeated load from adding the collection handlers
                // twice, since += would attach another copy.
                UnadviseEvents(Element);
                AdviseEvents(Element);
            }

            // The tooltip style is looked up in the resources of the enclosing canvas.
            this.ToolTip = new ElementTextToolTip { Style = StylesDictionary.Get<Style>(Container, "Tooltip.Style") };
            this.InputBindings.Add(new MouseBinding { MouseAction = MouseAction.LeftDoubleClick, Command = new RelayCommand(this.LeftDoubleClick) });
            // Runs after loading so the points get absolute positions even if no arrange follows.
            RepositionConnectionPoints();
        }

        private void LeftDoubleClick(object obj)
        {
            // Despite the variable name, the point is in control coordinates after
            // PointFromScreen, which is what GetModelFromClientPoint and TextBounds expect.
            var mousePositionOnScreen = this.PointFromScreen(Behaviors.Mouse.Position);
            var clickedItem = this.GetModelFromClientPoint(mousePositionOnScreen);
            // Only one-bit connection points react to a double click. Their inversion is requested
            // through the canvas message bus rather than changed here, and the method returns so
            // the body check is skipped.
            if (clickedItem is IVisualConnectionPoint && (clickedItem as IVisualConnectionPoint).DataType == Datatype.OneBit)
            {
                (Container as ElementDrawingCanvas).MessageBus.Send(new InvertConnectionPointMessage(clickedItem as IVisualConnectionPoint));
                return;
            }

            var elementClicked = clickedItem as IVisualRuntimeElement;
            if (elementClicked != null)
            {
                var textRect = _bodyInfo.TextBounds;

                // A double click on the body outside the rendered name rectangle does nothing.
                if (textRect.Contains(mousePositionOnScreen))
                {
                    EditName();
                }
            }
        }

        private void EditName()
        {
            var adornerLayer = AdornerLayer.GetAdornerLayer(this);
            // The adorner's callback writes the entered name to the enclosing DiagramItem's Text,
            // not to the element directly.
            adornerLayer.Add(new InplaceAdorner(this, _bodyInfo.TextBounds.Top, name => { this.FindVisualParent<DiagramItem>().Text = name; }));
        }

        /// <summary>
        /// _element is replaced only when the new context is connected. Otherwise it keeps
        /// referring to the previous element after that element has been unsubscribed.
        /// </summary>
        private void ContextChanged(object old, object @new)
        {
            if (old.IsConnected())
            {
                this.UnadviseEvents((IVisualRuntimeElement)old);
            }

            if (@new.IsConnected())
            {
                _element = (IVisualRuntimeElement)@new;
                this.AdviseEvents(_element);
            }
        }

        /// <summary>
        /// Finds the nearest Canvas ancestor and caches it. While the control is outside a visual
        /// tree the lookup yields null and is retried on the next access.
        /// </summary>
        protected Canvas Container
        {
            get
            {
                if (_container == null)
                {
                    _container =this.FindVisualParent<Canvas>();
                }

                return _container;
            }
        }

        /// <summary>
        /// Empty property names register for every property change. Points that exist now are
        /// advised here, while points added later are advised by InPointsChanged and
        /// OutPointsChanged.
        /// </summary>
        private void AdviseEvents(IVisualRuntimeElement element)
        {
            ((INotifyCollectionChanged)element.VisibleIns).CollectionChanged += this.InPointsChanged;
            ((INotifyCollectionChanged)element.VisibleOuts).CollectionChanged += this.OutPointsChanged;
            PropertyChangedEventManager.AddListener(element, this, string.Empty);

            element.VisibleIns.Foreach(this.AdviseConnectionPoint);
            element.VisibleOuts.Foreach(this.AdviseConnectionPoint);
        }

        private void AdviseConnectionPoint(IVisualConnectionPoint point)
        {
            PropertyChangedEventManager.AddListener(point, this, string.Empty);
        }

        private void UnadviseConnectionPoint(IVisualConnectionPoint point)
        {
            PropertyChangedEventManager.RemoveListener(point, this, string.Empty);
        }

        /// <summary>
        /// Forces the full cycle: measure rebuilds the point infos and element size, arrange places
        /// the points, and render redraws.
        /// </summary>
        private void InvalidateAll()
        {
            this.InvalidateMeasure();
            this.InvalidateArrange();
            this.InvalidateVisual();
        }

        /// <summary>
        /// Takes a screen point, unlike GetModelFromClientPoint, which takes control coordinates.
        /// </summary>
        public IId GetModelFromPoint(Point position)
        {
            return this.GetModelFromClientPoint(this.PointFromScreen(position));
        }

        public IId GetModelFromClientPoint(Point position)
        {
            // The body excludes one point-width strip on each side and is checked first, so it
            // wins where it overlaps a connector. Inputs are checked before outputs.
            Rect body = new Rect(new Point(ConnectionPointInfo.PointWidth, 0), new Point(this.ActualWidth - ConnectionPointInfo.PointWidth, this.ActualHeight));
            if (body.Contains(position))
            {
                return Element;
            }

            // Inflating by 4 on every side widens the target. For example, a 6 by 6 rect at (0,10)
            // accepts points from (-4,6) to (10,20).
            ConnectionPointInfo input = _inInfos.FirstOrDefault(info => info.BoundingRect.InflateThis(BodyToConnectorMargin).Contains(position));
            if (input != null)
            {
                return input.Connector;
            }

            ConnectionPointInfo output = _outInfos.FirstOrDefault(info => info.BoundingRect.InflateThis(BodyToConnectorMargin).Contains(position));
            if (output != null)
            {
                return output.Connector;
            }

            return null;
        }

        /// <summary>
        /// Only positions that map to the element or a connector count as hits, so empty space
        /// beside the connectors lets clicks pass to whatever lies underneath.
        /// </summary>
        protected override System.Windows.Media.HitTestResult HitTestCore(System.Windows.Media.PointHitTestParameters hitTestParameters)
        {
            if (this.GetModelFromClientPoint(hitTestParameters.HitPoint) != null)
            {
                return new PointHitTestResult(this, hitTestParameters.HitPoint);
            }

            return null;
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Calls from other threads are re-invoked synchronously on the dispatcher so that
            // invalidation runs on the UI thread. The return value is always true.
            if (!this.CheckAccess())
            {
                return (bool)this.Dispatcher.Invoke(DispatcherPriority.Normal, new Func<Type, object, EventArgs, bool>(this.ReceiveWeakEvent), managerType, sender, e);
            }

            if (managerType == typeof(PropertyChangedEventManager))
            {
                PropertyChangedEventArgs evt = (PropertyChangedEventArgs)e;
                // Element properties are handled only while the data context is connected and the
                // sender is the current element. Any other sender that is a connection point falls
                // to the branch below.
                if (DataContext.IsConnected() && sender == Element)
                {
                    switch (evt.PropertyName)
                    {
                        case "Name": {
                            this.InvalidateAll();
                            break;
                        }

                        case "IsEditMode": {
                            // Opens the in-place editor only when edit mode turns on. Turning it
                            // off does nothing here.
                            If.True(Element.IsEditMode, EditName);
                            break;
                        }

                        case "DatapointTypeFault":
                        case "IsCut": 
                        case "IsSearchResult":
                        case "Image": {
                            this.InvalidateVisual();
                            break;
                        }

                        // A move changes only the absolute positions of the points, not the
                        // layout, so a full re-measure is not needed.
                        case "Position":
                        {
                            RepositionConnectionPoints();
                            break;
                        }

                        case "Height":
                        {
                            this.InvalidateAll();                       //// Refresh positions of in and out points
                            break;
                        }

                        default: break;
                    }
                }
                else if (sender is IVisualConnectionPoint)
                {
                    switch (evt.PropertyName)
                    {
                        case "Position":
                        case "CurrentDataType":
                        case "IsInverted":
                        {
                            this.InvalidateVisual();
                            break;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Requires Element to be set. Each point's centre, in control coordinates, is offset by
        /// the element position and passed through RenderTransform. With position (100,50), a
        /// centre at (3,20) and the arrange translation of minus PointWidth, the result is (103 -
        /// PointWidth, 70).
        /// </summary>
        private void RepositionConnectionPoints()
        {
            Point pos = ((IVisualElement)Element).Position;

            _inInfos.ForEach(info => UpdateRelativePosition(info, pos));
            _outInfos.ForEach(info => UpdateRelativePosition(info, pos));
        }

        private void UpdateRelativePosition(ConnectionPointInfo info, Point offset)
        {
            Point rectCenter = info.BoundingRect.CenterPoint();
            info.SetAbsolutePosition(RenderTransform.Transform(new Point(offset.X + rectCenter.X, offset.Y + rectCenter.Y)));
        }

        /// <summary>
        /// Keeps the per-point subscriptions in step with the collection, then re-measures so the
        /// output column is rebuilt.
        /// </summary>
        private void OutPointsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            e.NewItems.NotNull(() => e.NewItems.OfType<IVisualConnectionPoint>().Foreach(this.AdviseConnectionPoint));
            e.OldItems.NotNull(() => e.OldItems.OfType<IVisualConnectionPoint>().Foreach(this.UnadviseConnectionPoint));
            this.InvalidateAll();
        }

        /// <summary>
        /// Same as OutPointsChanged, for the input collection.
        /// </summary>
        private void InPointsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            e.NewItems.NotNull(() => e.NewItems.OfType<IVisualConnectionPoint>().Foreach(this.AdviseConnectionPoint));
            e.OldItems.NotNull(() => e.OldItems.OfType<IVisualConnectionPoint>().Foreach(this.UnadviseConnectionPoint));
            this.InvalidateAll();
        }

        /// <summary>
        /// Mirrors AdviseEvents, including removing the listener from every point currently in the
        /// collections.
        /// </summary>
        private void UnadviseEvents(IVisualRuntimeElement element)
        {
            ((INotifyCollectionChanged)element.VisibleIns).CollectionChanged -= this.InPointsChanged;
            ((INotifyCollectionChanged)element.VisibleOuts).CollectionChanged -= this.OutPointsChanged;
            PropertyChangedEventManager.RemoveListener(element, this, string.Empty);

            element.VisibleIns.Foreach(this.UnadviseConnectionPoint);
            element.VisibleOuts.Foreach(this.UnadviseConnectionPoint);
        }

        private IVisualRuntimeElement Element
        {
            get
            {
                return _element;               
            }
        }

        /// <summary>
        /// Reads the geometry cached by the last measure and arrange. The body rectangle matches
        /// the one used in hit testing.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Wraps all drawing so that a cut element is painted at reduced opacity.
            using (new CutHandler(Element, drawingContext))
            {
                base.OnRender(drawingContext);

                Brush fillBrush = StylesDictionary.Get<Brush>(Container, "Node.Fill");
                Brush outlineBrush = this.GetOutlineBrush();

                Rect body = new Rect(new Point(ConnectionPointInfo.PointWidth, 0), new Point(this.ActualWidth - ConnectionPointInfo.PointWidth, this.ActualHeight));

                drawingContext.DrawRoundedRectangle(fillBrush, new System.Windows.Media.Pen(outlineBrush, 2), body, 3, 3);

                // The name is centred in the upper half of the body using the measured size. That
                // rectangle is stored for double-click and edit placement.
                _bodyInfo.TextBounds = body.UpperHalf().CenteredRect(_bodyInfo.TextSize.Width, _bodyInfo.TextSize.Height);
                drawingContext.DrawText(
                    TextMeasure.Formatted(
                        Element.Name,
                        BodyTextSize,
                        BodyTextMaxWidth,
                        BodyTextMaxLinies),
                    _bodyInfo.TextBounds.TopLeft);

                Rect centerBody = body.LowerHalf();
                string subText = Element.SubText;
                if (!string.IsNullOrWhiteSpace(subText))
                {
                    // The lower half is lifted by 2 and the sub text is drawn at its top, centred
                    // horizontally. The icon area is then shrunk below it: with a lower half 30
                    // high and sub text 12 high, the icon area starts 12 lower and is 18 high.
                    centerBody.Y -= 2;
                    var subTextSize = _bodyInfo.SubTextSize;
                    Rect subTextRect = centerBody.CenteredRect(subTextSize.Width, subTextSize.Height);
                    drawingContext.DrawText(
                        TextMeasure.Formatted(
                            subText,
                            SubTextSize,
                            subTextSize.Width,
                            SubTextMaxLinies),
                        new Point(
                            subTextRect.Left,
                            centerBody.Top));
                    centerBody.Y += subTextSize.Height;
                    centerBody.Height -= subTextSize.Height;
                }

                // A datapoint type fault replaces the element's own image with the fault image.
                ImageSource icon = Element.DatapointTypeFault.Reason == DatapointTypeFaultReasons.Ok
                    ? Element.Image
                    : StylesDictionary.Get<ImageSource>(Container, "DatapointTypeFaultImage");
                if (IsInElementWithReadGroupAddress(Element))
                {
                    ImageSource readGroupIcon = StylesDictionary.Get<ImageSource>(Container, "ReadGroupAddressImage");
                    // The main icon and the read icon are centred together as one block. The read
                    // icon is placed to the right of the main icon and given the main icon's
                    // height.
                    Rect elementRect = centerBody.CenteredRect(icon.Width + readGroupIcon.Width, icon.Height);

                    Rect iconRect = new Rect(elementRect.Location, new Size(icon.Width, icon.Height));
                    Rect readIconRect = new Rect(new Point(elementRect.Left + icon.Width, elementRect.Y), new Size(readGroupIcon.Width, icon.Height));

                    drawingContext.DrawImage(icon, iconRect);
                    drawingContext.DrawImage(readGroupIcon, readIconRect);
                }
                else
                {
                    Rect imageRect = centerBody.CenteredRect(icon.Width, icon.Height);
                    drawingContext.DrawImage(icon, imageRect);
                }

                foreach (var info in _inInfos)
                {
                    Rect rect = info.BoundingRect;
                    this.DrawConnectionPoint(info, drawingContext);
                    // Input labels use a fixed 7 point size and sit to the right of the point.
                    drawingContext.DrawText(
                        TextMeasure.Formatted(
                            info.Text,
                            7,
                            null,
                            null),
                        new Point(
                            rect.Right + ConnectorToTextMargin,
                            rect.Top));
                }

                foreach (var info in _outInfos)
                {
                    Rect rect = info.BoundingRect;
                    // Output labels are right-aligned against the point by subtracting the
                    // measured text width and the margin from its left edge.
                    drawingContext.DrawText(
                        TextMeasure.Formatted(
                            info.Text,
                            7,
                            null,
                            null),
                        new Point(
                            rect.Left - ConnectorToTextMargin - info.TextSize.Width,
                            rect.Top));
                    this.DrawConnectionPoint(info, drawingContext);
                }
            }
        }

        /// <summary>
        /// Picks the fault image first, then the read-group image for inputs with the read flag,
        /// and otherwise the element's own image.
        /// </summary>
        private ImageSource GetElementIcon(IVisualRuntimeElement element)
        {
            if (element.DatapointTypeFault.Reason != DatapointTypeFaultReasons.Ok)
            {
                return StylesDictionary.Get<ImageSource>(this.Container, "DatapointTypeFaultImage");
            }

            return IsInElementWithReadGroupAddress(element) ? StylesDictionary.Get<ImageSource>(this.Container, "ReadGroupAddressImage") : element.Image;
        }

        private static bool IsInElementWithReadGroupAddress(IVisualRuntimeElement element)
        {
            // This is true only for a GUI InElement whose runtime circuitry InElement has
            // ReadOnInitFlag set on its ComObject.
            return element is Elements.InElement && ((element as Elements.InElement).Runtime as Circuitry.InElement).ComObject.ReadOnInitFlag;
        }

        private void DrawConnectionPoint(ConnectionPointInfo info, DrawingContext drawingContext)
        {
            // An inverted connector is drawn as an outlined circle inside its rect. Other
            // connectors are drawn as a plain rect filled with the data type colour.
            if (info.Connector.IsInverted)
            {
                drawingContext.DrawEllipse(
                    StylesDictionary.Get<Brush>(Container, "Connector.Inverted.Fill"),
                    new System.Windows.Media.Pen(StylesDictionary.Get<Brush>(Container, "Connector.Inverted.Outline"), 1),
                    info.BoundingRect.CenterPoint(),
                    info.PointSize.Width / 2,
                    info.PointSize.Height / 2);
            }
            else
            {
                drawingContext.DrawRectangle(
                    info.DataTypeColor,
                    null,
                    info.BoundingRect);
            }
        }

        private Brush GetOutlineBrush()
        {
            // Priority is: selected search result, then search result, then selected, then
            // unselected. Both search checks cast the element to ISearchable.
            if (Element.IsSelected && (Element as ISearchable).IsSearchResult)
            {
                return StylesDictionary.Get<Brush>(Container, "Node.Outline.ActiveSearchResult");
            }

            if ((Element as ISearchable).IsSearchResult)
            {
                return StylesDictionary.Get<Brush>(Container, "Node.Outline.SearchResult");
            }
            else if (Element.IsSelected)
            {
                return StylesDictionary.Get<Brush>(Container, "Node.Outline.Selected");
            }
            else
            {
                return StylesDictionary.Get<Brush>(Container, "Node.Outline.Unselected");
            }
        }

        /// <summary>
        /// Spaces the points evenly: the height left after the points is split into count + 1 equal
        /// gaps. With a height of 100 and 3 points of height 10, each gap is 17.5 and the tops fall
        /// at 17.5, 45 and 72.5. The count comes from VisibleIns, while the loop walks the infos
        /// built in the last measure.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            int pointsLeft = Element.VisibleIns.Count();
            double remainingVSpace = arrangeBounds.Height - pointsLeft * ConnectionPointInfo.PointHeight; 
            double spaceFactor = remainingVSpace / (pointsLeft + 1);
            double sumSpace = spaceFactor;

            foreach (var info in _inInfos)
            {
                var pos = new Point(0, sumSpace);
                info.SetTopLeft(pos);

                sumSpace += (spaceFactor + ConnectionPointInfo.PointHeight);
            }

            pointsLeft = Element.VisibleOuts.Count();
            remainingVSpace = arrangeBounds.Height - pointsLeft * ConnectionPointInfo.PointHeight;
            spaceFactor = remainingVSpace / (pointsLeft + 1);
            sumSpace = spaceFactor;

            foreach (var info in _outInfos)
            {
                // Output points sit flush with the right edge of the arranged width.
                var pos = new Point(arrangeBounds.Width - info.PointSize.Width, sumSpace);
                info.SetTopLeft(pos);

                sumSpace += (spaceFactor + ConnectionPointInfo.PointHeight);
            }

            this.RenderTransform = new TranslateTransform(-ConnectionPointInfo.PointWidth, 0);      //// move out in-points to left
            // This runs after RenderTransform is assigned, so the absolute positions include the
            // left shift.
            RepositionConnectionPoints();

            return arrangeBounds;
        }

        /// <summary>
        /// Returns zero without a data context. Otherwise the width is the body plus padding plus
        /// both point columns, and it is at least four raster units plus two point widths. The
        /// height is the largest of the minimum, the body and each column.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            if (this.DataContext == null)
            {
                return new Size(0, 0);
            }

            double minWidth = 4 * Raster.Size;
            double minHeight = 4 * Raster.Size;
            
            Size bodyDesiredSize = this.MeasureBodySize();
            Size inPointsSize = this.MeasureInPoints();
            Size outPointsSize = this.MeasureOutPoints();

            Size desiredSize = new Size(
                Math.Max(bodyDesiredSize.Width + ConnectorVerticalMargin + inPointsSize.Width + outPointsSize.Width, minWidth + 2 * ConnectionPointInfo.PointWidth),
                new[] { minHeight, bodyDesiredSize.Height, inPointsSize.Height, outPointsSize.Height}.Max());

            // Measuring has a side effect: the model's Width and Height follow the measured
            // layout.
            this._element.Width = desiredSize.Width;
            this._element.Height = desiredSize.Height;

            this.RemoveSnappointsFromInputLinks(inPointsSize);
            this.RemoveSnappointsFromOutputLinks(outPointsSize);

            return desiredSize;
        }

        /// <summary>
        /// When the input column size changes after a real previous measure, every link attached to
        /// a linked input resets its snap points, since the connector positions have moved. Inputs
        /// carry a single LinkId.
        /// </summary>
        private void RemoveSnappointsFromInputLinks(Size inPointSize)
        {
            if (inPointSize != _inputSize && _inputSize != new Size(0, 0))
            {
                IEnumerable<Id> links = this.Element.VisibleIns
                    .Where(i => i.IsLinked)
                    .Select(i => i.LinkId);

                this.Element.Worksheet.Links
                    .Where(li => links.Contains(li.Id))
                    .Foreach(li => li.ResetSnapPoints());
            }

            _inputSize = inPointSize;
        }

        private void RemoveSnappointsFromOutputLinks(Size theSize)
        {
            // Outputs can feed several links, so all of each output's LinkIds are collected.
            if (theSize != _outputSize && _outputSize != new Size(0, 0))
            {
                IEnumerable<Id> links = this.Element.VisibleOuts
                    .Where(i => i.IsLinked)
                    .SelectMany(i => i.LinkIds);

                this.Element.Worksheet.Links
                    .Where(li => links.Contains(li.Id))
                    .Foreach(li => li.ResetSnapPoints());
            }

            _outputSize = theSize;
        }

        /// <summary>
        /// Rebuilds the input infos. The width is the widest label plus text margin plus point
        /// width. The height sums, for each row, the larger of the label height and the point
        /// height, then adds count + 1 margins. Two rows of height 10 give 20 + 24 = 44.
        /// </summary>
        private Size MeasureInPoints()
        {
            _inInfos.Clear();

            double maxTextWidth = 0;
            double sumTextHeight = 0;

            foreach (var point in Element.VisibleIns)
            {
                var info = new ConnectionPointInfo(point);
                _inInfos.Add(info);

                maxTextWidth = Math.Max(info.TextSize.Width, maxTextWidth);
                sumTextHeight += Math.Max(info.TextSize.Height, info.PointSize.Height);
            }

            sumTextHeight += ((Element.VisibleIns.Count() + 1) * ConnectorVerticalMargin);   //// enables uniform vertical space between in-points

            return new Size(maxTextWidth + ConnectorToTextMargin + ConnectionPointInfo.PointWidth, sumTextHeight);
        }

        /// <summary>
        /// Same calculation as MeasureInPoints, for the output points.
        /// </summary>
        private Size MeasureOutPoints()
        {
            _outInfos.Clear();
            double maxTextWidth = 0;
            double sumTextHeight = 0;

            foreach (var point in Element.VisibleOuts)
            {
                var info = new ConnectionPointInfo(point);
                _outInfos.Add(info);

                maxTextWidth = Math.Max(info.TextSize.Width, maxTextWidth);
                sumTextHeight += Math.Max(info.TextSize.Height, info.PointSize.Height);
            }

            sumTextHeight += ((Element.VisibleOuts.Count() + 1) * ConnectorVerticalMargin);   //// enables uniform vertical space between out-points

            return new Size(maxTextWidth + ConnectorToTextMargin + ConnectionPointInfo.PointWidth, sumTextHeight);
        }

        /// <summary>
        /// The name is measured at 12 point within 150 wide and 2 lines. Sub text is measured at 10
        /// point on 1 line, or counts as zero when empty. The icon counts as 20 by 20. Sub text
        /// widens the body but does not add to its height.
        /// </summary>
        private Size MeasureBodySize()
        {
            _bodyInfo.TextSize = TextMeasure.Measure(
                Element.Name,
                BodyTextSize,
                BodyTextMaxWidth,
                BodyTextMaxLinies);

            _bodyInfo.SubTextSize = string.IsNullOrEmpty(Element.SubText) ? new Size(0, 0) : TextMeasure.Measure(
                Element.SubText,
                SubTextSize,
                BodyTextMaxWidth,
                SubTextMaxLinies);

            var iconSize = new Size(20, 20);
            return new Size(
                Math.Max(Math.Max(_bodyInfo.TextSize.Width, iconSize.Width), _bodyInfo.SubTextSize.Width) + ConnectorVerticalMargin,
                Math.Max(_bodyInfo.TextSize.Height, iconSize.Height) + ConnectorVerticalMargin);
        }

        /// <summary>
        /// Pushes 0.4 opacity only if the element was cut at construction, and pops only when it
        /// pushed. This keeps push and pop balanced even if IsCut changes during rendering.
        /// </summary>
        private class CutHandler : IDisposable
        {
            private readonly DrawingContext _dc;
            private readonly bool _set;

            public CutHandler(IVisualElement element, DrawingContext dc)
            {
                _dc = dc;
                _set = element.IsCut;

                if (_set)
                {
                    _dc.PushOpacity(0.4);
                }
            }

            public void Dispose()
            {
                if (_set)
                {
                    _dc.Pop();
                }
            }
        }
    }
}
