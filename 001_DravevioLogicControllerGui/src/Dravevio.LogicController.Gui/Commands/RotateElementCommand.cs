/*
 * Changes a layout element's rotation angle as an undoable command. Execute and Redo set the new
 * angle, and Undo restores the old one. The description reports the element and the change in
 * angle, rounded to a whole number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.Commands
{
    public class RotateElementCommand : UndoableCommand
    {
        private readonly IVisualLayoutElement _element;
        private readonly double _oldAngle;
        private readonly double _newAngle;

        public RotateElementCommand(IVisualLayoutElement element, double oldAngle, double newAngle)
        {
            _element = element;
            _oldAngle = oldAngle;
            _newAngle = newAngle;
        }

        protected override System.Linq.Expressions.Expression<Func<string>> DescriptionGetter
        {
            get { return () => CommandText.RotateElement; }
        }

        protected override System.Collections.Generic.IEnumerable<ICommandValidator> Validators
        {
            get { return Enumerable.Empty<ICommandValidator>(); }
        }

        protected override IEnumerable<object> DescriptionFormatArgs
        {
            // The change is new minus old, so for example 30 to 75.4 gives 45.4 and is shown as
            // 45. Math.Round rounds a midpoint to the even neighbour, so 44.5 is shown as 44.
            get { return new object[] { _element, Math.Round(_newAngle - _oldAngle, 0) }; }
        }

        protected override void DoExecute()
        {
            _element.RotationAngle = _newAngle;
        }

        protected override void DoUndo()
        {
            _element.RotationAngle = _oldAngle;
        }

        protected override void DoRedo()
        {
            _element.RotationAngle = _newAngle;
        }
    }
}
