/*
 * Turns editor toolbar and menu actions into messages on a shared message bus and exposes the
 * search form's state. The constructor subscribes to four message types, and those subscriptions
 * keep two fields current: an overlay flag from simulation and real-time visualization messages,
 * and the latest selection. Those fields decide whether commands can run. Every command property
 * builds a new command object on each read. Search follows a fixed cycle: Search sets
 * SearchInProgress and sends the options, FindPrevious and FindNext work only while it is set, and
 * a cancel message clears the text and the flag.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Messaging;

namespace Dravevio.LogicController.Gui.ViewModel
{
    public class CommandsViewModel : ViewModelBase
    {
        private readonly EditorSettings _editorSettings;
        private readonly IMessageBus _messageBus;
        private readonly IPrinter _printer;
        private bool _searchInProgress;
        private string _searchText;
        private bool _onlyCurrentWorksheet;
        private bool _includeRemarks;
        /// <summary>
        /// True while a simulation or real-time visualization is running; it blocks Check, Import
        /// and Export and is passed to the print commands.
        /// </summary>
        private bool _overlayActive;
        /// <summary>
        /// Stays null until the first SelectionChangedMessage arrives, so CreateCompositeBlock is
        /// disabled until then.
        /// </summary>
        private System.Collections.Generic.IEnumerable<object> _lastSelection;

        public CommandsViewModel(EditorSettings editorSettings, IMessageBus messageBus, IPrinter printer)
        {
            _editorSettings = editorSettings;
            _messageBus = messageBus;
            _printer = printer;
            RegisterRedirect(_editorSettings);
            // Sets the field directly rather than the property, because the OnlyCurrentWorksheet
            // setter would also run CancelSearch during construction.
            _onlyCurrentWorksheet = true;

            messageBus.Register<SearchMessage>(OnSearchMessage);
            // Simulation and real-time visualization messages both write the same flag, so the
            // most recent message of either kind decides it.
            _messageBus.Register<SimulationMessage>(m => _overlayActive = m.SimulationModeActive);
            _messageBus.Register<RealTimeVisulizationMessage>(m => _overlayActive = m.DoStart);
            _messageBus.Register<SelectionChangedMessage>(m =>
            {
                _lastSelection = m.Selection;
                // Makes WPF re-query CanExecute so CreateCompositeBlock updates as soon as the
                // selection changes.
                CommandManager.InvalidateRequerySuggested();
            });
        }

        private void OnSearchMessage(SearchMessage message)
        {
            // Only cancel requests are handled here; search-start, next and previous messages on
            // the same bus are ignored by this view model.
            if (message.Action == SearchMessage.SearchAction.CancelSearch)
            {
                SearchText = string.Empty;
                SearchInProgress = false;
            }
        }

        public bool GridEnabled
        {
            get { return _editorSettings.GridEnabled; }
            // Has no backing field here; the value lives in the shared editor settings and is read
            // from and written to them.
            set { Set(GridEnabled, value, enabled => _editorSettings.GridEnabled = enabled, null); }
        }

        public ICommand Check
        {
            get
            {
                // Sends a layout check and is disabled while the overlay flag is set.
                return new RelayCommand( _ => _messageBus.Send<CheckLayoutMessage>(new CheckLayoutMessage(true)),
                                         _ => !_overlayActive);
            }
        }

        public ICommand Settings
        {
            get { return new RelayCommand(_ => _messageBus.Send(new ChangeDeviceSettingsMessage())); }
        }

        public ICommand Import
        {
            get
            {
                return new RelayCommand(_ => _messageBus.Send<ImportMessage>(new ImportMessage()),
                                        _ => !_overlayActive);
            }
        }

        public ICommand Export
        {
            get
            {
                return new RelayCommand(_ => _messageBus.Send<ExportMessage>(new ExportMessage()),
                                                _ => !_overlayActive);
            }
        }

        public ICommand PrintCurrent
        {
            get
            {
                bool printWorkSheetOnly = true;
                // The overlay flag is passed as a delegate, so the print command reads its current
                // value whenever it is queried. The second argument is false here and true for the
                // preview command.
                return new PrintCommand(_printer, false, printWorkSheetOnly, () => _overlayActive);
            }
        }

        public ICommand PrintPreviewCurrent
        {
            get
            {
                bool printWorkSheetOnly = true;
                return new PrintCommand(_printer, true, printWorkSheetOnly, () => _overlayActive);
            }
        }

        public ICommand Search
        {
            get
            {
                return new RelayCommand( o =>
                                             {
                                                // Takes a snapshot of the worksheet, text and
                                                // remarks options before sending, so later edits do
                                                // not change the search already sent.
                                                var searchOptions = BuildSearchOptions();
                                                SearchInProgress = true;
                                                _messageBus.Send(new SearchMessage(searchOptions));
                                            },
                                         o => !string.IsNullOrEmpty(SearchText));
            }
        }

        public ICommand About
        {
            get
            {
                return new RelayCommand( _ => _messageBus.Send(new ShowAboutDialogMessage()));
            }
        }

        private SearchOptions BuildSearchOptions()
        {
            return new SearchOptions
                       {
                           OnlyCurrentworkSheet = OnlyCurrentWorksheet, 
                           SearchText = SearchText, 
                           IncludeRemarks = IncludeRemarks
                       };
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                Set(SearchText, value, val => _searchText = val);
            }
        }

        public bool OnlyCurrentWorksheet
        {
            get { return _onlyCurrentWorksheet; }
            set
            {
                Set(OnlyCurrentWorksheet, value, val => _onlyCurrentWorksheet = val);
                // Cancels any running search on every assignment, even when the value does not
                // change, because results found with the old scope would be out of date.
                CancelSearch.Execute(null);
            }
        }

        public bool IncludeRemarks
        {
            get { return _includeRemarks; }
            set
            {
                Set(IncludeRemarks, value, val => _includeRemarks = val);
                CancelSearch.Execute(null);
            }
        }

        public ICommand CancelSearch
        {
            get
            {
                return new RelayCommand(o =>
                                            {
                                                // This message also reaches OnSearchMessage, which
                                                // clears SearchText and SearchInProgress.
                                                _messageBus.Send(new SearchMessage(SearchMessage.SearchAction.CancelSearch));
                                            });
            }
        }

        public bool SearchInProgress
        {
            get { return _searchInProgress; }
            set
            {
                Set(SearchInProgress, value, val => _searchInProgress = val);
            }
        }

        public ICommand FindPrevious
        {
            get
            {
                return new RelayCommand(o =>
                                        {
                                            _messageBus.Send(new SearchMessage(SearchMessage.SearchAction.PreviousResult));
                                        }, 
                                        o => SearchInProgress);
            }
        }

        public ICommand FindNext
        {
            get
            {
                return new RelayCommand(o =>
                                            {
                                                _messageBus.Send(new SearchMessage(SearchMessage.SearchAction.NextResult));
                                            }, 
                                            o => SearchInProgress);
            }
        }

        public ICommand CreateCompositeBlock
        {
            get
            {
                return new RelayCommand(_=> _messageBus.Send(new CreateCompositeBlockMessage()),
                                        _ => _lastSelection != null && _lastSelection.Any());
            }
        }

        public ICommand ImportCompositeBlock
        {
            get
            {
                return new RelayCommand(_ => _messageBus.Send(new ImportCompositeBlockMessage()),
                                        _ => true);
            }
        }
    }
}
