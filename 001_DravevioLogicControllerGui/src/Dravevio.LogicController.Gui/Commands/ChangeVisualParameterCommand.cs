/*
 * Applies a single value change to a runtime element through a caller-supplied setter, as an
 * undoable command. The setter receives (from, to), so undo simply swaps the pair.
 */
using System;
using System.Collections.Generic;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Commands
{
    public class ChangeVisualParameterCommand<T> : UndoableCommand
    {
        private readonly IVisualRuntimeElement _element;
        private readonly T                     _oldValue;
        private readonly T                     _newValue;
        private readonly Action<T, T>          _setter;

        public ChangeVisualParameterCommand(IVisualRuntimeElement element, T oldValue, T newValue, Action<T, T> setter)
        {
            _element = element;
            _oldValue = oldValue;
            _newValue = newValue;
            _setter = setter;
        }

        protected override System.Linq.Expressions.Expression<Func<string>> DescriptionGetter
        {
            get { return () => CommandText.ChangeProperty; }
        }

        protected override IEnumerable<ICommandValidator> Validators
        {
            get { yield break; }
        }

        protected override IEnumerable<object> DescriptionFormatArgs
        {
            get { return new object[] { _oldValue, _newValue }; }
        }

        /// <summary>
        /// If the setter throws OperationCanceledException, the change is rolled back through
        /// DoUndo, which also calls Raise on the element, and the command is marked cancelled.
        /// </summary>
        protected override void DoExecute()
        {
            try
            {
                _setter(_oldValue, _newValue);
            }
            catch (OperationCanceledException)
            {
                DoUndo();
                IsCanceled = true;
            }
        }

        protected override void DoUndo()
        {
            _setter(_newValue, _oldValue);
            _element.Raise();
        }

        /// <summary>
        /// Makes the same setter call as DoExecute, but follows it with Raise, which a successful
        /// DoExecute does not call.
        /// </summary>
        protected override void DoRedo()
        {
            _setter(_oldValue, _newValue);
            _element.Raise();
        }
    }
}
