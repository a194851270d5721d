/*
 * Static helpers that wrap a property change in a ChangePropertyCommand built by the command
 * creator. The Do overloads build the command and execute it only when CanExecute succeeds;
 * otherwise they do nothing. CreateCommand builds the command without executing it, so the caller
 * can run it or combine it with others.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Commands
{
    public static class ChangeProperty
    {
        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name. This overload
        /// forwards the call with no after-change action and no context.
        /// </summary>
        public static void Do<T>(ICommandCreator commandCreator, T oldValue, T value, Func<T, T, Action<T>, Action<T>, string, bool> setter, Action<T> propertySetter, [CallerMemberName] string propertyName = null)
        {
            Do(commandCreator, oldValue, value, setter, propertySetter, null, null, propertyName);
        }

        public static void Do<T>(ICommandCreator commandCreator, T oldValue, T value, Func<T, T, Action<T>, Action<T>, string, bool> setter, Action<T> propertySetter, Func<ICommandContext, UndoableCommand> afterChangedAction, ICommandContext context, [CallerMemberName] string propertyName = null)
        {
            // The five-argument setter is narrowed to an old/new action that passes null as its
            // fourth argument, and its bool result is discarded. The false flag sits in the
            // position CreateCommand names supressDifferentValueValidation.
            var command = commandCreator.Create<ChangePropertyCommand<T>, T, Action<T, T>, T, bool, Func<ICommandContext, UndoableCommand>, ICommandContext>(
                oldValue, (o, n) => setter(o, n, propertySetter, null, propertyName), value, false, afterChangedAction, context);
            if (command.CanExecute().Success)
            {
                command.Execute();
            }
        }

        public static void Do<T>(ICommandCreator commandCreator, T oldValue, T value, Action<T, T> setter)
        {
            var command = commandCreator.Create<ChangePropertyCommand<T>, T, Action<T, T>, T, bool>(oldValue, setter, value, false);
            if (command.CanExecute().Success)
            {
                command.Execute();
            }
        }

        public static ChangePropertyCommand<T> CreateCommand<T>(ICommandCreator commandCreator, T oldValue, T value, Action<T, T> setter, bool supressDifferentValueValidation = false)
        {
            return commandCreator.Create<ChangePropertyCommand<T>, T, Action<T, T>, T, bool>(oldValue, setter, value, supressDifferentValueValidation);
        }
    }
}
