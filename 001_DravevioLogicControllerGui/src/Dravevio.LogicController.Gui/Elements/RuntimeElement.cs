/*
 * Base visual wrapper around a runtime `IElement`. It builds one visual input or output per
 * runtime point through overridable factories, then keeps lists of the visible points in step by
 * listening for `IsVisible` changes. For an `IComposite` runtime the constructor skips this, and
 * the subclass must call `InitializeContent` itself. `Id` and `Name` live on the runtime object.
 * The reported datatype fault prefers any subclass fault over the stored one. `Clone` copies point
 * settings by index and, for external runtimes, defers copying the subtype into the runtime's
 * after-clone action.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Simulation;
using Dravevio.LogicController.RuntimeData;

namespace Dravevio.LogicController.Gui.Elements
{
    public abstract class RuntimeElement : VisualElement, ISearchable, IVisualRuntimeElement
    {
        readonly IElement _runtime;
        bool _isSearchResult;
        IDatapointTypeFault _datapointTypeFault;
        SimulationElementInformation _simulationInfo;
        /// <summary>
        /// The fault starts as `Ok`. Composite runtimes get no points here, because their subclass
        /// needs data loaded first.
        /// </summary>
        protected RuntimeElement(IElement runtime)
        {
            _datapointTypeFault = Dravevio.LogicController.Gui.DatapointTypeFault.Ok;
            _runtime = runtime;

            if (runtime as IComposite == null)
                InitializeContent();
        }
        /// <summary>
        /// A null runtime yields no points. Each call appends another full set of points to `_ins`
        /// and `_outs`.
        /// </summary>
        protected void InitializeContent()
        {
            if (_runtime != null)
            {
                // `For` passes each runtime point's index, so visual points keep the runtime's
                // order and index.
                _runtime.Ins.For((index, point) => _ins.Add(CreateInPoint(point, index)));
                _runtime.Outs.For((index, point) => _outs.Add(CreateOutPoint(point, index)));
                FilterForVisibleIns();
                FilterForVisibleOuts();
                // Handlers are attached after the first filtering, so only later `IsVisible`
                // changes rebuild the visible lists.
                BindToEvents();
            }
        }
        /// <summary>
        /// `_ins` and `_outs` hold every point, while the visible collections are rebuilt from
        /// them.
        /// </summary>
        readonly ObservableCollection<IVisualInPoint> _ins = new ObservableCollection<IVisualInPoint>();
        readonly ObservableCollection<IVisualInPoint> _visibleIns = new ObservableCollection<IVisualInPoint>();
        readonly ObservableCollection<IVisualOutPoint> _visibleOuts = new ObservableCollection<IVisualOutPoint>();
        readonly ObservableCollection<IVisualInPoint> _configurableIns = new ObservableCollection<IVisualInPoint>();
        ObservableCollection<IVisualOutPoint> _outs = new ObservableCollection<IVisualOutPoint>();
        /// <summary>
        /// Guards against double subscription: `BindToEvents` attaches handlers only while this is
        /// false.
        /// </summary>
        private bool _boundToEvents;

        /// <summary>
        /// Only `IsVisible` changes rebuild the list; other property changes are ignored.
        /// </summary>
        void InPointVisibilityChanged(object a, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "IsVisible") FilterForVisibleIns();
        }
        void OutPointVisibilityChanged(object a, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "IsVisible") FilterForVisibleOuts();
        }

        public void BindToEvents()
        {
            if (_boundToEvents == false)
            {
                _ins.Foreach(point => point.PropertyChanged += InPointVisibilityChanged);
                _outs.Foreach(point => point.PropertyChanged += OutPointVisibilityChanged);
                _boundToEvents = true;
            }
        }

        /// <summary>
        /// Detaches handlers only from points currently in the collections.
        /// </summary>
        public void UnbindFromEvents()
        {
            if (_boundToEvents)
            {
                _ins.Foreach(point => point.PropertyChanged -= InPointVisibilityChanged);             
                _outs.Foreach(point => point.PropertyChanged -= OutPointVisibilityChanged);
                _boundToEvents = false;
            }
        }

        /// <summary>
        /// Null when the runtime does not implement `IRuntimeDataProvider`.
        /// </summary>
        public IRuntimeDataProvider RuntimeDataProvider { get { return Runtime as IRuntimeDataProvider; } } 

        public abstract void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info);
        public abstract IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis);

        public virtual bool UsesCustomParameterConfigurator
        {
            get { return false; }
        }
        
        /// <summary>
        /// By default, names are index strings and the description comes from
        /// `InPointDescriptionProvider`, which returns null unless overridden.
        /// </summary>
        protected virtual IVisualInPoint CreateInPoint(IInPoint point, int index)
        {
            return new VisualInPoint(point, InPointNameProvider(index), InPointShortNameProvider(index), this)
                       {
                           Description = InPointDescriptionProvider(point, index),
                       };
        }

        protected virtual string InPointDescriptionProvider(IInPoint point, int index)
        {
            return null;
        }

        /// <summary>
        /// Runtime points that implement `IStatusConnectionPoint` get a status visual; all others
        /// get a plain output point.
        /// </summary>
        protected virtual IVisualOutPoint CreateOutPoint(IOutPoint point, int index)
        {
            if (point is IStatusConnectionPoint == false)
            {
                return new VisualOutPoint(point, OutPointNameProvider(index), OutPointShortNameProvider(index), this);
            }
            return new VisualStatusPoint(
                    point as IStatusConnectionPoint,
                    OutPointNameProvider(index),
                    OutPointShortNameProvider(index),
                    this);
        }

        /// <summary>
        /// Point settings are copied pairwise by index, so the clone must not have more points than
        /// the source. For a clone that is an `IDatatypeProvider` with an `IExternalElement`
        /// runtime, copying the subtype and running `SpecialAfterCloneAction` is stored as the
        /// runtime's `AfterCloneAction` rather than done now.
        /// </summary>
        public override IVisualElement Clone(Func<string> nameProvider)
        {
            var cloned = (RuntimeElement)(base.Clone(nameProvider));
            var ins = Ins.ToList();
            cloned.Ins.For((index, point) => point.CloneFrom(ins[index]));
            var outs = Outs.ToList();
            cloned.Outs.For((index, point) => point.CloneFrom(outs[index]));

            var calc = cloned as IDatatypeProvider;
            var ext = cloned.Runtime as IExternalElement;
            if (calc != null && ext != null)
                ext.AfterCloneAction = () =>
                                                 {
                                                     calc.DatapointSubtype = ((IDatatypeProvider)this).DatapointSubtype;
                                                     SpecialAfterCloneAction(this, cloned);
                                                 };

            return cloned;
        }

        /// <summary>
        /// Hook for subclasses, run inside the deferred after-clone action; it does nothing by
        /// default.
        /// </summary>
        protected virtual void SpecialAfterCloneAction(RuntimeElement source, RuntimeElement cloned)
        {
        }

        public virtual IDatapointTypeFault GetAnyOtherDatapointTypeFault()
        {
            return Dravevio.LogicController.Gui.DatapointTypeFault.Ok;
        }

        /// <summary>
        /// The getter returns a subclass fault whenever one exists, hiding the stored value. The
        /// setter stores the value through `Set`.
        /// </summary>
        public IDatapointTypeFault DatapointTypeFault
        {
            get
            {
                var other = GetAnyOtherDatapointTypeFault();
                if(!other.NoFault)
                {
                    return other;
                }
                return _datapointTypeFault;
            }
            set
            {
                Set(_datapointTypeFault, value, fault => _datapointTypeFault = fault);
            }
        }

        /// <summary>
        /// Empties the visible list one item at a time, then re-adds the visible points in `_ins`
        /// order, so the visible order follows the full list.
        /// </summary>
        void FilterForVisibleIns()
        {
            _visibleIns.ToList().ForEach(vi => _visibleIns.Remove(vi));      
            _ins.Where(inPoint => inPoint.IsVisible).Foreach(inPoint => _visibleIns.Add(inPoint));
        }
        void FilterForVisibleOuts()
        {
   
            _visibleOuts.ToList().ForEach(vo => _visibleOuts.Remove(vo));
            _outs.Where(outPoint => outPoint.IsVisible).Foreach(outPoint => _visibleOuts.Add(outPoint));
        }

        /// <summary>
        /// The id is stored on the runtime, so visual and runtime element always share it.
        /// </summary>
        public override Id Id
        {
            get
            {
                return _runtime.Id;
            }
            set
            {
                _runtime.Id = value;
            }
        }

        /// <summary>
        /// Default names are the index in invariant culture, for example "0", "1" and so on; the
        /// short-name and output variants below do the same.
        /// </summary>
        protected virtual string InPointNameProvider(int index)
        {
            return index.ToString(CultureInfo.InvariantCulture);
        }

        protected virtual string OutPointNameProvider(int index)
        {
            return index.ToString(CultureInfo.InvariantCulture);
        }

        protected virtual string InPointShortNameProvider(int index)
        {
            return index.ToString(CultureInfo.InvariantCulture);
        }

        protected virtual string OutPointShortNameProvider(int index)
        {
            return index.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Every position assigned is snapped to the raster grid.
        /// </summary>
        public override Point Position
        {
            get
            {
                return base.Position;
            }
            set
            {
                base.Position = Raster.Snap(value);
            }
        }
        /// <summary>
        /// Fixed at 500 for every runtime element, whatever value is assigned elsewhere.
        /// </summary>
        public override int ZIndex
        {
            get
            {
                return 500;
            }
        }

        /// <summary>
        /// Unchecked cast: asking for a type the runtime does not have throws
        /// `InvalidCastException`.
        /// </summary>
        protected T TypedRuntime<T>() where T : IElement
        {
            return (T)_runtime;
        }

        public string Name
        {
            get { return _runtime.Name; }
            set { Set(_runtime.Name, value, name => _runtime.Name = name); }
        }

        public IElement Runtime
        {
            get { return _runtime; }
        }

        public virtual string SubText
        {
            get
            {
                return String.Empty;
            }
        }

        public override string ToString()
        {
            return Name;
        }

        public IEnumerable<IVisualInPoint> VisibleIns
        {
            get
            {
                return _visibleIns;
            }
        }

        public virtual void EvaluateDatapointTypeFault()
        {
        }

        /// <summary>
        /// Created on first access and cached for the element's lifetime.
        /// </summary>
        public ISimulationElementInformation SimulationInformation
        {
            get
            {
                return _simulationInfo != null ? _simulationInfo : (_simulationInfo = new SimulationElementInformation(this));
            }
        }

        /// <summary>
        /// Null means this element offers no adapted counterpart point; the overload below follows
        /// the same rule.
        /// </summary>
        public virtual IVisualOutPoint AdaptDataTypeFor(IVisualInPoint point)
        {
            return null;
        }

        public virtual IVisualInPoint AdaptDataTypeFor(IVisualOutPoint point)
        {
            return null;
        }

        public IEnumerable<IVisualOutPoint> VisibleOuts
        {
            get
            {
                return _visibleOuts;
            }
        }

        public ObservableCollection<IVisualInPoint> Ins
        {
            get
            {
                return _ins;
            }
        }

        IEnumerable<IVisualInPoint> IVisualRuntimeElement.Ins { get { return Ins; } }

        /// <summary>
        /// By default, only inputs whose visibility can be edited count as configurable.
        /// </summary>
        public virtual IEnumerable<IVisualInPoint> ConfigurableIns
        {
            get
            {
                return Ins.Where(i => i.CanEditVisibility);
            }
        }

        public ObservableCollection<IVisualOutPoint> Outs
        {
            get
            {
                return _outs;
            }
        }

        IEnumerable<IVisualOutPoint> IVisualRuntimeElement.Outs { get { return Outs; } }

        /// <summary>
        /// The name is always tested; with `includeRemark`, a match on the remark also counts. The
        /// result is assigned even when it is false, which clears an earlier match.
        /// </summary>
        public void EvaluateSearchMatch(string query, bool includeRemark)
        {
            IsSearchResult = new Searcher(query).IsMatch(Name);

            if (includeRemark)
                IsSearchResult = IsSearchResult || new Searcher(query).IsMatch(Remark);
        }

        public bool IsSearchResult
        {
            get
            {
                return _isSearchResult;
            }
            private set
            {
                Set(_isSearchResult, value, isSearchResult => _isSearchResult = isSearchResult);
            }
        }

        /// <summary>
        /// Uses reflection over the public properties of the concrete type and collects each value
        /// whose declared type is assignable to `IVisualParameter`. A new collection is built on
        /// every access.
        /// </summary>
        public virtual IEnumerable<IVisualParameter> ConfigurableParameters
        {
            get
            {
                return
                    new ObservableCollection
                        <IVisualParameter>(
                            GetType().GetProperties().Where(
                                p =>
                                typeof (IVisualParameter).IsAssignableFrom(p.PropertyType)).Select(
                                    pp => (IVisualParameter) pp.GetValue(this, new object[0])));
            }
        }

        /// <summary>
        /// Raises a change notification for the pseudo-property "Raise", which no property of this
        /// class carries.
        /// </summary>
        public void Raise()
        {
            OnPropertyChanged("Raise");
        }

        /// <summary>
        /// Does nothing by default; subclasses override it to set `DatapointTypeFault`.
        /// </summary>
        public virtual void ValidateDatatype()
        {
            
        }
    }
}
