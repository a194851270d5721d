using System;
using Dravevio.LogicController.Gui.Messaging;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui
{
    public interface ICommandCreator
    {
        IMessageBus MessageBus { get; }

        /// <summary>
        /// While the returned scope is open, the created commands are not put to the undo manager
        /// </summary>
        IDisposable SuppressUndoManager();

        /// <summary>
        /// The type arguments after TCmd give the argument types, in order: Create&lt;TCmd, int,
        /// string&gt;(1, "a").
        /// </summary>
        TCmd Create<TCmd, T1>(T1 arg1) where TCmd : IUndoableCommand;
        TCmd Create<TCmd, T1, T2>(T1 arg1, T2 arg2) where TCmd : IUndoableCommand;
        TCmd Create<TCmd, T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3) where TCmd : IUndoableCommand;
        TCmd Create<TCmd, T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4) where TCmd : IUndoableCommand;
        TCmd Create<TCmd, T1, T2, T3, T4, T5>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5) where TCmd : IUndoableCommand;
        TCmd Create<TCmd, T1, T2, T3, T4, T5, T6>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6) where TCmd : IUndoableCommand;
        TCmd Create<TCmd, T1, T2, T3, T4, T5, T6, T7>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7) where TCmd : IUndoableCommand;

        /// <summary>
        /// Creates a command whose constructor takes the message bus after the given arguments
        /// </summary>
        TCmd CreateWithMessageBus<TCmd, T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3) where TCmd : IUndoableCommand;
        TCmd CreateWithMessageBus<TCmd, T1, T2, T3, T4, T5>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5) where TCmd : IUndoableCommand;
    }
}
