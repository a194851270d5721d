/*
 * Builds the application's dependency container. BootIt registers services, view models and
 * factories in an order where each Resolve call already finds what it needs. It then resolves the
 * feedback view model so that its bus handlers exist before loading starts. Subclasses supply the
 * main window and can add registrations through AddAddtionalRegistrations, and Shutdown hands
 * teardown to the injector.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Dravevio.LogicController;
using Dravevio.LogicController.Gui.CFB;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Feedback;
using Dravevio.LogicController.Gui.Messaging;
using Dravevio.LogicController.Gui.Persistence;
using Dravevio.LogicController.Gui.UndoRedo;
using Dravevio.LogicController.Gui.ViewModel;
using ILogger = Dravevio.LogicController.ILogger;

namespace Dravevio.LogicController.Gui
{
    public abstract class Bootstrapper
    {
        private DependencyInjector _injector = new DependencyInjector();

        public abstract Window MainWindow { get; }

        public DependencyInjector Injector
        {
            get { return _injector; }
        }

        protected virtual void AddAddtionalRegistrations()
        { }

        public Bootstrapper BootIt()
        {
            // A fresh injector replaces the one made by the field initializer, so calling BootIt
            // again discards every earlier registration.
            _injector = new DependencyInjector();
            _injector.Register(new ViewModelInjector(_injector));
            _injector.Register<IMessageBus>(new MessageBus());
            
            _injector.Register<ILoader, LayoutLoader>();
            _injector.Register<IPrinter, Printer>();

            _injector.Register<IStorage>(new CompositeFunctionBlockFileStorage(PathBuilder.InLocalAppData().In("CFB").Make()));
            _injector.RegisterSingle<CompositeFunctionBlocks>();
            // The undo manager below resolves ILogger, which this method never registers, so a
            // subclass must provide it here.
            AddAddtionalRegistrations();
            // The resolved block collection is also registered as the element template list, so
            // templates added to it later appear in that list as well.
            _injector.Register<IEnumerable<IElementTemplate>>(_injector.Resolve<CompositeFunctionBlocks>());
            _injector.Register<IUndoManager>(new UndoManager(_injector.Resolve<ILogger>(), 15));
            _injector.Register<IClipBoard>(new ClipBoard());

            _injector.Register<ComObjectManager>();
            _injector.Register<Toolbox>();
            _injector.RegisterSingle<CommandsViewModel>();
            _injector.Register<Func<Layout>>(() => _injector.Resolve<LogicControllerEditorViewModel>().Layout);
            // Both lambdas go through Func<Layout> on every call, so the provider reads the
            // editor's current layout rather than one captured at boot. The editor view model
            // itself is registered only further down.
            _injector.Register<IDatatypeQueryProvider>(new DatatypeQueryProvider(
                () => _injector.Resolve<Func<Layout>>()().Repository,
                () => _injector.Resolve<Func<Layout>>()().RuntimeLayout.Context.DatapointTypeManager));
            _injector.Register<IMarkerHistory>(new MarkerHistory(_injector.Resolve<IDatatypeQueryProvider>()));
            _injector.RegisterSingle<LogicControllerEditorViewModel>();
            _injector.Register<ZoomViewModel>();
            _injector.RegisterSingle<PropertyGridViewModel>();
            _injector.Register<IHelpPath>(new HelpPath(null));
            _injector.Register<HelpViewModel>();
            _injector.Register(SettingsLoader.Load(new FileInfo(PathBuilder.MakeEditorSettingsPath()).ForRead(), false));
            _injector.Register<ICommandCreator, CommandCreator>();
            _injector.Register(new OverlayViewModel(() => _injector.Resolve<LogicControllerEditorViewModel>().HasElements, _injector.Resolve<IMessageBus>()));
            _injector.RegisterSingle<FeedbackViewModel>();
            // the questions and errors of the start (loading the layout) and later ones need their handler on the bus
            _injector.Resolve<FeedbackViewModel>();
            return this;
        }
        
        public virtual void Shutdown()
        {
            _injector.Shutdown();
        }
    }
}
