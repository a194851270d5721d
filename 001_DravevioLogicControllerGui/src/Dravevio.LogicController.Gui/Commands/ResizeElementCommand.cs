/*
 * Sets a layout element's position and size from a rectangle, as an undoable command that keeps
 * both the old and the new rectangle. Execute and Redo apply the new rectangle, and Undo applies
 * the old one. Position comes from the rectangle's TopLeft corner, and width and height are copied
 * separately. The description is formatted from the element and the new width and height. No
 * validators run before it.
 */
using System.Linq;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.Commands
{
    using System;
    using System.Collections.Generic;

    public class ResizeElementCommand : UndoableCommand
    {
        private readonly IVisualLayoutElement _element;
        private readonly System.Windows.Rect _oldRect;
        private readonly System.Windows.Rect _newRect;

        public ResizeElementCommand(IVisualLayoutElement element, System.Windows.Rect oldRect, System.Windows.Rect newRect)
        {
            _element = element;
            _oldRect = oldRect;
            _newRect = newRect;
        }

        protected override System.Linq.Expressions.Expression<Func<string>> DescriptionGetter
        {
            get { return () => CommandText.ResizeElement; }
        }

        protected override System.Collections.Generic.IEnumerable<ICommandValidator> Validators
        {
            get { return Enumerable.Empty<ICommandValidator>(); }
        }

        protected override IEnumerable<object> DescriptionFormatArgs
        {
            get { return new object[] { _element, _newRect.Width, _newRect.Height }; }
        }

        protected override void DoExecute()
        {
            _element.Position = _newRect.TopLeft;
            _element.Width = _newRect.Width;
            _element.Height = _newRect.Height;
        }

        protected override void DoUndo()
        {
            _element.Position = _oldRect.TopLeft;
            _element.Width = _oldRect.Width;
            _element.Height = _oldRect.Height;
        }

        protected override void DoRedo()
        {
            _element.Position = _newRect.TopLeft;
            _element.Width = _newRect.Width;
            _element.Height = _newRect.Height;
        }
    }
}
