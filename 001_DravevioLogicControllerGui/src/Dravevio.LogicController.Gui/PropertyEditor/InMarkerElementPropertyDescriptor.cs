/*
 * Presents an in-marker element in the property grid: the base supplies Name and Remark, and
 * LinkedTo shows or sets the id of the out-marker the element is linked to. The constructor weakly
 * subscribes to marker-history updates and to the element's OutMarkerElement changes.
 * ReceiveWeakEvent turns a history update into a refresh of the proxy's matched-marker list, and
 * an OutMarkerElement change into a LinkedTo notification. Dispose detaches both subscriptions,
 * disposes any registered editor control and then disposes the base.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor
{
	using System;
	using System.ComponentModel;
	using System.Windows;
	using Attributes;
	using Editors;
	using Elements;
	using WeakEventManager;
	using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

	public class InMarkerElementPropertyDescriptor : MarkerPropertyDescriptorBase, IWeakEventListener, IDisposable
	{
		/// <summary>
		/// Holds the editor combo box passed to RegisterMeGarbageRemoval so Dispose can dispose it
		/// with this descriptor; a later registration replaces an earlier one.
		/// </summary>
		private IDisposable _cleanUpCallback;

		public void RegisterMeGarbageRemoval(
			InMarkerConnectionEditor.InMarkerConnectionEditorComboBox control)
		{
			_cleanUpCallback = control;
		}

		private readonly InMarkerElement _element;
		private readonly IMarkerHistory _markerHistory;

		public InMarkerElement Element
		{
			get { return _element; }
		}

		public InMarkerElementPropertyDescriptor(InMarkerElement element, IPropertyGridContext creator,
			IMarkerHistory markerHistory, IDatatypeQueryProvider datatypeProvider)
			: base(element, creator, markerHistory, datatypeProvider)
		{
			_markerHistory = markerHistory;
			_element = element;
			// The weak event manager mechanism via interface and explicit binding suffers from a serious limitation: 
			// It requires to explicitly register the listener with the source and provide access to the target interface via element.
			MarkerUpdateEventManager.AddListener(markerHistory, this);
			PropertyChangedEventManager.AddListener(element, this, "OutMarkerElement");
		}

		[Editor(typeof(InMarkerConnectionEditor), typeof(InMarkerConnectionEditor))]
		[CommonPropertiesCategory]
		[LocalizableDescription("PropertyEditorText.LinkedToInDescription")]
		[LocalizableDisplayName("PropertyEditorText.LinkedTo")]
		[PropertyOrder(2)]
		public Circuitry.Id LinkedTo
		{
			get
			{
				// An unlinked element reports the Undefined id rather than null.
				if (_element.OutMarkerElement == null)
				{
					return Circuitry.Id.Undefined();
				}
				return _element.OutMarkerElement.Id;
			}
			set
			{
				IVisualMarker matchedMarker;
				// Links only when the id resolves in the repository to a marker other than the
				// current one. An unknown id leaves the link unchanged, but the notification below
				// is still raised.
				if (value != null && MarkerHistory.Repository.TryLookup(value, out matchedMarker) && matchedMarker != _element.OutMarkerElement)
				{
					LinkMarker(_element, matchedMarker);
				}
				// A null id removes an existing link; with no current link it does nothing.
				if (value == null && _element.OutMarkerElement != null)
				{
					UnlinkMarker(_element, _element.OutMarkerElement);
				}
				// ReSharper disable once ExplicitCallerInfoArgument
				OnPropertyChanged(() => LinkedTo);
			}
		}

		/// <summary>
		/// Returning true tells the event manager the event was handled.
		/// </summary>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(PropertyChangedEventManager))
			{
				// ReSharper disable once ExplicitCallerInfoArgument
				OnPropertyChanged(() => LinkedTo);
			}
			if (managerType == typeof(MarkerUpdateEventManager))
			{
				_markerProxy.RaiseChanged();
			}

			return true;
		}

		/// <summary>
		/// Used as the proxy's filter, so an in-marker is only offered out-markers as link targets.
		/// </summary>
		protected override bool CheckMarker(IVisualMarker marker)
		{
			return marker is OutMarkerElement;
		}

		public void Dispose()
		{
			RedirectionEndsNow();
			if (_cleanUpCallback != null)
			{
				_cleanUpCallback.Dispose();
			}
			// Removal uses the same source and property name as the registrations in the
			// constructor.
			MarkerUpdateEventManager.RemoveListener(_markerHistory, this);
			PropertyChangedEventManager.RemoveListener(_element, this, "OutMarkerElement");
			// ReSharper disable once RedundantBaseQualifier
			base.Dispose();
		}
	}
}
