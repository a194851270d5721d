using System;
using System.Windows;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.ViewModel;

namespace Dravevio.LogicController.Gui.Messaging
{
    /// <summary>
    /// Asks for a new element of the given type (and datatype) at the given position on the current worksheet; a generic
    /// element type of the toolbox (the constants) is made for the datatype
    /// </summary>
    public class CreateElementMessage : Message
    {
        private readonly Type _type;
        private readonly Datatype _datatype;
        private readonly Point _position;
        private readonly IMarkerHistory _markerHistory;

        public CreateElementMessage(Type type, Datatype datatype, Point position, IMarkerHistory markerHistory)
        {
            _type = type;
            _datatype = datatype;
            _position = position;
            _markerHistory = markerHistory;
        }

        public void Create(Layout layout, Worksheet worksheet, ICommandCreator commandCreator, IMessageBus messageBus)
        {
            // MakeType closes the toolbox's generic element type over the datatype, so the command
            // always receives a concrete type.
            var command = commandCreator.Create<AddElementCommand, Layout, Worksheet, Point, Type, Datatype, IMarkerHistory>(
                layout, worksheet, _position, _type.MakeType(_datatype), _datatype, _markerHistory);
            RunOrTell(command.CanExecute(), command.Execute, messageBus);
        }

        /// <summary>
        /// Only a MessageValidationResult carries text for the user. A failed result of any other
        /// kind neither executes nor sends feedback. Both element messages and composite messages
        /// go through here.
        /// </summary>
        internal static void RunOrTell(UndoRedo.ValidationResult result, Action execute, IMessageBus messageBus)
        {
            if (result.Success)
            {
                execute();
            }
            else if (result is MessageValidationResult)
            {
                messageBus.Send(new FeedbackMessage(((MessageValidationResult)result).Message));
            }
        }
    }
}
