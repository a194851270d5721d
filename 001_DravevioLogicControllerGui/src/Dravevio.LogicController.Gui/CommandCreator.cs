/*
 * Builds undoable commands by reflection and hands each the shared logger and undo manager. Every
 * Create overload packs its arguments into Make, which constructs the command with the constructor
 * that fits them; the CreateWithMessageBus forms add the bus as a last argument.
 * SuppressUndoManager opens a scope, and commands built while any scope is open get no undo
 * manager.
 */
using System;
using Dravevio.LogicController.Gui.Messaging;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui
{
    /// <summary>
    /// Builds the commands with their constructor arguments and hands them the undo manager and the logger
    /// </summary>
    public class CommandCreator : ICommandCreator
    {
        private readonly IUndoManager _undoManager;
        private readonly ILogger _logger;
        private readonly IMessageBus _messageBus;
        /// <summary>
        /// Number of open suppression scopes; scopes nest, so two opened and one disposed leaves 1
        /// and commands are still built without an undo manager.
        /// </summary>
        private int _suppressions;

        public CommandCreator(IUndoManager undoManager, ILogger logger, IMessageBus messageBus)
        {
            _undoManager = undoManager;
            _logger = logger;
            _messageBus = messageBus;
        }

        public IMessageBus MessageBus
        {
            get { return _messageBus; }
        }

        /// <summary>
        /// Dispose the returned object to close the scope, usually with a using block; the count
        /// rises here and falls only in that Dispose.
        /// </summary>
        public IDisposable SuppressUndoManager()
        {
            _suppressions++;
            return new Suppression(this);
        }

        public TCmd Create<TCmd, T1>(T1 arg1) where TCmd : IUndoableCommand
        {
            return Make<TCmd>(arg1);
        }

        public TCmd Create<TCmd, T1, T2>(T1 arg1, T2 arg2) where TCmd : IUndoableCommand
        {
            return Make<TCmd>(arg1, arg2);
        }

        public TCmd Create<TCmd, T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3) where TCmd : IUndoableCommand
        {
            return Make<TCmd>(arg1, arg2, arg3);
        }

        public TCmd Create<TCmd, T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4) where TCmd : IUndoableCommand
        {
            return Make<TCmd>(arg1, arg2, arg3, arg4);
        }

        public TCmd Create<TCmd, T1, T2, T3, T4, T5>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5) where TCmd : IUndoableCommand
        {
            return Make<TCmd>(arg1, arg2, arg3, arg4, arg5);
        }

        public TCmd Create<TCmd, T1, T2, T3, T4, T5, T6>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6) where TCmd : IUndoableCommand
        {
            return Make<TCmd>(arg1, arg2, arg3, arg4, arg5, arg6);
        }

        public TCmd Create<TCmd, T1, T2, T3, T4, T5, T6, T7>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7) where TCmd : IUndoableCommand
        {
            return Make<TCmd>(arg1, arg2, arg3, arg4, arg5, arg6, arg7);
        }

        /// <summary>
        /// The bus goes after the given arguments, so the command needs a constructor taking them
        /// in this order with the bus last.
        /// </summary>
        public TCmd CreateWithMessageBus<TCmd, T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3) where TCmd : IUndoableCommand
        {
            return Make<TCmd>(arg1, arg2, arg3, _messageBus);
        }

        public TCmd CreateWithMessageBus<TCmd, T1, T2, T3, T4, T5>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5) where TCmd : IUndoableCommand
        {
            return Make<TCmd>(arg1, arg2, arg3, arg4, arg5, _messageBus);
        }

        private TCmd Make<TCmd>(params object[] arguments) where TCmd : IUndoableCommand
        {
            // Activator picks the public constructor matching the arguments' runtime types and
            // throws MissingMethodException when none matches.
            var command = (TCmd)Activator.CreateInstance(typeof(TCmd), arguments);
            command.Logger = _logger;
            // Checked at build time: a command built inside a scope keeps a null undo manager
            // after the scope closes.
            command.UndoManager = _suppressions > 0 ? null : _undoManager;
            return command;
        }

        private class Suppression : IDisposable
        {
            private readonly CommandCreator _creator;

            public Suppression(CommandCreator creator)
            {
                _creator = creator;
            }

            public void Dispose()
            {
                _creator._suppressions--;
            }
        }
    }
}
