/*
 * Property grid descriptor for all out points of an element, each edited through ValueProxy, which
 * also exposes its point as an IOutPointValueProxy. ValueProxy forwards the point's notifications,
 * exposes visibility and the raw Value, and writes changes through ChangeProperty.Do with the
 * context's command creator. Status points add an idle time, which the other points leave empty.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using System;

    using Dravevio.LogicController.Gui.Commands;
    using Dravevio.LogicController.Gui.Elements;
    using Dravevio.LogicController.Gui.PropertyEditor.Editors;

    /// <summary>
    /// The out points of the selected element: their visibility and, for status points, the idle time.
    /// </summary>
    public class OutPointProxy : ValueProxyDescriptor<IVisualOutPoint>
    {
        /// <summary>
        /// Uses all Outs of the element; a null element hands null points to the base.
        /// </summary>
        public OutPointProxy(IVisualRuntimeElement element, IPropertyGridContext context)
            : base(element == null ? null : element.Outs, context, point => point.Name, point => point.Description, typeof(IValueProxy), typeof(ConnectionOutPointEditor))
        {
        }

        public class ValueProxy : PropertyGridNotificationObject, IOutPointValueProxy
        {
            private readonly IVisualOutPoint _point;
            private readonly IPropertyGridContext _context;

            public ValueProxy(IVisualOutPoint point, IPropertyGridContext context)
            {
                _point = point;
                _context = context;

                Redirect(point);
                // CanEditValue reads IsVisible, so the point's IsVisible change must also raise a
                // CanEditValue notification.
                Redirect(point, _ => OnPropertyChanged(() => CanEditValue), "IsVisible");
            }

            public bool? IsVisible
            {
                get
                {
                    return _point.IsVisible;
                }

                set
                {
                    ChangeVisibility(_context, _point, value.Value);
                }
            }

            public Datatype CurrentDataType
            {
                get { return _point.CurrentDataType; }
            }

            public object Value
            {
                get { return _point.Value; }
                // Written through ChangeProperty.Do, with the point's current value as the old
                // value.
                set { ChangeProperty.Do(_context.CommandCreator, _point.Value, value, (old, @new) => _point.Value = @new); }
            }

            /// <summary>
            /// The idle time of a status point.
            /// </summary>
            public TimeSpan? Time
            {
                get
                {
                    // Points that aren't status points report null, so the grid shows an empty
                    // field.
                    var statusPoint = _point as IVisualStatusConnectionPoint;
                    return statusPoint != null ? statusPoint.Time : (TimeSpan?)null;
                }

                set
                {
                    var statusPoint = _point as IVisualStatusConnectionPoint;
                    if (statusPoint != null)
                    {
                        // A cleared field (null) is stored as TimeSpan.Zero; on a point that isn't
                        // a status point the set does nothing.
                        ChangeProperty.Do(_context.CommandCreator, statusPoint.Time, value ?? TimeSpan.Zero, (old, @new) => statusPoint.Time = @new);
                    }
                }
            }

            public bool CanEditValue
            {
                // Depends only on visibility: e.g. any hidden out point reads true, any visible
                // one false.
                get { return !_point.IsVisible; }
            }

            public bool CanEditVisibility
            {
                get { return _point.CanEditVisibility; }
            }

            public IVisualOutPoint Point
            {
                get { return _point; }
            }
        }
    }
}
