/*
 * Sets one new value on every object in a multi-selection by bundling one property-change command
 * per object into a single MultiSelectionCommand.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.UndoRedo;
using System.Linq;
using System;

namespace Dravevio.LogicController.Gui.PropertyEditor
{
    public class MultiValueSetter
    {
        private readonly IList<object> _elements;
        private readonly ICommandCreator _creator;

        public MultiValueSetter(IList<object> elements, ICommandCreator creator)
        {
            _elements = elements;
            _creator = creator;
        }

        public void SetProperty(Func<object, object> oldValueGetter, 
                                object newValue, string description,
                                Action<object, object> setter, 
                                string readableValue = null)
        {
            // Select is deferred, so each ChangeProperty command, and the oldValueGetter call that
            // captures its old value, is created only when the sequence is enumerated.
            var commands = _elements.Select(o => ChangeProperty.CreateCommand(_creator, oldValueGetter(o), newValue, (old, @new) => setter(o, @new), false));

            // For three objects, description "Delay" and new value 500 with no readableValue, the
            // format arguments are "Delay", 3 and 500.
            var cmd = _creator.Create<MultiSelectionCommand, IEnumerable<IUndoableCommand>, Expression<Func<string>>, object[]>(commands, () => 
                Properties.Resources.MultiPropertyChange, 
                new[] { description, _elements.Count(), readableValue ?? newValue });

            // Nothing runs if the composite cannot execute; otherwise Execute runs inside the
            // SuppressUndoManager scope.
            if (cmd.CanExecute().Success)
            {
                using(_creator.SuppressUndoManager())
                {
                    cmd.Execute();
                }
            }
        }
    }
}
