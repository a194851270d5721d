using Dravevio.LogicController.Gui.ViewModel;

namespace Dravevio.LogicController.Gui.Messaging
{
    public class DeleteWorksheetMessage : Message
    {
        /// <param name="worksheet">the WorksheetViewModel of the worksheet (the command parameter of the worksheet's tab)</param>
        public DeleteWorksheetMessage(object worksheet)
        {
            // Throws InvalidCastException unless the parameter is a WorksheetViewModel. A null
            // parameter throws NullReferenceException.
            Worksheet = ((WorksheetViewModel)worksheet).Worksheet;
        }

        public Worksheet Worksheet { get; private set; }
    }
}
