/*
 * Loads a logic-controller layout and exposes it to a WPF editor as worksheet view models,
 * commands and message-bus handlers. The constructor loads the layout, makes sure it has at least
 * one worksheet, and mirrors the layout's worksheets into WorkSheetItems. It then registers
 * handlers that route editing, search, simulation, real-time visualization, composite function
 * block and file messages to the layout, the undo manager and helper objects. _layout,
 * _currentWorksheet, the undo manager's modified flag and _overlayActive are shared by these
 * handlers and by the commands' can-execute checks. If loading fails, _layout stays null and none
 * of this wiring happens, so the simulator, visualizer and navigator stay null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Download;
using Dravevio.LogicController.Engine;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.CFB;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Controls;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Messaging;
using Dravevio.LogicController.Gui.Plugin.Download;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.RealTimeVisualization;
using Dravevio.LogicController.Gui.Simulation;
using Dravevio.LogicController.Gui.UndoRedo;
using Dravevio.LogicController.Persistence;
using Microsoft.Win32;
using PropertyChanged;

namespace Dravevio.LogicController.Gui.ViewModel
{
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification="Reviewed. Suppression is OK here.")]
	public class LogicControllerEditorViewModel : ViewModelBase
	{
        #region Ctors and the Like

		/// <summary>
		/// Settable from outside, but the constructor assigns it before loading, because load
		/// failures are reported through it.
		/// </summary>
		public IMessageBus MessageBus { get; set; }

		/// <summary>
		/// Null when the constructor's load failed; LoadLayout replaces it and raises a change
		/// notification for it.
		/// </summary>
		public Layout Layout
		{
			get { return _layout; }
		}

		public LogicControllerEditorViewModel(ILayoutProvider layoutProvider, IMessageBus messageBus, IClipBoard clipBoard, 
			EditorSettings editorSettings, ICommandCreator commandCreator, IUndoManager undoManager, IMarkerHistory markerHistory, 
			IDatatypeQueryProvider datatypeProvider, IPrinter printer, IRemoteDeviceManager deviceManager, ILogger logger, CompositeFunctionBlocks compositeFunctionBlocks)
		{
			_undoManager = undoManager;
			_markerHistory = markerHistory;
			_datatypeProvider = datatypeProvider;
			_printer = printer;
			_logger = logger;
			_compositeFunctionBlocks = compositeFunctionBlocks;

			// Created before the layout is loaded; its Current changes are passed to
			// _elementViewNavigator, which exists only once a layout has loaded.
			_searchContext = new SearchContext();
			_searchContext.PropertyChanged += NewCurrentSearchResultChanged;

			_layoutProvider = layoutProvider;
			_clipBoard = clipBoard;
			_editorSettings = editorSettings;
			_commandCreator = commandCreator;

			// Used by the composite function block import and export handlers to report exceptions
			// from file operations.
			_errorHandler = new UserMessageErrorHandler(messageBus, logger);

			// Must come before the load below, since DoLoadLayoutWithErrorHandling sends its error
			// messages through MessageBus.
			MessageBus = messageBus;
			// On failure the error default returns null, so the whole block below is skipped.
			_layout = DoLoadLayoutWithErrorHandling(layoutProvider.Load, () => null);
				// default to null in case of exception
			if (_layout != null)
			{
				// add one worksheet if there is no worksheet initially
				if (!_layout.Worksheets.Any())
				{
					// The worksheet name is generated against an empty set of existing worksheets,
					// because the layout has none at this point.
					var initialWorksheet = new Worksheet(Names.NewWorksheet(Enumerable.Empty<Worksheet>()));
					_layout.AddWorksheet(initialWorksheet, -1);
				}

				// The factory wraps each layout worksheet in a WorksheetViewModel; the lookup
				// finds an existing view model by its Worksheet reference and throws if none
				// matches.
				FillAndRegisterRedirect(_layout.Worksheets, _workSheetItems,
				                                           worksheet =>
				                                           new WorksheetViewModel(worksheet, clipBoard, _layout, editorSettings,
				                                                                  messageBus, commandCreator, markerHistory, _datatypeProvider),
				                                           worksheet => _workSheetItems.First(model => model.Worksheet == worksheet));

				// Assigns the field directly, so the setter's ResetSelection and change
				// notification do not run; First cannot fail because a worksheet was added above
				// if there was none.
				_currentWorksheet = WorkSheetItems.First();

				// Handlers are registered only for a loaded layout, and they capture this
				// instance.
				RegisterMessages(messageBus, editorSettings, commandCreator, markerHistory);

				_elementViewNavigator = new ElementViewNavigator(MessageBus, _layout, this);

				// Changes to the undo stack cancel any running search; see
				// OnUndoManagerPropertyChanged.
				_undoManager.PropertyChanged += OnUndoManagerPropertyChanged;

				// The layout is passed as a function, so the simulator always reads the current
				// _layout, including one set later by LoadLayout. The step delay comes from
				// EngineRuntime.EngineDelay in milliseconds, and each clock tick raises a
				// SimulationClock change.
				_simulator = new Simulator(() => _layout,
				                           () => TimeSpan.FromMilliseconds(EngineRuntime.EngineDelay),
				                           () => OnPropertyChanged(() => SimulationClock));

				// Hints go through the RealTimeModeHint setter, which raises its notification on
				// the dispatcher, and failures go to RealTimeErrorCallback.
				_realTimeVisualizer = new RealTimeVisualizer(deviceManager, () => _layout, logger, null,
				                                             hint => RealTimeModeHint = hint, RealTimeErrorCallback);
			}
		}

		/// <summary>
		/// Runs load and returns its result; on any exception it logs the inner exception if there
		/// is one, shows an error box and returns errorDefault(). The more specific
		/// InvalidLayoutDataException is caught first so that its localized text is shown; other
		/// exceptions show their plain Message. For example, the constructor passes a default of
		/// null, while import passes the current layout.
		/// </summary>
		private Layout DoLoadLayoutWithErrorHandling(Func<Layout> load, Func<Layout> errorDefault)
		{
			try
			{
				return load();
			}
			catch (InvalidLayoutDataException e)
			{
				_logger.Error(e.InnerException ?? e);
				MessageBus.Send(new UserFeedbackMessage(e.LocalizedMessage(), MessageBoxButton.OK, MessageBoxImage.Error));
			}
			catch (Exception e)
			{
				_logger.Error(e.InnerException ?? e);
				MessageBus.Send(new UserFeedbackMessage(e.Message, MessageBoxButton.OK, MessageBoxImage.Error));
			}

			return errorDefault();
		}

		/// <summary>
		/// Does nothing while _realTimeVisualizer is null. The two message sends run on the UI
		/// thread through Dispatcher.Invoke, whichever thread reports the error. The visualizer is
		/// stopped between them, before the aborted message is sent.
		/// </summary>
		private void RealTimeErrorCallback(Exception exception)
		{
			if (_realTimeVisualizer != null)
			{
				Application.Current.Dispatcher.Invoke(new Action(() => MessageBus.Send(new UserFeedbackMessage(exception.Message, MessageBoxButton.OK, MessageBoxImage.Error))));
				_realTimeVisualizer.Stop();
				Application.Current.Dispatcher.Invoke(new Action(() => MessageBus.Send<RealTimeVisulizationAbortedMessage>()));
			}
		}

		/// <summary>
		/// Each handler reads fields such as _layout and CurrentWorksheet when the message arrives,
		/// not when it is registered.
		/// </summary>
		private void RegisterMessages(IMessageBus messageBus, EditorSettings editorSettings, ICommandCreator commandCreator, IMarkerHistory markerHistory)
		{
			// Only selected items that are IVisualMarker are touched in the marker history; other
			// selected items are skipped.
			messageBus.Register<SelectionChangedMessage>(message => markerHistory.Touch(message.Selection.OfType<IVisualMarker>().ToArray()));

			messageBus.Register<InvertConnectionPointMessage>(message => message.DoIt(commandCreator));
			messageBus.Register<NameChangedMessage>(message => message.DoIt(commandCreator));
			// New elements and links always go to the worksheet that is current when the message
			// arrives.
			messageBus.Register<CreateElementMessage>(message => message.Create(_layout, CurrentWorksheet.Worksheet, _commandCreator, messageBus));
			messageBus.Register<CreateCompositeElementMessage>(message => message.Create(_layout, CurrentWorksheet.Worksheet, _commandCreator, messageBus));
			messageBus.Register<CreateLinkMessage>(message => message.Create(_layout, CurrentWorksheet.Worksheet, _commandCreator, _datatypeProvider));

			messageBus.Register<RenameMessage>(message => CurrentWorksheet.IsEditMode = !CurrentWorksheet.IsEditMode);

			// Marking the layout as modified enables the Save command.
			messageBus.Register<EnableSaveMessage>(message => _undoManager.IsModified = true);

			// The result is written back into the message object, where the sender reads it.
			messageBus.Register<ValidateElementNameMessage>(message => message.IsValid = _layout.Elements.IsNameUnique(message.NewName));

			messageBus.Register<AddWorksheetMessage>(message =>
			                                         	{
			                                         		// After the command runs, the last entry of
			                                         		// WorkSheetItems becomes the current worksheet.
			                                         		message.RunCommand(_commandCreator.Create<AddWorksheetCommand, Layout>(_layout));

			                                         		CurrentWorksheet = WorkSheetItems.Last();
			                                         	});

			messageBus.Register<DeleteWorksheetMessage>(DeleteWorksheet);

			messageBus.Register<ToggleGridMessage>(message => editorSettings.GridEnabled = !editorSettings.GridEnabled);

			messageBus.Register<ZoomFactorMessage>(message => _editorSettings.CurrentZoom = message.CurrentZoom);

			// The link to delete is found in the layout repository by the id carried in the
			// message.
			messageBus.Register<DeleteLinkMessage>(message => message.RunCommand(
				                                      	_commandCreator.Create<DeleteLinkCommand, Layout, Worksheet, IVisualLink, IDatatypeQueryProvider>(
				                                      		_layout, CurrentWorksheet.Worksheet, _layout.Repository.Lookup<IVisualLink>(message.LinkId),
				                                      		_datatypeProvider)));

			messageBus.Register<SearchMessage>(DoSearch);

			messageBus.Register<CheckLayoutMessage>(message => DoCheck(messageBus, message));

			// Builds the download image from the layout context with a little-endian writer and
			// writes its bytes to the chosen file; exceptions are not caught here.
			messageBus.Register<SaveDownloadImageMessage>(message =>
			                                               File.WriteAllBytes(message.FileName,
			                                                                  new DownloadImageCreator(_layout.Context, stream => new LittleEndianBinaryWriter(stream, true))
			                                                                  	.CreateImage().DownloadImage));

			messageBus.Register<ExportMessage>(message => ExportLayout());

			messageBus.Register<ImportMessage>(message => ImportLayout(messageBus));

			messageBus.Register<SaveLayoutMessage>(_ => _layoutProvider.Save(_layout));

			messageBus.Register<SimulationMessage>(m =>
			                                       	{
			                                       		// The overlay flag follows the simulation state and
			                                       		// is set after the simulator has started or stopped.
			                                       		EnableSimulation(m.SimulationModeActive, m.SimulationStartTime, m.CurrentSimulationSpeed);
			                                       		_overlayActive = m.SimulationModeActive;
			                                       	});

			messageBus.Register<PerformSimulationStepMessage>(m => _simulator.Step());

			messageBus.Register<RealTimeVisulizationMessage>(DoRealTimeVisualization);

			messageBus.Register<AdjustSimulationTimeMessage>(m => _simulator.SetCurrentTime(m.NewTime));

			messageBus.Register<EditCompositeBlockMessage>(OnEditCompositeBlockMessage);
			messageBus.Register<CreateCompositeBlockMessage>(OnCreateCompositeBlockMessage);
			messageBus.Register<DeleteCompositeBlockMessage>(OnDeleteCompositeBlockMessage);
			messageBus.Register<ImportCompositeBlockMessage>(OnImportCompositeBlockMessage);
			messageBus.Register<ExportCompositeBlockMessage>(OnExportCompositeBlockMessage);

			messageBus.Register<ChangeDeviceSettingsMessage>(OnChangeDeviceSettingsMessage);

			// Both objects exist here, because handlers are only registered when the layout
			// loaded.
			messageBus.Register<WindowClosingMessage>(_ => HandleClose());
		}

		/// <summary>
		/// True only if the clipboard holds ClipboardElements and at least one item's id equals the
		/// id of an element or link on the worksheet. The id sequence is rebuilt for each clipboard
		/// item, so the cost grows with clipboard items times worksheet elements plus links.
		/// </summary>
		private bool ClipboardContainsElementsFromWorksheet(Worksheet worksheet)
		{
			return _clipBoard.Has<ClipboardElements>() &&
				_clipBoard.Get<ClipboardElements>().Items.Any(ci => worksheet.Elements.Select(e => e.Id).Concat(worksheet.Links.Select(l => l.Id)).Any(id => id == ci.Id));
		}

		/// <summary>
		/// Asks only if the validator allows deletion; otherwise it returns silently. The question
		/// text warns about the clipboard when that holds items from this worksheet.
		/// </summary>
		private void DeleteWorksheet(DeleteWorksheetMessage message)
		{
			if (new DeleteWorksheetCommandValidator(_layout).Validate().Success)
			{
				bool clipboardContainsElements = ClipboardContainsElementsFromWorksheet(message.Worksheet);
				string question = clipboardContainsElements
				                  ? string.Format(CommandText.DeleteWorksheetWithFilledClipboardWarning, message.Worksheet.Name)
				                  : string.Format(CommandText.DeleteWorksheetWarning, message.Worksheet.Name);

				var userFeedbackMessage = new UserFeedbackMessage(question, MessageBoxButton.YesNo, MessageBoxImage.Question);
				MessageBus.Send(userFeedbackMessage);

				// The user's answer is read from the message after Send returns.
				if (userFeedbackMessage.ShouldExecute)
				{
					message.RunCommand(_commandCreator.Create<DeleteWorksheetCommand, Layout, Worksheet, IMarkerHistory, IDatatypeQueryProvider>(_layout, message.Worksheet, _markerHistory, _datatypeProvider));

					// The clipboard is discarded only when it held ids from the deleted worksheet;
					// otherwise it is left as it is.
					if (clipboardContainsElements)
					{
						_clipBoard.DiscardMe();
					}
				}
			}
		}
        #endregion

		#region simulation & live measurement

		private void HandleClose()
		{
			_realTimeVisualizer.Stop();
			_simulator.Stop();
		}

		private void DoRealTimeVisualization(RealTimeVisulizationMessage realTimeVisulizationMessage)
		{
			// The overlay flag is set before starting, so it stays true even if Start throws.
			_overlayActive = realTimeVisulizationMessage.DoStart;
			if (realTimeVisulizationMessage.DoStart)
			{
				CancelSearch();
				ResetSelection();

				try
				{
					_realTimeVisualizer.Start();
				}
				catch (Exception e)
				{
					// told and ended as an abort once the start has reached every handler
					Application.Current.Dispatcher.BeginInvoke(new Action(() => RealTimeErrorCallback(e)));
				}
			}
			else
			{
				_realTimeVisualizer.Stop();
				// Clears the backing field only, so no RealTimeModeHint change is raised here.
				_realTimeModeHint = null;
			}
		}

		/// <summary>
		/// Starting cancels the search and clears the selection first; stopping does neither.
		/// </summary>
		private void EnableSimulation(bool simulationModeActive, DateTime simulationStartTime, SimulationSpeed currentSimulationSpeed)
		{
			if (simulationModeActive)
			{
				CancelSearch();
				ResetSelection();
				_simulator.Start(simulationStartTime, currentSimulationSpeed);
			}
			else
			{
				_simulator.Stop();
			}
		}

		private string _realTimeModeHint;

		/// <summary>
		/// The setter raises its notification through Dispatcher.Invoke, so the visualizer can set
		/// the hint from any thread.
		/// </summary>
		public string RealTimeModeHint
		{
			get { return _realTimeModeHint; }

			set
			{
				_realTimeModeHint = value;
				Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => OnPropertyChanged(() => RealTimeModeHint)));
			}
		}

		private void CancelSearch()
		{
			MessageBus.Send(new SearchMessage(SearchMessage.SearchAction.CancelSearch));
		}

		public IDateTimeProvider SimulationClock
		{
			// Null outside simulation mode, so the view only gets a clock while a simulation is
			// running.
			get { return !IsInSimulationMode ? null : _simulator.Clock; }
		}

        public bool IsInSimulationMode
		{
			// False when the simulator was never created, for example after a failed load or in a
			// printing clone.
			get { return _simulator != null && _simulator.IsInSimulationMode; }
		}
        #endregion

        #region Functionality

		/// <summary>
		/// Offers to save unsaved changes first. The import then runs whether the user answered yes
		/// or no, and into the existing layout. The import result is discarded, and the error
		/// default keeps _layout. Undo history is cleared and the layout marked modified even if
		/// the import failed.
		/// </summary>
		private void ImportLayout(IMessageBus messageBus)
		{
			if (_undoManager.IsModified)
			{
				var userFeedbackMessage = new UserFeedbackMessage(CommandText.UnsavedChangesImportWarning, MessageBoxButton.YesNo, MessageBoxImage.Question);
				messageBus.Send(userFeedbackMessage);

				if (userFeedbackMessage.ShouldExecute)
				{
					messageBus.Send(new SaveLayoutMessage());
				}
			}
            DoLoadLayoutWithErrorHandling(() => _layoutProvider.ImportInto(_layout), () => _layout);
			_undoManager.Reset();
			_undoManager.IsModified = true;
		}

		private void ExportLayout()
		{
			_layoutProvider.Export(_layout);
		}

		/// <summary>
		/// The statistics dialog opens always when AlwaysOpenDialog is set, as it is for
		/// CheckCommand, and otherwise only when the collector reports the layout invalid.
		/// </summary>
		private void DoCheck(IMessageBus messageBus, CheckLayoutMessage message)
		{
			var collector = new StatisticsCollector(_layout.Context);
			if (message.AlwaysOpenDialog)
			{
				messageBus.Send(new ShowLayoutStatisticDialogMessage(collector));
			}
			else
			{
				CheckLayoutAndOpenMessageIfNeeded(collector, messageBus);
			}
		}

		private void CheckLayoutAndOpenMessageIfNeeded(StatisticsCollector collector, IMessageBus messageBus)
		{
			if (!collector.IsValid)
			{
				var message = new ShowLayoutStatisticDialogMessage(collector);
				messageBus.Send(message);
			}
		}

		private void OnUndoManagerPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			// Only a change named UndoCommands cancels the search; other property names are
			// ignored.
			if (args.PropertyName == "UndoCommands")
			{
				MessageBus.Send(new SearchMessage(SearchMessage.SearchAction.CancelSearch));
			}
		}

		private void NewCurrentSearchResultChanged(object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == "Current")
			{
				// Each new current search result is brought into view by the navigator.
				_elementViewNavigator.BrinIntoView(_searchContext.Current);
			}
		}

		private void DoSearch(SearchMessage message)
		{
			// The worksheet list is computed for every action, but only NewSearch and CancelSearch
			// use it.
			IEnumerable<WorksheetViewModel> worksheets = GetWorksheetsForSearch(message);

			switch (message.Action)
			{
				case SearchMessage.SearchAction.NewSearch:
					_searchContext.Start(message.Query, message.WithDescriptions, worksheets);
					break;

				case SearchMessage.SearchAction.NextResult:
					_searchContext.MoveNext();
					break;

				case SearchMessage.SearchAction.PreviousResult:
					_searchContext.MovePrevious();
					break;

				case SearchMessage.SearchAction.CancelSearch:
					_searchContext.Cancel(worksheets);
					break;

				default:
					// Any action value outside the four handled ones throws.
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Returns only the current worksheet, or all worksheets rotated so the current one comes
		/// first while keeping their cyclic order. Example: [A,B,C,D] with C current gives
		/// [D,A,B,C], then [C,D,A,B]. The Count check stops the loop for an empty list.
		/// </summary>
		private IEnumerable<WorksheetViewModel> GetWorksheetsForSearch(SearchMessage message)
		{
			List<WorksheetViewModel> worksheets = new List<WorksheetViewModel>();

			if (message.OnlyCurrentWorksheet)
			{
				worksheets.Add(CurrentWorksheet);
			}
			else
			{
				worksheets = WorkSheetItems.ToList();

				while (worksheets.IndexOf(CurrentWorksheet) != 0 && worksheets.Count != 0)
				{
					WorksheetViewModel lastItem = worksheets.Last();
					worksheets.Remove(lastItem);
					worksheets.Insert(0, lastItem);
				}
			}

			return worksheets;
		}

		public WorksheetViewModel CurrentWorksheet
		{
			get { return _currentWorksheet; }
			set
			{
				// Setting the same worksheet does nothing; otherwise the selection of the previous
				// worksheet is reset before switching.
				if (_currentWorksheet != value)
				{
					ResetSelection();
					_currentWorksheet = value;
					OnPropertyChanged(() => CurrentWorksheet);
				}
			}
		}

		/// <summary>
		/// Takes every selected item out of edit mode, then deselects those still selected. The
		/// Where result is copied with ToList before any item is changed.
		/// </summary>
		private void ResetSelection()
		{
			if (_currentWorksheet != null)
			{
                _currentWorksheet.SelectedItems.Foreach(item => item.IsEditMode = false);

                _currentWorksheet.SelectedItems.Where(item => item.IsSelected).ToList().Foreach(item => item.IsSelected = false);

			}
		}

		public string LayoutName
		{
			get { return _layout.Name; }
			set
			{
				// Goes through the base class Set with the old name, the new name, a setter on the
				// layout and the property name used for notification.
				Set(_layout.Name, value, name => _layout.Name = name, null, "LayoutName");
			}
		}

		public bool HasElements
		{
			get
			{
				// False when no layout loaded or when no worksheet has any element.
				if (_layout != null)
				{
					return _layout.Worksheets.Any(w => w.Elements.Any());
				}

				return false;
			}
		}
		#endregion

		#region Commands

		public ICommand Save
		{
			get
			{
				// Each get returns a new command object. Saving is allowed only with unsaved
				// changes and outside simulation.
				return new RelayCommand(
					_ => MessageBus.Send(new SaveLayoutMessage()), _ => _undoManager.IsModified && !IsInSimulationMode);
			}
		}

		public ICommand CheckCommand
		{
			get
			{
				return new RelayCommand(
					_ => DoCheck(MessageBus, new CheckLayoutMessage(true)), o => !IsInSimulationMode);
			}
		}

		public ICommand ExportCommand
		{
			get
			{
				return new RelayCommand(
					_ => ExportLayout(), _ => !IsInSimulationMode);
			}
		}

		public ICommand ImportCommand
		{
			get
			{
				return new RelayCommand(
					_ => ImportLayout(MessageBus), _ => !IsInSimulationMode);
			}
		}

		public ICommand Undo
		{
			// A null parameter undoes one step; a command parameter undoes back to that command.
			// Disabled while a simulation or real-time overlay is active or the stack is empty.
			get { return new RelayCommand<IUndoableCommand>(c => { if (c == null) _undoManager.Undo(); else _undoManager.UndoTo(c); }, c => !_overlayActive && _undoManager.UndoCommands.Count > 0); }
		}

		public ICommand Redo
		{
			// Works like Undo, but for the redo stack.
			get { return new RelayCommand<IUndoableCommand>(c => { if (c == null) _undoManager.Redo(); else _undoManager.RedoTo(c); }, c => !_overlayActive && _undoManager.RedoCommands.Count > 0); }
		}

		public ObservableCollection<WorksheetViewModel> WorkSheetItems
		{
			get { return _workSheetItems; }
		}

		public ICommand ToggleGridCommand
		{
			get { return new SimpleMessageCommand<ToggleGridMessage>(MessageBus); }
		}

		public ICommand AddWorksheetCommand
		{
			get { return new SimpleMessageCommand<AddWorksheetMessage>(MessageBus, _ => !IsInSimulationMode); }
		}

		public ICommand DeleteWorksheetCommand
		{
			get
			{
				// The command parameters are turned into the DeleteWorksheetMessage that is sent.
				return new SendMessageCommand<DeleteWorksheetMessage>(
					MessageBus, parameters => new DeleteWorksheetMessage(parameters), _ => !IsInSimulationMode);
			}
		}

		public ICommand ZoomDefault
		{
			get { return new RelayCommand(_ => _editorSettings.CurrentZoom = ZoomInfo.DefaultZoom, null); }
		}

		public ICommand Help
		{
			get { return new RelayCommand(_ => MessageBus.Send<HelpMessage>(), o => !_overlayActive); }
		}

		public ICommand SelectAll
		{
			// Selects every diagram item of the current worksheet.
			get { return new RelayCommand(_ => _currentWorksheet.DiagramItems.Foreach(i => i.IsSelected = true), o => !_overlayActive); }
		}

		public ICommand FindInvoked
		{
			get { return new RelayCommand(_ => MessageBus.Send<FindInvokedMessage>(), null); }
		}

		public ICommand PrintCommand
		{
			// The four print commands differ only in their two flags. Each receives the overlay
			// state as a function, so it is read when the command checks it, not when the command
			// is created.
			get { return new Gui.Commands.PrintCommand(_printer, false, false, () => _overlayActive); }
		}

		public ICommand PrintPreviewCommand
		{
			get { return new Gui.Commands.PrintCommand(_printer, true, false, () => _overlayActive); }
		}

		public ICommand PrintCurrentCommand
		{
			get { return new Gui.Commands.PrintCommand(_printer, false, true, () => _overlayActive); }
		}

		public ICommand PrintPreviewCurrentCommand
		{
			get { return new Gui.Commands.PrintCommand(_printer, true, true, () => _overlayActive); }
		}

		public Simulator Simulator
		{
			get { return _simulator; }
		}

		#endregion

		#region Load, Export, Import

		/// <summary>
		/// Ignores null. Requires CurrentWorksheet to be set, so the constructor's load must have
		/// succeeded. The order matters: selection and view models are cleared and undo history
		/// reset before the layout is swapped, and the view models are then rebuilt from the new
		/// layout. Setting CurrentWorksheet through the setter raises its notification. The
		/// simulator and visualizer pick up the new layout through their functions.
		/// </summary>
		public void LoadLayout(Layout newLayout)
		{
			if (newLayout != null)
			{
				CurrentWorksheet.SelectedItems.Clear();
				WorkSheetItems.Clear();
				_undoManager.Reset();
				_layout = newLayout;
				FillAndRegisterRedirect(_layout.Worksheets, _workSheetItems,
				                                           worksheet =>
				                                           new WorksheetViewModel(worksheet, _clipBoard, _layout, _editorSettings,
				                                                                  MessageBus, _commandCreator, _markerHistory, _datatypeProvider),
				                                           worksheet => _workSheetItems.First(model => model.Worksheet == worksheet));
				CurrentWorksheet = _workSheetItems.First();
				_elementViewNavigator = new ElementViewNavigator(MessageBus, newLayout, this);
				OnPropertyChanged(() => Layout);
				_undoManager.IsModified = true;
			}
		}

		/// <summary>
		/// If the moved worksheet was current, the view model now at the target index becomes
		/// current. This depends on WorkSheetItems following the layout's new order. Example:
		/// moving the current sheet from 0 to 2 selects WorkSheetItems[2].
		/// </summary>
		public void MoveWorksheetToPosition(WorksheetViewModel source, int position)
		{
			bool sourceWasCurrent = source == CurrentWorksheet;

			_layout.MoveWorksheetToPositiion(source.Worksheet, position);

			if (sourceWasCurrent)
			{
				CurrentWorksheet = WorkSheetItems[position];
			}

			_undoManager.IsModified = true;
		}

		#endregion
        
		#region Cfb stuff

		private void OnEditCompositeBlockMessage(EditCompositeBlockMessage message)
		{
			// The block is editable only when its template is neither imported nor protected.
			var cfbDialog = new CompositeFunctionBlockDialog
			                	{DataContext = new CompositeFunctionBlockViewModel(message.Template.MetaInfo, _compositeFunctionBlocks, !message.Template.IsImported && !message.Template.IsProtected, true)};
			cfbDialog.Owner = Application.Current.MainWindow;
			cfbDialog.ShowDialog();
			// The DataContext is cleared after the modal dialog closes.
			cfbDialog.DataContext = null;
		}

		/// <summary>
		/// Runs only when validation succeeds; a failed validation is dropped without feedback,
		/// unlike creation.
		/// </summary>
		private void OnDeleteCompositeBlockMessage(DeleteCompositeBlockMessage message)
		{
			var deleteCompositeFunctionBlockCommand = new DeleteCompositeFunctionBlockCommand(message.Descriptor, MessageBus, _compositeFunctionBlocks);
			UndoRedo.ValidationResult canExecute = deleteCompositeFunctionBlockCommand.CanExecute();

			if (canExecute.Success)
			{
				deleteCompositeFunctionBlockCommand.Execute();
			}
		}

		private void OnCreateCompositeBlockMessage(CreateCompositeBlockMessage message)
		{
			var metaInfo = new MetaInformation();
			// The same MetaInformation instance goes to the command and to the dialog view model,
			// so what the user enters in the dialog is what the command uses.
			var command = _commandCreator.Create<CreateCompositeFunctionBlockCommand, MetaInformation, IEnumerable<IObject>, Layout, CompositeFunctionBlocks>(metaInfo, _currentWorksheet.SelectedItems,  _layout, _compositeFunctionBlocks);
			UndoRedo.ValidationResult result = command.CanExecute();

			var vm = new CompositeFunctionBlockViewModel(metaInfo, _compositeFunctionBlocks, true, false);

			if (result.Success)
			{
				var cfbDialog = new CompositeFunctionBlockDialog {DataContext = vm };
				cfbDialog.Owner = Application.Current.MainWindow;

				bool? dialogResult = cfbDialog.ShowDialog();
				// The command runs only when the dialog returns true; cancelling or closing leaves
				// the layout unchanged.
				if (dialogResult.HasValue && dialogResult.Value)
				{
					command.Execute();
				}

				cfbDialog.DataContext = null;
			}
			else
			{
				// On validation failure no dialog opens; the validation result's text is shown as
				// an error.
				MessageBus.Send(new UserFeedbackMessage(result.ToString(), MessageBoxButton.OK, MessageBoxImage.Error));
			}
		}

		private void OnImportCompositeBlockMessage(ImportCompositeBlockMessage obj)
		{
			// Only existing files can be chosen; exceptions from the import are passed to
			// _errorHandler.
			var fd = new OpenFileDialog { Title = ElementText.ImportCompositeFunctionBlock, CheckFileExists = true, Filter = ElementText.CfbFilesFilter };

			if (fd.ShowDialog().GetValueOrDefault())
			{
				_errorHandler.Handle(() => _compositeFunctionBlocks.Import(fd.FileName));
			}
		}

		private void OnExportCompositeBlockMessage(ExportCompositeBlockMessage message)
		{
			// The export dialog starts with the protection state of the block being exported; the
			// file name and protection chosen there are used on OK.
			var vm = new ExportCfbViewModel(message.Descriptor.IsProtected);

			var exportDialog = new ExportCfbDialog { DataContext = vm };
			exportDialog.Owner = Application.Current.MainWindow;

			if (exportDialog.ShowDialog().GetValueOrDefault())
			{
				_errorHandler.Handle(() => CompositeFunctionBlockPersist.Export(message.Descriptor, vm.FileName, vm.Protected));
			}
		}

		#endregion

		private void OnChangeDeviceSettingsMessage(ChangeDeviceSettingsMessage obj)
		{
			// Shown modally, owned by the main window; its result is not used.
			var deviceSettingsDialog = new ChangeDeviceSettingsDialog {Owner = Application.Current.MainWindow};
			deviceSettingsDialog.ShowDialog();
		}
        #region editing Relevant members
        /// <summary>
        /// DoNotNotify keeps the PropertyChanged weaver from adding notifications here; the
        /// CurrentWorksheet setter raises its own.
        /// </summary>
        [DoNotNotify]
        private WorksheetViewModel _currentWorksheet;

        private Layout _layout;

        /// <summary>
        /// True while a simulation or real-time visualization runs; it disables undo, redo, help,
        /// select all and printing.
        /// </summary>
        private bool _overlayActive;

        [DoNotNotify]
        private readonly MyObservableCollection<WorksheetViewModel> _workSheetItems = new MyObservableCollection<WorksheetViewModel>();
        [DoNotNotify]
        private readonly Simulator _simulator;

        [DoNotNotify]
        private readonly RealTimeVisualizer _realTimeVisualizer;
        private readonly IClipBoard _clipBoard;
        private readonly EditorSettings _editorSettings;
        private readonly IUndoManager _undoManager;
        private readonly IMarkerHistory _markerHistory;
        private readonly IDatatypeQueryProvider _datatypeProvider;
        private readonly ILayoutProvider _layoutProvider;
        private readonly UserMessageErrorHandler _errorHandler;
        private readonly IPrinter _printer;
        private readonly ILogger _logger;
        private readonly CompositeFunctionBlocks _compositeFunctionBlocks;
        private readonly SearchContext _searchContext;
        private readonly ICommandCreator _commandCreator;

        [DoNotNotify]
        private ElementViewNavigator _elementViewNavigator;

        /// <summary>
        /// The clone holds only the given worksheets, the first of them as current, and the grid
        /// setting. Its layout, bus, undo manager and simulator stay null, so IsInSimulationMode is
        /// false for it.
        /// </summary>
        public LogicControllerEditorViewModel CreatePrintingClone(List<WorksheetViewModel> worksheets)
        {
            return new LogicControllerEditorViewModel(worksheets, new EditorSettings { GridEnabled = _editorSettings.GridEnabled });
        }

        /// <summary>
        /// First throws on an empty list, so at least one worksheet must be passed.
        /// </summary>
        private LogicControllerEditorViewModel(List<WorksheetViewModel> worksheets, EditorSettings settings)
        {
            _editorSettings = settings;

            _workSheetItems = new MyObservableCollection<WorksheetViewModel>(worksheets);

            _currentWorksheet = _workSheetItems.First();
        }

        #endregion
	}
}
