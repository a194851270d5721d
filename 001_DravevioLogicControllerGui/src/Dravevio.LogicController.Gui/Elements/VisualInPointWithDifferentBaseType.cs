/*
 * Two in-point variants that limit which data types may link. TypeRestrictedVisualInPoint accepts
 * only the types given at construction. EditableVisualInPoint also keeps a default value, taken
 * from the runtime point at construction, which fills the point while it is hidden and sets its
 * data type then.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Elements
{
    public class TypeRestrictedVisualInPoint : VisualInPoint
    {
        private readonly Datatype[] _allowedTypes;

        public TypeRestrictedVisualInPoint(IInPoint inPoint, string name, string shortName, IVisualRuntimeElement parent = null, params Datatype[] allowedTypes) : base(inPoint, name, shortName, parent)
        {
            _allowedTypes = allowedTypes;
        }

        public override bool CanBeLinkedWithDatatype(Datatype thisType)
        {
            // If no allowed types were given, the array is empty and every type is rejected.
            return _allowedTypes.Contains(thisType);
        }

        public override IEnumerable<Datatype> AllowedDatatypes { get { return _allowedTypes; } }

        public override IVisualInPoint CloneForParent(IVisualRuntimeElement otherParent)
        {
            return new TypeRestrictedVisualInPoint(RuntimeIn, Name, ShortName, otherParent, _allowedTypes) { Description = Description };
        }
    }

    public class EditableVisualInPoint : TypeRestrictedVisualInPoint
    {
        private readonly Value _defaultValue;
        
        public override Datatype CurrentDataType
        {
            get
            {
                // A hidden point reports the type of its captured default instead of the manager's
                // current type.
                return IsVisible ? base.CurrentDataType : _defaultValue.DataType;
            }
            set
            {
            }
        }

        public override bool IsVisible
        {
            get
            {
                return base.IsVisible;
            }
            set
            {
                // The manager's type is switched first, to Any when shown or to the default's type
                // when hidden. Only then does the base setter store the visibility and apply the
                // value.
                Element.Runtime.Context.DatapointTypeManager.UpdateCurrentType(Runtime, value ?
                    Element.Runtime.Context.DatapointTypeManager.GetFor(Datatype.Any) :
                    Element.Runtime.Context.DatapointTypeManager.GetFor(_defaultValue.DataType), null);
                base.IsVisible = value;
            }
        }

        public EditableVisualInPoint(IInPoint inPoint, string name, string shortName, IVisualRuntimeElement parent = null, bool isActive = true, params Datatype[] allowedTypes) : base(inPoint, name, shortName, parent, allowedTypes)
        {
            IsActive = isActive;
            // Whatever value the runtime point holds at this moment becomes the default.
            _defaultValue = inPoint.Value;
        }

        protected override Value GetDefault()
        {
            // Hands out a clone rather than the stored default itself.
            return _defaultValue != null ? _defaultValue.Clone() : base.GetDefault();
        }

        public override IVisualInPoint CloneForParent(IVisualRuntimeElement otherParent)
        {
            // The clone reads its default from the runtime point's current value, not from this
            // instance's default.
            return new EditableVisualInPoint(RuntimeIn, Name, ShortName, otherParent, IsActive, AllowedDatatypes.ToArray()) { Description = Description };
        }
    }
}
