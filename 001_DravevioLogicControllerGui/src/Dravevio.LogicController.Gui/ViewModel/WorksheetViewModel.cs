/*
 * Acts as the view model for one worksheet of the logic editor. It exposes the worksheet's
 * elements and links, keeps a combined item list for search, and broadcasts each selection change
 * over the message bus. Delete, copy, cut and paste are commands built from the clipboard, layout
 * and current selection. A simulation flag, set from bus messages, blocks copy, cut and paste
 * while a simulation runs. The panel size follows the extent of the elements and never drops below
 * 3000 by 1500.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Messaging;
using Dravevio.LogicController.Gui.UndoRedo;
using Dravevio.LogicController.Gui.ValidationRules;

namespace Dravevio.LogicController.Gui.ViewModel
{
	public class WorksheetViewModel : ViewModelBase, ISearchProvider
	{
		/// <summary>
		/// Shared by all instances; the constructor pre-increments it, so the first view model gets
		/// number 1.
		/// </summary>
		private static int Counter = 0;
		/// <summary>
		/// Lower limit that the Width and Height setters clamp to.
		/// </summary>
		private static Size _minPanelSize = new Size(3000, 1500);

		private readonly Worksheet _worksheet;
		private readonly IClipBoard _clipBoard;
		private readonly Layout _layout;
		private readonly EditorSettings _editorSettings;
		private readonly IMessageBus _messageBus;
		private readonly ICommandCreator _creator;
		private readonly IMarkerHistory _markerHistory;
		private readonly IDatatypeQueryProvider _datatypeProvider;
		/// <summary>
		/// Holds the elements and the links in one list, kept in step with both worksheet
		/// collections; Search and DiagramItems read it.
		/// </summary>
		private readonly ObservableCollection<IObject> _items = new ObservableCollection<IObject>();
		private Point _viewPort;
		private Size _panelSize;
		private bool _isEditMode;
		private bool _readOnly;
		private bool _simulationInProgress;
		private readonly int _number;

		public override string ToString()
		{
			return $"Worksheet {this.Name}";
		}

		public EditorSettings EditorSettings { get { return _editorSettings; } }
		public ICommandCreator Creator { get { return _creator; } }
		public IMessageBus MessageBus { get { return _messageBus; } }
		public IDatatypeQueryProvider DatatypeProvider { get { return _datatypeProvider; } }

		public WorksheetViewModel(Worksheet worksheet, IClipBoard clipBoard, Layout layout, EditorSettings editorSettings, IMessageBus messageBus, ICommandCreator creator, IMarkerHistory markerHistory, IDatatypeQueryProvider datatypeProvider)
		{
			_number = ++Counter;
			_worksheet = worksheet;
			_clipBoard = clipBoard;
			_layout = layout;
			_editorSettings = editorSettings;
			_messageBus = messageBus;
			_creator = creator;
			_markerHistory = markerHistory;
			_datatypeProvider = datatypeProvider;
			this.SelectedItems = new SmartObservableCollection<IObject>();
			// Each selection change sends the selection and help messages. A Reset, such as a
			// clear, also switches edit mode off on every link and element.
			this.SelectedItems.CollectionChanged +=
				(sender, args) =>
				{
					_messageBus.Send(new SelectionChangedMessage(this.SelectedItems));
					_messageBus.Send(new DisplayHelpMessage(this.SelectedItems));

					if (args.Action == NotifyCollectionChangedAction.Reset)
					{
						Links.Foreach(l => l.IsEditMode = false);
						Elements.Foreach(e => e.IsEditMode = false);
					}
				};

			// Read by the can-execute checks of Copy, Cut and Paste.
			_messageBus.Register<SimulationMessage>(m => _simulationInProgress = m.SimulationModeActive);

			this.RegisterRedirect(editorSettings, null);
			this.CreateItemsList();
			// Gives the panel its first size from the elements already present.
			this.InvalidateBounds();
		}

		private void CreateItemsList()
		{
			// Elements and links map to themselves, and the lookup lambda finds the matching entry
			// by reference; First throws if none matches.
			this.FillAndRegisterRedirect(Elements, _items, element => element, element => _items.First(i => i == element));
			this.FillAndRegisterRedirect(Links, _items, link => link, link => _items.First(i => i == link));
		}

		public ICommand EditElementCommand
		{
			get
			{
				// Each get returns a new command. The toggle is bound at run time through dynamic,
				// so it is allowed only for visual elements and links.
				return new RelayCommand
				(
					element =>
					{
						((dynamic)element).IsEditMode = !((dynamic)element).IsEditMode;
					},
					o =>  o is IVisualElement || o is IVisualLink
				);
			}
		}

		public ICommand Delete
		{
			get
			{
				return new RelayCommand
				(
					_ =>
					{
						// The selection leaves the clipboard first, so a later paste cannot bring
						// back deleted items.
						DeleteSelectedElementsFromClipboard();

						var command =
							_creator.Create<DeleteCommand, IEnumerable<IObject>, Layout, Worksheet, IMarkerHistory,
								IDatatypeQueryProvider>
								(SelectedItems, _layout, this.Worksheet, _markerHistory, _datatypeProvider);
						command.CanExecute();
						command.Execute();
					},
					_ => SelectedItems.Any()
				);
			}
		}

		private void DeleteSelectedElementsFromClipboard()
		{
			var oldClipboardElements = ClipBoard.Get<ClipboardElements>();
			if (oldClipboardElements != null)
			{
				SelectedItems.Foreach(oldClipboardElements.Remove);
				// An emptied clipboard entry is popped, which also turns off the Paste command's
				// can-execute.
				if (!oldClipboardElements.Items.Any())
				{
					ClipBoard.Pop<ClipboardElements>();
				}
			}
		}

		public ICommand Copy
		{
			get
			{
				return new RelayCommand
				(
					ignored =>
					{
						// Clears every cut mark, so Paste treats this clipboard content as a copy
						// and not a move.
						this.Elements.ToList().ForEach(o => o.IsCut = false);
                        this.ClipBoard.Put(new ClipboardElements(Worksheet, SelectedItems));
					},
					ignored => !_simulationInProgress && new AnyElementValidator(SelectedItems).Validate().Success
				);
			}
		}

		public ICommand Cut
		{
			get
			{
				return new RelayCommand
				(
					_ =>
					{
						var cutCommand = new CutElementCommand(Layout, Worksheet, this.ClipBoard, SelectedItems);
						cutCommand.Execute();
					},
					_ => !_simulationInProgress && new CutElementCommand(Layout, Worksheet, this.ClipBoard, SelectedItems).CanExecute().Success
				);
			}
		}

		public ICommand Paste
		{
			get
			{
				return new RelayCommand
				(
					position =>
					{
						if (this.ClipBoard.Has<ClipboardElements>())
						{
                            var clipboardElements = this.ClipBoard.Get<ClipboardElements>();
						    // If all clipboard elements are cut, the paste is a move; otherwise it
						    // is a copy. For example, three cut elements give MoveElementCommand,
						    // but if one of them is not cut, CopyElementCommand runs and receives
						    // InvalidateBounds as a callback. The parameter must be a Point, or
						    // the cast throws.
						    var command = clipboardElements.Elements.All(element => element.IsCut)
						        ? (IUndoableCommand)_creator.Create<MoveElementCommand, ClipboardElements, Worksheet, Point, Layout,
						            IDatatypeQueryProvider, ICommandCreator>(clipboardElements, Worksheet,
						            (Point) position, Layout, _datatypeProvider, _creator)
						        : _creator.Create<CopyElementCommand, ClipboardElements, Layout, Worksheet, Point,
						            IDatatypeQueryProvider, IMarkerHistory, Action>(clipboardElements, Layout, Worksheet,
						            (Point) position, _datatypeProvider, _markerHistory, InvalidateBounds);

						    var validationResult = command.CanExecute();
						    if (validationResult.Success)
						    {
						        // The command runs inside an ElementInitScope built on the message
						        // bus, and Using.Do wraps the call in that scope.
						        Using.Do(() => new ElementInitScope(_messageBus), _ =>
						        {
						            command.Execute();
						        });
                            }
						    else if (validationResult is MessageValidationResult)
						    {
						        _messageBus.Send(new FeedbackMessage(((MessageValidationResult) validationResult).Message));
						    }
					    }
					},
					ignored => !_simulationInProgress && this.ClipBoard.Has<ClipboardElements>()
				);
			}

		}

		/// <summary>
		/// Width takes the largest right edge plus Raster.Padding, and Height the largest bottom
		/// edge plus Raster.Size. For example, an element at X 100 with width 60 asks for 160 plus
		/// the padding, which the setter raises to 3000. With no elements, the size is left as it
		/// was.
		/// </summary>
		public void InvalidateBounds()
		{
			if (this.Elements.Any())
			{
				Width = this.Elements.Max(element => element.Position.X + element.Width + Raster.Padding);
				Height = this.Elements.Max(element => element.Position.Y + element.Height + Raster.Size);
			}
		}

		public Rect Bounds
		{
			get
			{
				return new Rect(new Size(Width, Height));
			}
		}

		public bool ReadOnly
		{
			get
			{
				return _readOnly;
			}
			set
			{
				this.Set(
					_readOnly,
					value,
					readOnly => _readOnly = readOnly);
			}
		}

		public Rect UsedBounds
		{
			get
			{
				// These start at zero. An empty worksheet therefore yields an empty rectangle at
				// the origin.
				double drawingBoundLeft = 0;
				double drawingBoundTop = 0;
				double drawingRight = 0;
				double drawingBottom = 0;
				if(this.Elements.Any())
				{
					var drawingBounds = this.Elements.Select(element => element.DrawingBounds()).ToList();

					// Element minima replace the zero start, so a drawing of elements only can
					// begin away from the origin.
					drawingBoundLeft = drawingBounds.Min(bound => bound.X);
					drawingBoundTop = drawingBounds.Min(bound => bound.Y);
					drawingRight = drawingBounds.Max(bound => bound.X + bound.Width);
					drawingBottom = drawingBounds.Max(bound => bound.Y + bound.Height);
				}
				if(Links.Any())
				{
					var drawingBounds = Links.Select(link => link.Bounds()).ToList();

					// These are compared against the running values. With links only, the zero
					// start stays in the comparison: a link whose left edge is 50 still gives a
					// left bound of 0.
					drawingBoundLeft = Math.Min(drawingBounds.Min(bound => bound.Left), drawingBoundLeft);
					drawingBoundTop = Math.Min(drawingBounds.Min(bound => bound.Top), drawingBoundTop);
					drawingRight = Math.Max(drawingBounds.Max(bound => bound.Right), drawingRight);
					drawingBottom = Math.Max(drawingBounds.Max(bound => bound.Bottom), drawingBottom);
				}
				

				return new Rect(drawingBoundLeft, drawingBoundTop, drawingRight - drawingBoundLeft, drawingBottom - drawingBoundTop);
			}
		}

		public double MinHeight
		{
			get { return _minPanelSize.Height; }
		}

		public double MinWidth
		{
			get { return _minPanelSize.Width; }
		}

		public double Height
		{
			get
			{
				return _panelSize.Height;
			}
			set
			{
				// Raises the value to the minimum before storing it; for example, 1000 becomes
				// 1500.
				value = Math.Max(this.MinHeight, value);
				this.Set(
					_panelSize.Height,
					value,
					height => _panelSize.Height = height);
			}
		}

		public double Width
		{
			get
			{
				return _panelSize.Width;
			}
			set
			{
				value = Math.Max(this.MinWidth, value);
				this.Set(
					_panelSize.Width,
					value,
					width => _panelSize.Width = width);
			}
		}

		public double ViewportVertical
		{
			get
			{
				return _viewPort.Y;
			}
			set
			{
				this.Set(
					_viewPort.Y,
					value,
					y => _viewPort.Y = y);
			}
		}

		public double ViewportHorizontal
		{
			get
			{
				return _viewPort.X;
			}
			set
			{
				this.Set(
					_viewPort.X,
					value,
					x => _viewPort.X = x);
			}
		}

		public IClipBoard ClipBoard { get { return _clipBoard; } }

		public IObjectRepository Repository { get { return _layout.Repository; } }

		public Layout Layout { get { return _layout; } }

		public string Name
		{
			get
			{
				return _worksheet.Name;
			}
			set
			{
				// The worksheet itself holds the name. EnableSaveMessage is sent after every
				// assignment, even when the value is unchanged.
				this.Set(
					_worksheet.Name,
					value,
					sheetname => _worksheet.Name = sheetname);
				_messageBus.Send<EnableSaveMessage>();
			}
		}

		public int CurrentZoom
		{
			get
			{
				return _editorSettings.CurrentZoom;
			}
			set
			{
				// Zoom and grid live in the shared EditorSettings, not in this view model.
				this.Set(
					this.CurrentZoom,
					value,
					zoom => _editorSettings.CurrentZoom = zoom);
			}
		}

		public bool GridEnabled
		{
			get
			{
				return _editorSettings.GridEnabled;
			}
			set
			{
				this.Set(
					this.GridEnabled,
					value,
					enabled => _editorSettings.GridEnabled = enabled);
			}
		}

		public bool IsEditMode
		{
			get { return _isEditMode; }
			set
			{
				// Unlike the setters that go through Set, this one notifies on every assignment.
				_isEditMode = value;
				this.OnPropertyChanged(() => this.IsEditMode);
			}
		}

		public ICommand SetEditMode
		{
			get
			{
				return new RelayCommand
				(
					_ =>
					{
						// This command has no can-execute check, so it is always enabled.
						this.IsEditMode = !this.IsEditMode;
					});
			}
		}

		public ObservableCollection<IVisualElement> Elements
		{
			get
			{
				return _worksheet.Elements;
			}
		}

		public ObservableCollection<IVisualLink> Links
		{
			get
			{
				return _worksheet.Links;
			}
		}

		public void UnselectAll()
		{
			// Loops over a snapshot, so clearing IsSelected cannot disturb the loop even if it
			// changes SelectedItems. Items are accessed as dynamic, so each must have an
			// IsSelected property.
			SelectedItems.ToList().ForEach(item => ((dynamic)item).IsSelected = false);
		}

		public SmartObservableCollection<IObject> SelectedItems { get; set; }

		public ObservableCollection<IObject> DiagramItems { get { return _items; } }

		public Worksheet Worksheet { get { return _worksheet; } }

	    public IEnumerable<ISearchable> Search(string query, bool withDescription)
	    {
	        // ToList makes every searchable item evaluate the query right away. The returned Where
	        // is lazy and reads IsSearchResult only when enumerated.
	        var searchableItems = _items.OfType<ISearchable>().ToList();
            searchableItems.Foreach(searchable => searchable.EvaluateSearchMatch(query, withDescription));
	        return searchableItems.Where(searchable => searchable.IsSearchResult);
	    }
	}
}
