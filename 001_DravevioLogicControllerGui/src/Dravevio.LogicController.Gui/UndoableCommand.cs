/*
 * Base for editor commands that are validated, run once, and can then be undone and redone.
 * Subclasses supply validators, the work for each step and a resource-based description.
 * CanExecute runs the validators and caches the result, and Execute requires that result to be a
 * success. Execute then performs DoExecute and, unless the command canceled itself, logs it and
 * hands it to the undo manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Dravevio.LogicController;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Feedback;
using Dravevio.LogicController.Gui.UndoRedo;
using ILogger = Dravevio.LogicController.ILogger;

namespace Dravevio.LogicController.Gui
{
    public abstract class UndoableCommand : IUndoableCommand
    {
        private ValidationResult _result;
        private bool _executed;
        private string _description;
        private string _localizedDescription;

        protected abstract Expression<Func<string>> DescriptionGetter { get; }
        protected abstract IEnumerable<ICommandValidator> Validators { get; }
        protected abstract IEnumerable<object> DescriptionFormatArgs { get; }

        protected abstract void DoExecute();
        protected abstract void DoUndo();
        protected abstract void DoRedo();

        protected UndoableCommand()
        {
            Logger = new TraceLogger(LogLevel.Info);
        }

        /// <summary>
        /// Built once, on first access, from the resource expression and format arguments; later
        /// changes to those arguments are not reflected.
        /// </summary>
        public string Description
        {
            get
            {
                if (_description == null)
                {
                    _description = ResourceHandler.FormatNeutral(DescriptionGetter, DescriptionFormatArgs.ToArray());
                }
                return _description;
            }
        }

        public string LocalizedDescription
        {
            get
            {
                if (_localizedDescription == null)
                {
                    _localizedDescription = ResourceHandler.FormatLocalized(DescriptionGetter, DescriptionFormatArgs.ToArray());
                }
                return _localizedDescription;
            }
        }

        public ILogger Logger { get; set; }
        public IUndoManager UndoManager { get; set; }
        protected bool IsCanceled { get; set; }

        /// <summary>
        /// Validators run in order and stop at the first failure, whose result is returned. If none
        /// fails, or there are no validators, a success is returned.
        /// </summary>
        private ValidationResult Validate()
        {
            return
                Validators.Select(validator => validator.Validate())
                .FirstOrDefault(validationResult => !validationResult.Success)
                ??
                new ValidationResult(true);
        }

        public ValidationResult CanExecute()
        {
            if (_result == null)
            {
                _result = Validate();
            }
            return _result;
        }

        public void Execute()
        {
            // CanExecute must have been called first, because _result is set only there.
            if (!_result.Success)
            {
                throw new Exception("Command should be executed, but validation failed.");
            }

            if (_executed)
            {
                throw new NotSupportedException("Commands can only be executed once");
            }

            DoExecute();
            // A command that set IsCanceled during DoExecute is neither logged nor recorded for
            // undo. It stays unexecuted, so Execute may run again.
            if (!IsCanceled)
            {
                Logger.Info(Description);
                _executed = true;
                PutToUndoManager();
            }
        }

        private void PutToUndoManager()
        {
            if (UndoManager != null)
            {
                UndoManager.Add(this);
            }
        }

        /// <summary>
        /// Undo and Redo only log and delegate; they do not check the executed flag.
        /// </summary>
        public void Undo()
        {
            Logger.Info("Undoing: {0}", Description);
            DoUndo();
        }

        public void Redo()
        {
            Logger.Info("Redoing: {0}", Description);
            DoRedo();
        }
    }
}
