/*
 * Exposes the editor's view models and services as properties that resolve from the dependency
 * injector on each read, so a binding gets whatever the container returns at that moment. The
 * constructor stores the instance in the static Current that the views bind to, so an instance
 * must exist before the views load, and the last one created replaces any earlier one.
 */
using Dravevio.LogicController.Gui.Feedback;
using Dravevio.LogicController.Gui.Messaging;
using Dravevio.LogicController.Gui.UndoRedo;
using Dravevio.LogicController.Gui.ViewModel;

namespace Dravevio.LogicController.Gui
{
    /// <summary>
    /// Hands the editor's views their view models from the container: the views bind to
    /// {Binding X, Source={x:Static gui:ViewModelInjector.Current}}
    /// </summary>
    public class ViewModelInjector
    {
        private readonly DependencyInjector _injector;

        public ViewModelInjector(DependencyInjector injector)
        {
            _injector = injector;
            Current = this;
        }

        /// <summary>
        /// Null until the first instance is constructed.
        /// </summary>
        public static ViewModelInjector Current { get; private set; }

        /// <summary>
        /// Whether views share one instance depends on how the container registers each type.
        /// </summary>
        public LogicControllerEditorViewModel Editor { get { return _injector.Resolve<LogicControllerEditorViewModel>(); } }
        public CommandsViewModel Commands { get { return _injector.Resolve<CommandsViewModel>(); } }
        public PropertyGridViewModel PropertyGrid { get { return _injector.Resolve<PropertyGridViewModel>(); } }
        public Toolbox Toolbox { get { return _injector.Resolve<Toolbox>(); } }
        public ZoomViewModel Zoom { get { return _injector.Resolve<ZoomViewModel>(); } }
        public HelpViewModel Help { get { return _injector.Resolve<HelpViewModel>(); } }
        public OverlayViewModel Overlay { get { return _injector.Resolve<OverlayViewModel>(); } }
        public FeedbackViewModel Feedback { get { return _injector.Resolve<FeedbackViewModel>(); } }
        public IMessageBus MessageBus { get { return _injector.Resolve<IMessageBus>(); } }
        public IUndoManager UndoManager { get { return _injector.Resolve<IUndoManager>(); } }
    }
}
