/*
 * Holds an editable copy of a calendar element's Start, End, WholeTime and Active parameters, plus
 * whether each one is fed from a socket rather than a fixed value. The constructor and Reset pull
 * the current state from the element through ReadValues. The setters change only this copy.
 * CommitChanges compares the copy with the element and, if anything differs, runs an undoable
 * update command. That command gets a callback that raises a change notice for DisplayText, which
 * summarises Start and End for display.
 */
using System;
using System.Linq;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;
using Dravevio.LogicController.ValueConverter;

namespace Dravevio.LogicController.Gui.PropertyEditor
{
    public class SimpleCalendarParameter : NotificationObject
    {
        private CalendarElement Element { get; set; }        
        private ICommandCreator CommandCreator { get; set; }
        
        private readonly DatapointTypeManager _datapointTypeManager;        
        private readonly object _defaultValue;
        #region Start
        private object _start;
        private bool _startIsSocket;
        public object Start
        {
            get { return _start; }
            set 
            { 
                Set(Start, value, start => _start = start, null, "Start");
            }
        }
        
        public bool StartIsSocket
        {
            get { return _startIsSocket; }
            set
            {
                // The follow-up lambda clears Start when the parameter becomes a socket. When it
                // goes back to a fixed value, Start gets the type-derived default, so a fixed
                // Start is not left empty unless the datapoint type is Any.
                Set(StartIsSocket, value, visible => _startIsSocket = visible, v => Start = v ? null : _defaultValue, "StartIsSocket");                
            }
        }

        #endregion

        #region End
        private object _end;
        private bool _endIsSocket;
        public object End
        {
            get { return _end; }
            set
            {
                Set(End, value, end => _end = end, null, "End");
            }
        }
        
        public bool EndIsSocket
        {
            get { return _endIsSocket; }
            set { Set(EndIsSocket, value, visible => _endIsSocket = visible, v => End = v ? null : _defaultValue, "EndIsSocket"); }
        }
        #endregion

        #region WholeTime
        private bool? _wholeTime;
        private bool _wholeTimeIsSocket;
        public bool? WholeTime
        {
            get { return _wholeTime; }
            set
            {
                Set(WholeTime, value, wholeTime => _wholeTime = wholeTime, null, "WholeTime");
            }
        }
        
        public bool WholeTimeIsSocket
        {
            get { return _wholeTimeIsSocket; }
            // Switching WholeTime off the socket resets it to false. Active below resets to true
            // instead.
            set { Set(WholeTimeIsSocket, value, visible => _wholeTimeIsSocket = visible, v => WholeTime = v ? (bool?)null : false, "WholeTimeIsSocket"); }
        }
        #endregion

        #region Active
        private bool? _active;
        private bool _activeIsSocket;
        public bool? Active
        {
            get { return _active; }
            set
            {
                Set(Active, value, active => _active = active, null, "Active");
            }
        }
        
        public bool ActiveIsSocket
        {
            get { return _activeIsSocket; }
            set { Set(ActiveIsSocket, value, visible => _activeIsSocket = visible, v => Active = v ? (bool?)null : true, "ActiveIsSocket"); }
        }
        #endregion

        public Datatype CurrentType
        {
            get
            {

                // Reads the data type of the element's first input. First() throws if Ins is
                // empty.
                return Element.Ins.First().CurrentDataType;
            }
        }


        public void CommitChanges()
        {
            // Skipping unchanged state avoids pushing a no-op command onto the undo history.
            if (AnythingChanged())
            {
                var cmd = CreateCommand();
                if (cmd == null)
                    return;
                try
                {
                    cmd.CanExecute();
                    cmd.Execute();
                }
                catch (Exception ex)
                {
                    // Failures while executing are logged through the command's logger and not
                    // rethrown. The editor therefore stays open with its edited values.
                    cmd.Logger.Error(ex);
                }
            }
        }

        public bool IsSimpleCalendar
        {
            get { return Element is SimpleCalendarElement; }
        }

