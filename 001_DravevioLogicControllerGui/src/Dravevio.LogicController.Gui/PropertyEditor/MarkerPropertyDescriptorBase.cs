/*
 * Base for property-grid descriptors of visual markers. It exposes Name and Remark, passing each
 * edit through ChangeProperty.Do with the context's command creator, and offers link and unlink
 * helpers that build marker commands from that creator. Each instance owns a MarkerProxy, created
 * in the constructor with the subclass's CheckMarker as its filter. The proxy lists the markers
 * the history matches to the element and raises MatchedMarkers notifications when the history
 * updates or its collection changes, and after link or unlink. Dispose disposes the proxy before
 * the base and clears the element.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows;
	using Dravevio.LogicController.Gui.Commands;
	using Dravevio.LogicController.Gui.Elements;
	using Dravevio.LogicController.Gui.Messaging;
	using Dravevio.LogicController.Gui.PropertyEditor.Attributes;
	using Dravevio.LogicController.Gui.PropertyEditor.Editors;
	using Dravevio.LogicController.Gui.Properties;
	using Dravevio.LogicController.Gui.UndoRedo;
	using Dravevio.LogicController.Gui.WeakEventManager;
	using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

	public abstract class MarkerPropertyDescriptorBase : PropertyGridNotificationObject, IDisposable
	{
		/// <summary>
		/// A separate notifying object, so editors can bind to MatchedMarkers and refresh
		/// independently of the descriptor's own properties.
		/// </summary>
		public class MarkerProxy : PropertyGridNotificationObject, IWeakEventListener
		{
			private IVisualMarker _element;
			private readonly IMarkerHistory _markerHistory;
			private readonly Func<IVisualMarker, bool> _markerCheck;
			public MarkerProxy(IVisualMarker element, IMarkerHistory markerHistory, Func<IVisualMarker, bool> markerCheck)
			{
				_element = element;
				_markerHistory = markerHistory;
				_markerCheck = markerCheck;
				MarkerUpdateEventManager.AddListener(markerHistory, this);
				CollectionChangedEventManager.AddListener(_markerHistory, this);
			}

			public IEnumerable<IVisualMarker> MatchedMarkers
			{
				get
				{
					if (_element != null)
					{
						var mHistory = _markerHistory.MatchedMarker(_element);
						// ToList snapshots the filtered result. For example, if the history
						// matches one in-marker and two out-markers and the filter accepts only
						// out-markers, the list holds the two out-markers.
						return mHistory.Where(_markerCheck).ToList();
					}
					// After Dispose clears the element, this returns an empty sequence instead of
					// querying the history.
					return Enumerable.Empty<IVisualMarker>();
				}
			}

			public void RaiseChanged()
			{
				// ReSharper disable once ExplicitCallerInfoArgument
				OnPropertyChanged(() => MatchedMarkers);
			}

			public void Dispose()
			{
				CollectionChangedEventManager.RemoveListener(_markerHistory, this);
				MarkerUpdateEventManager.RemoveListener(_markerHistory, this);
				RedirectionEndsNow();
				base.Dispose();
				_element = null;
			}

			/// <summary>
			/// Events from both managers are handled alike: any history update or collection change
			/// re-announces MatchedMarkers.
			/// </summary>
			public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
			{
				// ReSharper disable once ExplicitCallerInfoArgument
				OnPropertyChanged(() => MatchedMarkers);
				return true;
			}
		}
		private IVisualMarker _element;
		private readonly IPropertyGridContext _context;
		private readonly IMarkerHistory _markerHistory;
		private readonly IDatatypeQueryProvider _datatypeProvider;
		protected MarkerProxy _markerProxy;

		protected abstract bool CheckMarker(IVisualMarker marker);

		protected MarkerPropertyDescriptorBase(IVisualMarker element, IPropertyGridContext context,
			IMarkerHistory markerHistory, IDatatypeQueryProvider datatypeProvider)
		{
			_element = element;
			_context = context;
			_markerHistory = markerHistory;
			_datatypeProvider = datatypeProvider;
			// CheckMarker is only bound here; the proxy invokes it when MatchedMarkers is read,
			// not during construction.
			_markerProxy = new MarkerProxy(_element, _markerHistory, CheckMarker);
		}

		protected IMarkerHistory MarkerHistory
		{
			get { return _markerHistory; }
		}


		[LocalizableDisplayName("PropertyEditorText.NameDisplayName")]
		[PropertyOrder(1)]
		[LocalizableDescription("PropertyEditorText.NameDescription")]
		[Editor(typeof(TextboxEditor), typeof(TextboxEditor))]
		[CommonPropertiesCategory]
		public string Name
		{
			get { return _element.Name; }
			// The new value is not written directly; ChangeProperty.Do receives the old and new
			// values and a setter that writes the element's Name.
			set { Set(Name, value, val => ChangeProperty.Do(_context.CommandCreator, Name, val, Set, n => _element.Name = n)); }
		}
		[LocalizableDescription("PropertyEditorText.RemarkDescription")]
		[PropertyOrder(2)]
		[CommonPropertiesCategory]
		[LocalizableDisplayName("PropertyEditorText.RemarkDisplayName")]
		public string Remark { get { return _element.Remark; } set { Set(Remark, value, val => ChangeProperty.Do(_context.CommandCreator, Remark, val, Set, r => _element.Remark = r)); } }
		
		public MarkerProxy GetMatchedMarkers()
		{
			return _markerProxy;
		}

		protected void UnlinkMarker(IVisualMarker inMarker, IVisualMarker outMarker)
		{
			var unlinkCommand = _context.CommandCreator.Create<UnlinkMarkerCommand, IVisualMarker, IVisualMarker, IDatatypeQueryProvider>(inMarker, outMarker, _datatypeProvider);
			// If the command refuses to run, an exception reaches the caller and the proxy is not
			// refreshed.
			if (unlinkCommand.CanExecute().Success)
			{
				unlinkCommand.Execute();
				_markerProxy.RaiseChanged();
			}
			else
			{
				throw new Exception();
			}
		}

		protected void LinkMarker(IVisualMarker inMarker, IVisualMarker outMarker)
		{
			var linkCommand = _context.CommandCreator.Create<LinkMarkerCommand, IVisualMarker, IVisualMarker, IDatatypeQueryProvider, ICommandCreator>(inMarker, outMarker, _datatypeProvider, _context.CommandCreator);
			// A refused link does not throw. Instead the user gets a warning that the linkage
			// would break the chain, and the grid is asked to refresh so it rereads the values.
			if (linkCommand.CanExecute().Success)
			{
				linkCommand.Execute();
			}
			else
			{
				_context.CommandCreator.MessageBus.Send(new UserFeedbackMessage(CommandText.MarkerLinkageWouldBreakChain, MessageBoxButton.OK, MessageBoxImage.Warning));
				_context.CommandCreator.MessageBus.Send<RefreshPropertyGridMessage>();
			}
			// Runs whether or not the link succeeded.
			_markerProxy.RaiseChanged();
		}

		public void Dispose()
		{
			// The proxy is disposed first so its weak listeners are removed before the base is
			// torn down.
			_markerProxy.Dispose();
			RedirectionEndsNow();
			base.Dispose();
			_element = null;
		}
	}
}
