/*
 * An in point whose editor shows a converted form of the raw value. DisplayValue runs the
 * to-display delegate on read and the from-display delegate on write, while Value keeps the raw
 * object. An optional fixed default replaces the base default for hidden points.
 */
using System;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Elements
{
    public class VisualInPointWithDifferentDisplayValue : VisualInPoint
    {
        private readonly Func<Object, Object> _convertToDisplay;
        private readonly Func<Object, Object> _convertFromDisplay;
        private readonly Value _defaultValue;
        protected override Value GetDefault()
        {
            // The stored default is returned as is; without one, the base default applies.
            return _defaultValue == null ? base.GetDefault() : _defaultValue;
        }

        public VisualInPointWithDifferentDisplayValue(IInPoint inPoint, string name, string shortName, IVisualRuntimeElement parent = null, Func<Object, Object> convertToDisplay = null, Func<Object, Object> convertFromDisplay = null, Value defaultValue = null) : base(inPoint, name, shortName, parent)
        {
            _convertToDisplay = convertToDisplay;
            _convertFromDisplay = convertFromDisplay;
            _defaultValue = defaultValue;
        }

        public override Object DisplayValue
        {
            get
            {
                // Both delegates are invoked directly, so they must be supplied whenever
                // DisplayValue is used.
                return _convertToDisplay(Value);
            }
            set
            {
                Value = _convertFromDisplay(value);
            }
        }

        public override IVisualInPoint CloneForParent(IVisualRuntimeElement otherParent)
        {
            return new VisualInPointWithDifferentDisplayValue(RuntimeIn, Name, ShortName, otherParent, _convertToDisplay, _convertFromDisplay, _defaultValue) { Description = Description };
        }
    }
}
