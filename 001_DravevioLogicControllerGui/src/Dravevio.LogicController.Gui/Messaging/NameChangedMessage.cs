using Dravevio.LogicController.Gui.Commands;

namespace Dravevio.LogicController.Gui.Messaging
{
    /// <summary>
    /// Tells that the user edited the name of an element or link in place
    /// </summary>
    public class NameChangedMessage : Message
    {
        private readonly IObject _item;
        private readonly string _newName;

        public NameChangedMessage(IObject item, string newName)
        {
            _item = item;
            _newName = newName;
        }

        public void DoIt(ICommandCreator commandCreator)
        {
            // The old name is read when DoIt runs, not when the message is built. ChangeProperty
            // receives both the old and the new name.
            ChangeProperty.Do(commandCreator, _item.Name, _newName, (oldName, newName) => _item.Name = newName);
        }
    }
}