        protected virtual IUndoableCommand CreateCommand()
        {
            if (Element is SimpleCalendarElement)
            {
                // Only simple calendar elements produce a command. The callback lets the command
                // refresh DisplayText after it updates the element.
                return CommandCreator.Create<SimpleCalendarUpdateCommand, SimpleCalendarElement, SimpleCalendarParameter, ICommandCreator, DatapointTypeManager, Action>((SimpleCalendarElement)Element, this, CommandCreator, _datapointTypeManager, () => OnPropertyChanged(() => DisplayText));
            }

            return null;
        }

        protected virtual bool AnythingChanged()
        {
            // The value comparisons use object equality on boxed values. While a parameter is a
            // socket, its value is skipped and only the visibility flag must match. Example:
            // _startIsSocket true and Element.Start.IsVisible true means Start counts as unchanged
            // whatever _start holds. WholeTime and Active compare their values even when socketed.
            if ((_startIsSocket || _start == Element.Start.Value) && _startIsSocket == Element.Start.IsVisible)
            {
                if ((_endIsSocket || _end == Element.End.Value) && _endIsSocket == Element.End.IsVisible)
                {
                    if (_wholeTime == (bool?)Element.WholeTime.Value && _wholeTimeIsSocket == Element.WholeTime.IsVisible)
                    {
                        if (_active == (bool?)Element.Active.Value && _activeIsSocket == Element.Active.IsVisible)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        public SimpleCalendarParameter(SimpleCalendarParameter toCopy)
        {
           // GetProperties() returns only public properties, so this copies the writable ones:
           // Start, End, WholeTime, Active and the four IsSocket flags. Element, CommandCreator
           // and the readonly fields stay unset. Each assignment goes through the setters,
           // including the IsSocket follow-ups.
           var props = typeof(SimpleCalendarParameter).GetProperties().Where(pi => pi.CanWrite).ToList();

           foreach (var propertyInfo in props)
           {
               propertyInfo.SetValue(this, propertyInfo.GetValue(toCopy, null), null);
           }
        }

        public SimpleCalendarParameter(CalendarElement element, ICommandCreator commandCreator, DatapointTypeManager datapointTypeManager)
        {
            _datapointTypeManager = datapointTypeManager;
                
            Element = element;
                                    
            // The default value comes from the datapoint type currently attached to Start's
            // runtime. A type of Any yields a null default.
            var defaultParameterType = element.Runtime.Context.DatapointTypeManager.GetCurrentFor(element.Start.Runtime).Type.AsDataType();
            _defaultValue = defaultParameterType != Datatype.Any ? Value.CreateDefault(defaultParameterType) : null;

            CommandCreator = commandCreator;

            // Reads the fields directly, so no change notifications fire during construction.
            ReadValues();
        }

        public DatapointTypeManager DatapointTypeManager
        {
            get { return _datapointTypeManager; }
        }

        protected void ReadValues()
        {
            _start = Element.Start.Value;
            _startIsSocket = Element.Start.IsVisible;

            _end = Element.End.Value;
            _endIsSocket = Element.End.IsVisible;

            _wholeTime = (bool?)Element.WholeTime.Value;
            _wholeTimeIsSocket = Element.WholeTime.IsVisible;

            _active = (bool?)Element.Active.Value;
            _activeIsSocket = Element.Active.IsVisible;
        }

        public virtual void Reset()
        {
            ReadValues();

            // An empty property name signals that all properties changed, so every binding
            // re-reads. DisplayText is also raised on its own.
            OnPropertyChanged(String.Empty);
            OnPropertyChanged(() => DisplayText);
        }

        public string DisplayText
        {
            get
            {
                Func<object> startString = () => StartIsSocket || Start == null ? null : ((Time)Start).AsLocalized();
                Func<object> endString = () => EndIsSocket || End == null ? null : ((Time)End).AsLocalized();
                // Each slot shows UsesLink when socketed, NotApplicable when the value is null,
                // otherwise the localized Time. Example: Start socketed and End null gives the
                // format filled with UsesLink and NotApplicable.
                return string.Format(Resources.SimpleCalendarParameter, StartIsSocket ? Resources.UsesLink : startString() ?? Resources.NotApplicable, EndIsSocket ? Resources.UsesLink : endString() ?? Resources.NotApplicable);
            }
        }

        public override string ToString()
        {
            return DisplayText;
        }
    }
}
