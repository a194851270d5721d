/*
 * Applies a whole set of calendar settings to a calendar element as one undoable command. The
 * constructor keeps the new parameters and snapshots the element's current settings, so undo
 * restores the state from when the command was created, not from when it ran. Execute, undo and
 * redo all go through UpdateFrom. UpdateFrom first decides which sub-points are exposed as sockets
 * according to the recurrence type, then writes the values, then runs the post-execution callback
 * and raises on the element.
 */
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.PropertyEditor;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Commands
{
    public class ComplexCalendarUpdateCommand : UndoableCommand
    {
        private readonly Gui.Elements.ComplexCalendarElement                    _element;
        private readonly ICommandCreator                           _commandCreator;
        private readonly DatapointTypeManager                      _datapointTypeManager;
        private readonly System.Action                             _postExecution;
        private readonly ComplexCalendarParameter                  _oldParameters;
        private readonly ComplexCalendarParameter                  _parameter;

        public ComplexCalendarUpdateCommand(Gui.Elements.ComplexCalendarElement element,
                                            ComplexCalendarParameter parameter,
                                            ICommandCreator commandCreator,
                                            DatapointTypeManager datapointTypeManager,
                                            System.Action postExecution)
        {
            _element = element;
            _commandCreator = commandCreator;
            _datapointTypeManager = datapointTypeManager;
            _postExecution = postExecution;
            // A new ComplexCalendarParameter is built from the argument rather than holding the
            // argument object itself.
            _parameter = new ComplexCalendarParameter(parameter);
            // Snapshot of the element's settings at construction time; DoUndo reapplies it through
            // UpdateFrom.
            _oldParameters = new ComplexCalendarParameter(_element, null, _datapointTypeManager);
        }
        
        protected override System.Linq.Expressions.Expression<System.Func<string>> DescriptionGetter
        {
            get { return () => CommandText.SetCalendarElementProperties; }
        }

        protected override IEnumerable<ICommandValidator> Validators
        {
            get { return Enumerable.Empty<ICommandValidator>(); }
        }

        protected override IEnumerable<object> DescriptionFormatArgs
        {
            get
            {
                return new [] {_element.Name};
            }
        }

        protected override void DoExecute()
        {
            UpdateFrom(_parameter);
        }

        /// <summary>
        /// Socket visibility is settled first through SwitchVisibility and applied in a single Do
        /// call; only after that are the values written.
        /// </summary>
        private void UpdateFrom(ComplexCalendarParameter parameters)
        {
            // Start, End, WholeTime and Active are switched for every recurrence type.
            SwitchVisibility newVisibility = new SwitchVisibility(_commandCreator)
                    .For(_element.Start, parameters.StartIsSocket)
                    .For(_element.End, parameters.EndIsSocket)
                    .For(_element.WholeTime, parameters.WholeTimeIsSocket)
                    .For(_element.Active, parameters.ActiveIsSocket);

            switch (parameters.RecurrenceType)
            {
                // Daily exposes Day only when DailyDaysAsSocket is set and the daily mode is
                // EveryXDays; Week, Month and Year are hidden.
                case CalendarRecurrenceType.Daily:
                    newVisibility.For(_element.Day, parameters.DailyDaysAsSocket && parameters.DailyRecurence == CalendarRecurenceDailyType.EveryXDays)
                                 .MakeInvisible( _element.Week
                                               , _element.Month
                                               , _element.Year);
                    break;
                // For example, Weekly with WeeklyDayAsSocket true and WeeklyEveryWeekAsSocket
                // false passes Day with true and Week with false, and hides Month and Year. A
                // recurrence value outside these four cases leaves Day, Week, Month and Year out
                // of the switch.
                case CalendarRecurrenceType.Weekly:
                    newVisibility.For(_element.Day, parameters.WeeklyDayAsSocket)
                                 .For(_element.Week, parameters.WeeklyEveryWeekAsSocket)
                                 .MakeInvisible( _element.Month
                                               , _element.Year);
                    break;
                case CalendarRecurrenceType.Monthly:
                    newVisibility.For(_element.Day, parameters.MonthlyDayAsSocked)
                                 .For(_element.Month, parameters.MonthlyMonthAsSocked)
                                 .MakeInvisible( _element.Week
                                               , _element.Year);
                    break;
                case CalendarRecurrenceType.Yearly:
                    // Yearly uses one flag for both Day and Month, so they are exposed or hidden
                    // together.
                    newVisibility.For(_element.Day, parameters.YearlyDayAndMonthAsSocked)
                                 .For(_element.Month, parameters.YearlyDayAndMonthAsSocked)
                                 .For(_element.Year, parameters.YearlyYearAsSocked)
                                 .MakeInvisible(_element.Week);
                    break;
            }

            // Begin and Until are switched whatever the recurrence or duration type.
            newVisibility.For(_element.Begin, parameters.DurationBeginAsSocket)
                         .For(_element.Until, parameters.DurationUntilAsSocket);
            newVisibility.Do();


            _element.Start.SetValueForInvisibleUntyped(parameters.Start, _datapointTypeManager);
            _element.End.SetValueForInvisibleUntyped(parameters.End, _datapointTypeManager);
            // A null WholeTime is written as false and a null Active as true.
            _element.WholeTime.SetValueForInvisibleUntyped(parameters.WholeTime.HasValue ? parameters.WholeTime.Value : false, _datapointTypeManager);
            _element.Active.SetValueForInvisibleUntyped(parameters.Active.HasValue ? parameters.Active.Value : true, _datapointTypeManager);
            _element.RecurrencyType.Value = parameters.RecurrenceType;
            _element.DurationType.Value = parameters.DurationType;

            switch (parameters.RecurrenceType)
            {
                case CalendarRecurrenceType.Daily:
                    _element.RecurrenceDailyType.Value = parameters.DailyRecurence;
                    _element.Day.SetValueForInvisibleUntyped(parameters.DailySelectedDay, _datapointTypeManager);
                    break;
                case CalendarRecurrenceType.Weekly:
                    // The weekday is cast to uint before being stored in Day.
                    _element.Day.SetValueForInvisibleUntyped((uint)parameters.WeeklyDay, _datapointTypeManager);
                    _element.Week.SetValueForInvisibleUntyped(parameters.WeeklyEveryWeeks, _datapointTypeManager);
                    break;
                case CalendarRecurrenceType.Monthly:
                    _element.Day.SetValueForInvisibleUntyped(parameters.MonthlyDay, _datapointTypeManager);
                    _element.Month.SetValueForInvisibleUntyped(parameters.MonthlyMonth, _datapointTypeManager);
                    break;
                case CalendarRecurrenceType.Yearly:
                    _element.Day.SetValueForInvisibleUntyped(parameters.YearlyDay, _datapointTypeManager);
                    _element.Month.SetValueForInvisibleUntyped(parameters.YearlyMonth, _datapointTypeManager);
                    _element.Year.SetValueForInvisibleUntyped(parameters.YearlyYear, _datapointTypeManager);
                    break;
            }

            _element.Begin.SetValueForInvisibleUntyped(parameters.Begin, _datapointTypeManager);
            // Until is written only for WithEnd durations; otherwise it keeps its previous value
            // on the element.
            if (parameters.DurationType == CalendarDurationType.WithEnd)
            {
                _element.Until.SetValueForInvisibleUntyped(parameters.Until, _datapointTypeManager);
            }

            // The callback runs on every apply, including undo and redo, before the element is
            // raised.
            _postExecution();

            _element.Raise();
        }

        protected override void DoUndo()
        {
            UpdateFrom(_oldParameters);
        }

        protected override void DoRedo()
        {
            UpdateFrom(_parameter);
        }
    }
}
