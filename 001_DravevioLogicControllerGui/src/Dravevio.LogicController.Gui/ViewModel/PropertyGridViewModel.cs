/*
 * Turns the editor's current selection into a property-grid proxy and exposes it through the
 * PropertyDescriptor property. Selection-changed and refresh messages from the message bus both
 * lead to CreatePropertyGridDescriptors. That method picks a builder for a visual element, a link
 * or anything else, and hands it as a deferred factory to the nested LazyPropertyGridDescriptor.
 * The helper disposes the previous proxy, then runs the factory either at once or after a 550 ms
 * timer, so quick successive selections build only the last one. The builders reapply the UI
 * culture captured at construction because timed builds run on another thread.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Timers;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Messaging;
using Dravevio.LogicController.Gui.PropertyEditor;
using Dravevio.LogicController.Gui.UndoRedo;

using Timer = System.Timers.Timer;



namespace Dravevio.LogicController.Gui.ViewModel
{

    public class PropertyGridViewModel : NotificationObject
    {
        private readonly IMessageBus _messageBus;
        /// <summary>
        /// Copy of the last selection, kept so a refresh message can rebuild the grid for it. It
        /// stays null until the first selection message arrives.
        /// </summary>
        private List<object> _currentSelection;

        private readonly IMarkerHistory _markerHistory;
        private readonly IDatatypeQueryProvider _datatypeProvider;
        private readonly Func<Layout> _getLayout;

        private readonly LazyPropertyGridDescriptor _propertyDescriptor;
        /// <summary>
        /// UI culture of the constructing thread, which the builders reapply before creating
        /// descriptors.
        /// </summary>
        CultureInfo _culture;
        
        public PropertyGridViewModel(IMessageBus messageBus, ICommandCreator commandCreator, IMarkerHistory markerHistory, IDatatypeQueryProvider datatypeProvider, Func<Layout> getLayout)
        {
            _propertyDescriptor = new LazyPropertyGridDescriptor(this);

            _messageBus = messageBus;
            _markerHistory = markerHistory;
            _datatypeProvider = datatypeProvider;
            _getLayout = getLayout;

            _culture = Thread.CurrentThread.CurrentUICulture;

            // Closes over the injected command creator and datatype provider, so the message
            // handlers only supply the selection and the force flag.
            Action<IList<object>, bool?> createGrid = (selection, forceit) => CreatePropertyGridDescriptors(commandCreator, datatypeProvider, selection, forceit);

            messageBus.Register<SelectionChangedMessage>(message =>
                    {
                        // ToList snapshots the selection, so later changes to the message's
                        // sequence don't alter what a refresh rebuilds.
                        _currentSelection = message.Selection.ToList();
                        
                        // A null force flag makes the build wait for the timer, which debounces
                        // rapid selection changes.
                        createGrid(_currentSelection, null);
                    }
                );

            messageBus.Register<RefreshPropertyGridMessage>(message =>
            {
                // A refresh rebuilds the same selection immediately, without the delay.
                createGrid(_currentSelection, true);
            }
                );
        }

        private void CreatePropertyGridDescriptors(ICommandCreator commandCreator, IDatatypeQueryProvider datatypeProvider, IList<object> selection, bool? forceit)
        {
            // Each build gets a fresh context that carries the layout accessor and the injected
            // services.
            var gridContext = new PropertyGridContext(_getLayout)
                {
                    CommandCreator = commandCreator,
                    DatatypeQueryProvider = datatypeProvider,
                };

            var selected = SelectionProvider.Create(selection, gridContext);

            // Visual elements are delayed unless forced and links are always delayed. Any other
            // selection gets an empty proxy immediately, so the old grid is cleared without
            // waiting.
            if (selected is IVisualElement)
            {
                var asExternalElement = selected as IVisualExternalElement;
                // The as-casts yield null for elements that aren't external, output or input, and
                // the builder then leaves the matching proxies out.
                _propertyDescriptor.SetIt(() => BuildForVisualElement(_messageBus, selected, gridContext, asExternalElement, asExternalElement as OutElement, asExternalElement as InElement), forceit == true); 
            }
            else if (selected is IVisualLink)
            {
                _propertyDescriptor.SetIt(() => BuildForLink(_messageBus, selected, gridContext));
            }
            else
                _propertyDescriptor.SetIt(() => BuildEmpty(_messageBus, selected), true);
        }

        private static PropertyEditorProxy BuildEmpty(IMessageBus messageBus, object selected)
        {
            return new PropertyEditorProxy(messageBus, selected);
        }

        private PropertyEditorProxy BuildForLink(IMessageBus messageBus, object selected, PropertyGridContext gridContext)
        {
            // Timed builds run on a thread-pool thread raised by the timer, and that thread's UI
            // culture may differ from the one captured at construction.
            Thread.CurrentThread.CurrentUICulture = _culture;

            return new PropertyEditorProxy(messageBus,
                                            PropertyDescriptorFactory.Create(selected, gridContext, _markerHistory, _datatypeProvider),
                                            new ParameterProxy(null, gridContext)
                                            );
        }

        private PropertyEditorProxy BuildForVisualElement(IMessageBus messageBus, object selected, PropertyGridContext gridContext, IVisualExternalElement asExternalElement, OutElement asOutElement, InElement asInElement)
        {
            Thread.CurrentThread.CurrentUICulture = _culture;

            // Elements with a custom parameter configurator get no in-point or out-point proxies.
            var elementUsesCustomParameterConfigurator = selected is IVisualRuntimeElement && ((IVisualRuntimeElement)selected).UsesCustomParameterConfigurator;

            // The data type section appears only for external elements. The group-address sections
            // come from the runtime of an output or input element, cast to IExternalElement.
            return new PropertyEditorProxy(messageBus,
                                            PropertyDescriptorFactory.Create(selected, gridContext, _markerHistory, _datatypeProvider),
                                            new ParameterProxy(selected as IVisualRuntimeElement, gridContext),
                                            elementUsesCustomParameterConfigurator ? null : new InPointProxy(selected as IVisualRuntimeElement, gridContext),
                                            elementUsesCustomParameterConfigurator ? null : new OutPointProxy(selected as IVisualRuntimeElement, gridContext),
                                            new MetaInfoPropertyProxy(selected as IVisualRuntimeElement),
                                            asExternalElement != null ? new DataTypePropertyProxy(asExternalElement, gridContext) : null,
                                            asOutElement != null ? new GroupAddressPropertyProxy(asOutElement.Runtime as IExternalElement) : null,
                                            asInElement != null ? new GroupAddressPropertyProxy(asInElement.Runtime as IExternalElement) : null
                                            );
        }

        /// <summary>
        /// Returns null while a build is pending, because SetIt disposes and clears the previous
        /// proxy before the delay. The setter also goes through the delay.
        /// </summary>
        public PropertyEditorProxy PropertyDescriptor
        {
            get { return _propertyDescriptor.GetIt(); }
            set { _propertyDescriptor.SetIt(() => value); }
        }

        /// <summary>
        /// Debounces proxy creation, because each SetIt restarts a 550 ms countdown. For example,
        /// selections at 0 ms and 300 ms build only the second one, at about 850 ms.
        /// </summary>
        private class LazyPropertyGridDescriptor
        {
            private readonly Timer _showTimer;
            private readonly PropertyGridViewModel _model;
            private PropertyEditorProxy _proxy;
            private Func<PropertyEditorProxy> _setProxy;
            /// <summary>
            /// Guards _proxy and _setProxy between callers of SetIt and the timer's Elapsed
            /// handler, which runs on another thread.
            /// </summary>
            private readonly object _lockObject = new object();

            public LazyPropertyGridDescriptor(PropertyGridViewModel model)
            {
                _model = model;
                // The interval is in milliseconds. AutoReset keeps its default, so the handler has
                // to stop the timer itself.
                _showTimer = new Timer(550);
                _showTimer.Elapsed += ShowPropertyGridContent;
            }

            private void ShowPropertyGridContent(object sender, ElapsedEventArgs e)
            {
                lock (_lockObject)
                {

                    // Stopping first keeps the auto-resetting timer from rebuilding the same proxy
                    // every interval.
                    _showTimer.Stop();
                    _proxy = _setProxy();
                    // Raised while the lock is held, on whichever thread ran the build.
                    _model.OnPropertyChanged("PropertyDescriptor");
                }
            }

            public PropertyEditorProxy GetIt()
            {
                return _proxy;
            }

            public void SetIt(Func<PropertyEditorProxy> lazyProxy, bool forceIt = false)
            {
                lock (_lockObject)
                {
                    _showTimer.Stop();

                    // The replaced proxy is disposed before the new one exists, so the grid has no
                    // proxy during the delay.
                    if (_proxy != null)
                    {
                        _proxy.Dispose();
                        _proxy = null;
                    }
                   
                    _setProxy = lazyProxy;

                    // Forced builds run synchronously on the caller's thread, still inside the
                    // lock. The handler can take the lock again because Monitor locks are
                    // reentrant.
                    if (!forceIt)
                        _showTimer.Start();
                    else
                        ShowPropertyGridContent(null, null);
                }

            }
        }
    }
}
