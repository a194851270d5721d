/*
 * Applies a set of calendar parameters to a SimpleCalendarElement as an undoable command. The
 * constructor copies the incoming parameters and also builds a parameter object from the element's
 * current state. Execute and redo apply the copy, and undo applies the snapshot. All three go
 * through UpdateFrom, which switches the four points between socket and fixed value, writes their
 * values, then runs the caller's callback.
 */
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.PropertyEditor;
using Dravevio.LogicController.Gui.UndoRedo;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Dravevio.LogicController.Gui.Commands
{
    public class SimpleCalendarUpdateCommand : UndoableCommand
    {
        private readonly SimpleCalendarElement _element;
        private readonly SimpleCalendarParameter _parameters;
        private readonly ICommandCreator _commandCreator;
        private readonly DatapointTypeManager _datapointTypeManager;
        private readonly Action _postExecution;
        private readonly SimpleCalendarParameter _oldParameters;

        public SimpleCalendarUpdateCommand(SimpleCalendarElement element,
                                           SimpleCalendarParameter parameters,
                                           ICommandCreator commandCreator,
                                           DatapointTypeManager datapointTypeManager,
                                           Action postExecution)
        {
            _element = element;
            // Copied so that later changes to the caller's object don't alter what execute and
            // redo apply.
            _parameters = new SimpleCalendarParameter(parameters);
            _commandCreator = commandCreator;
            _datapointTypeManager = datapointTypeManager;
            _postExecution = postExecution;
            // The undo state is captured here, at construction, and not when the command executes;
            // whatever the element holds at this moment is what undo restores.
            _oldParameters = new SimpleCalendarParameter(_element, null, _datapointTypeManager);
        }

        protected override System.Linq.Expressions.Expression<Func<string>> DescriptionGetter
        {
            get { return () => Properties.CommandText.SetCalendarElementProperties; }
        }

        protected override System.Collections.Generic.IEnumerable<ICommandValidator> Validators
        {
            get { return Enumerable.Empty<ICommandValidator>(); }
        }

        protected override System.Collections.Generic.IEnumerable<object> DescriptionFormatArgs
        {
            get { return new[] { _element.Name }; }
        }

        protected override void DoExecute()
        {
            UpdateFrom(_parameters);
        }

        private void UpdateFrom(SimpleCalendarParameter parameters)
        {
            // Visibility is switched for all four points in one Do call, before any value below is
            // written.
            new SwitchVisibility(_commandCreator).For(_element.Start, parameters.StartIsSocket)
                                                 .For(_element.End, parameters.EndIsSocket)
                                                 .For(_element.WholeTime, parameters.WholeTimeIsSocket)
                                                 .For(_element.Active, parameters.ActiveIsSocket)
                                                 .Do();

            _element.Start.SetValueForInvisibleUntyped<object>( parameters.Start, _datapointTypeManager);
            _element.End.SetValueForInvisibleUntyped<object>( parameters.End, _datapointTypeManager);
            // A null WholeTime is written as false and, on the next line, a null Active as true;
            // Start and End are passed through as they are, null included.
            _element.WholeTime.SetValueForInvisibleUntyped<object>( parameters.WholeTime ?? false, _datapointTypeManager);
            _element.Active.SetValueForInvisibleUntyped<object>( parameters.Active ?? true, _datapointTypeManager);
            // The callback runs after every apply, whether it comes from execute, undo or redo.
            _postExecution();
        }

        protected override void DoUndo()
        {
            UpdateFrom(_oldParameters);
        }

        protected override void DoRedo()
        {
            UpdateFrom(_parameters);
        }
    }
}
