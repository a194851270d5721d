using System;
using System.ComponentModel;
using Dravevio.LogicController.Gui.Commands;

namespace Dravevio.LogicController.Gui.Elements
{
    /// <summary>
    /// A parameter of a visual element as the property grid edits it.
    /// </summary>
    public interface IVisualParameter : INotifyPropertyChanged
    {
        string Name { get; }
        string Description { get; }
        bool IsVisible { get; set; }
        /// <summary>
        /// Untyped access to the value; IVisualParameter&lt;T&gt;.Value hides it with the typed
        /// one.
        /// </summary>
        object Value { get; set; }
        object DefaultValue { get; }
        Type Type { get; }
        IVisualRuntimeElement Element { get; }
        ICommandCreator CommandCreator { get; set; }
        /// <summary>
        /// Builds the undoable command run after a value change, from the given command context.
        /// </summary>
        Func<ICommandContext, UndoableCommand> AfterChangedCommand { get; set; }
    }

    /// <summary>
    /// A parameter of a visual element with a value of <typeparamref name="T"/>.
    /// </summary>
    public interface IVisualParameter<T> : IVisualParameter
    {
        new T Value { get; set; }
    }
}
