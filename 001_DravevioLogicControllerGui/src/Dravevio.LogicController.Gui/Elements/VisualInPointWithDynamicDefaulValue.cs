/*
 * An in point whose default is computed on demand by a delegate, so a hidden point gets whatever
 * that delegate returns at the moment the value is applied.
 */
using System;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Elements
{
    public class VisualInPointWithDynamicDefaulValue : VisualInPoint
    {
        private readonly Func<Value> _defaultValue;
        public VisualInPointWithDynamicDefaulValue(IInPoint inPoint, string name, string shortName, IVisualRuntimeElement parent = null, Func<Value> defaultValue = null) : base(inPoint, name, shortName, parent)
        {
            _defaultValue = defaultValue;
        }

        protected override Value GetDefault()
        {
            // Each call invokes the delegate anew and clones its result; without a delegate, the
            // base default applies.
            return _defaultValue == null ? base.GetDefault() : _defaultValue().Clone();
        }

        public override IVisualInPoint CloneForParent(IVisualRuntimeElement otherParent)
        {
            return new VisualInPointWithDynamicDefaulValue(RuntimeIn, Name, ShortName, otherParent, _defaultValue) { Description = Description };
        }
    }
}
