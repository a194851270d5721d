/*
 * A toolbox entry for a user-defined composite block. It reuses ToolboxItem with the
 * CompositeElement type, Datatype.Any and no marker history. Its display name comes from the
 * template's metadata title rather than from the type. The create, delete, edit and export actions
 * each send a message on the bus that carries the template.
 */
namespace Dravevio.LogicController.Gui.ViewModel
{
    using System.Windows;
    using System.Windows.Input;

    using Dravevio.LogicController.Gui.Elements;
    using Dravevio.LogicController.Gui.Messaging;

    public class ToolboxCompositeItem : ToolboxItem
    {
        /// <summary>
        /// The template this entry stands for, attached to every message the commands send.
        /// </summary>
        private readonly IElementTemplate _descriptor;
        /// <summary>
        /// Kept here because the base class's bus field is private and cannot be reached from this
        /// class.
        /// </summary>
        private readonly IMessageBus _messageBus;

        public IElementTemplate Descriptor
        {
            get
            {
                return _descriptor;
            }
        }

        public ToolboxCompositeItem(IElementTemplate descriptor, IMessageBus message)
            : base(typeof(CompositeElement), Datatype.Any, message, null)
        {
            _messageBus = message;
            _descriptor = descriptor;
        }

        public override string LocalizedName
        {
            get
            {
                return _descriptor.MetaInfo.Title;
            }
        }

        public override ICommand CreateElementCommand
        {
            get
            {
                // A null parameter places the new element at (Raster.Padding, 0), the same default
                // the base class uses. Any other parameter is cast to Point.
                return new RelayCommand(pos => _messageBus.Send(new CreateCompositeElementMessage(_descriptor, pos != null ? (Point)pos : new Point(Raster.Padding, 0))));
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                // The constructor always passes typeof(CompositeElement) to the base class, so
                // this CanExecute check is true for every instance.
                return new RelayCommand(_ => _messageBus.Send(new DeleteCompositeBlockMessage(_descriptor)), _ => this.Type == typeof(CompositeElement));
            }
        }

        public ICommand EditCommand
        {
            get
            {
                return new RelayCommand(a =>
                                        {
                                            _messageBus.Send(new EditCompositeBlockMessage(Descriptor));
                                            // Raising the change after sending makes bindings read
                                            // the title from the template again.
                                            OnPropertyChanged(() => this.LocalizedName);
                                        },
                                        _ => this.Type == typeof(CompositeElement));
            }
        }

        public ICommand ExportCommand
        {
            get
            {
                return new RelayCommand(_ => _messageBus.Send(new ExportCompositeBlockMessage(Descriptor)), _ => this.Type == typeof(CompositeElement));
            }
        }
    }
}
