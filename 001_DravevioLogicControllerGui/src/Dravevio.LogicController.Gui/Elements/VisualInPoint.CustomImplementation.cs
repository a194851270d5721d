/*
 * A visual in point that adds a link id, an editable raw value and control over visibility editing
 * on top of VisualConnectionPoint. All of these are stored on the wrapped IInPoint.
 */
using System;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Elements
{
    public class VisualInPoint : VisualConnectionPoint, IVisualInPoint
    {
        #region Ctor

        public VisualInPoint(IInPoint inPoint, string name, string shortName, IVisualRuntimeElement parent = null)
            : base(inPoint, name, shortName, parent)
        {
        }

        #endregion

        #region IViewInPoint Members

        public Id LinkId { get { return Point<IInPoint>().LinkId; } set { Set(Point<IInPoint>().LinkId, value, linkId => Point<IInPoint>().LinkId = linkId); } }
        public IInPoint RuntimeIn { get { return Point<IInPoint>(); } }
        /// <summary>
        /// Hides the base Value to expose the raw object inside the runtime Value, or null when
        /// none is set. Writes wrap the object with Value.Create, using the current data type when
        /// the declared type is Any.
        /// </summary>
        public new Object Value { get { return Point<IInPoint>().Value == null ? null : Point<IInPoint>().Value.TheValue; } set { Set(Point<IInPoint>().Value, value, theValue => Point<IInPoint>().Value = global::Dravevio.LogicController.Value.Create(theValue, DataType == Datatype.Any ? CurrentDataType : DataType)); } }
        public virtual Object DisplayValue { get { return Value; } set { Value = value; } }

        public bool CanEditVisibility
        {
            get { return Point<IInPoint>().CanEditVisibility; }
            set
            {
                Set(Point<IInPoint>().CanEditVisibility, value, canEditVisibility => Point<IInPoint>().CanEditVisibility = canEditVisibility);
                if (!value)
                {
                    // Turning visibility editing off also clears the value through the Value
                    // setter.
                    Value = null;
                }
            }
        }

        public virtual IVisualInPoint CloneForParent(IVisualRuntimeElement otherParent)
        {
            // The clone wraps the same runtime point under another parent. Only name, short name
            // and description carry over; position and selection start fresh.
            return new VisualInPoint(RuntimeIn, Name, ShortName, otherParent) { Description = Description };
        }

        #endregion
    }
}
