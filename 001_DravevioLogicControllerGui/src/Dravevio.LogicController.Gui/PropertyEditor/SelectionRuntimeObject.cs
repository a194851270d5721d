/*
 * Presents a group of selected visual elements as a single element so one property editor can show
 * and edit them together. The constructor builds a MultiValueSetter over every element, and
 * setting Remark goes through it. Read-only views such as MetaInfo, Runtime, Outs and
 * ConfigurableIns come from the first element, with points rebuilt to point back at this object.
 * ConfigurableParameters merges the parameters of all elements by name and wraps each survivor in
 * the nested MultiSelectParameterWrapper. GetInsFor, GetOutsFor and GetParametersFor map a merged
 * entry back to the matching members of every element.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using Dravevio.LogicController.Circuitry;
    using Dravevio.LogicController.Extensions;
    using Dravevio.LogicController.Properties;
    using Dravevio.LogicController.Gui.Commands;
    using Dravevio.LogicController.Gui.Elements;
    using Dravevio.LogicController.Gui.Properties;
    using Dravevio.LogicController.Gui.Simulation;
    using Dravevio.LogicController.Gui.UndoRedo;
    using Dravevio.LogicController.RuntimeData;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Dynamic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Media;

    public class SelectionRuntimeObject : NotificationObject, IVisualRuntimeElement
    {
        /// <summary>
        /// Kept as passed, not copied, so members that enumerate it again see whatever the sequence
        /// yields at that time.
        /// </summary>
        private readonly IEnumerable<IVisualRuntimeElement> _elements;
        private readonly IPropertyGridContext _context;
        /// <summary>
        /// Built once over all elements and used by the Remark setter to apply one value to each
        /// element through the context's command creator.
        /// </summary>
        private readonly MultiValueSetter _setter;

        public IEnumerable<IVisualRuntimeElement> Elements
        {
            get
            {
                return this._elements;
            }
        }

        public SelectionRuntimeObject(IEnumerable<IVisualRuntimeElement> elements, IPropertyGridContext context)
        {
            this._elements = elements;
            this._context = context;
            // The elements are cast to object and copied into a list, so the setter works on the
            // selection as it stood at construction.
            this._setter = new MultiValueSetter(this._elements.Cast<object>().ToList(), context.CommandCreator);
        }

        public int Count
        {
            get
            {
                // Enumerates the sequence on every call rather than caching a count.
                return this._elements.Count();
            }
        }

        public Id Id
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public string Name
        {
            get
            {
                // A group has no single name, so the editor gets an empty string.
                return string.Empty;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool IsSelected
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool IsCut
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool IsEditMode
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public Point Position
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public int ZIndex
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public ImageSource Image
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public double Width
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public double Height
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public Worksheet Worksheet
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public double MinWidth
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public double MinHeight
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public MetaInformation MetaInfo
        {
            get
            {
                // Taken from the first element. Enumerable.First throws InvalidOperationException
                // on an empty selection, so the same holds for every member read this way.
                return this._elements.First().MetaInfo;
            }
        }

        public string Remark
        {
            get
            {
                // Shows a remark only when all elements agree. For example, "a","a" gives "a",
                // while "a","b" gives null, so the editor shows no shared value.
                return this._elements.All(e => e.Remark == this._elements.First().Remark) ? this._elements.First().Remark : null;
            }
            set
            {
                // Hands the shared setter a reader, the new value, the display text and a writer
                // that casts each target back to IVisualRuntimeElement.
                this._setter.SetProperty(o => ((IVisualRuntimeElement)o).Remark, value, PropertyEditorText.RemarkDisplayName, (o, v) =>
                {
                    ((IVisualRuntimeElement)o).Remark = (string)v;
                });
            }
        }

        public IVisualElement Clone(Func<string> nameProvider)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<IVisualParameter> ConfigurableParameters
        {
            get
            {
                // First pass: gives every element's parameters the editor context's command
                // creator before they are grouped.
                this._elements.SelectMany(element => element.ConfigurableParameters).Foreach(p => p.CommandCreator = this._context.CommandCreator);
                // Groups parameters by name and keeps a name only if every parameter under it is
                // visible, then takes the first one. For example, if A has X and Y visible and B
                // has X visible but Y hidden, only X remains. A name present in just one element
                // still forms a group and stays if it is visible.
                var parameters = this._elements.SelectMany(element => element.ConfigurableParameters).GroupBy(parameter => parameter.Name).Where(grouping => grouping.All(parameter => parameter.IsVisible)).Select(grouping => grouping.First());

                // Deferred by LINQ, so new wrappers are built each time the result is enumerated.
                return parameters.Select(parameter =>
                {
                    // Closes the wrapper over the runtime type of the parameter's current Value. A
                    // null Value would make GetType fail, so a Value is required here.
                    var constructor = typeof(MultiSelectParameterWrapper<>)
                        .MakeGenericType(parameter.Value.GetType()).GetConstructors()
                        .First();
                    // Passes this selection rather than the source element as the wrapper's owning
                    // element, so the wrapper refers to the group.
                    return (IVisualParameter)constructor.Invoke(new object[] { parameter, this });
                });
            }
        }

        public IRuntimeDataProvider RuntimeDataProvider
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public bool UsesCustomParameterConfigurator
        {
            get
            {
                // The first element decides this for the whole group.
                return this._elements.First().UsesCustomParameterConfigurator;
            }
        }

        public IEnumerable<IVisualOutPoint> VisibleOuts { get; private set; }

        public void Raise()
        {
            throw new NotImplementedException();
        }

        public void BindToEvents()
        {
            throw new NotImplementedException();
        }

        public void UnbindFromEvents()
        {
            throw new NotImplementedException();
        }

        public void ValidateDatatype()
        {
        }

        public IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            throw new NotImplementedException();
        }

        public IElement Runtime
        {
            get
            {
                return this._elements.First().Runtime;
            }
        }

        public string SubText
        {
            get
            {
                // A group has no subtext of its own.
                return string.Empty;
            }
        }

        public IEnumerable<IVisualInPoint> Ins
        {
            get { throw new NotImplementedException(); }
        }

        public IEnumerable<IVisualInPoint> ConfigurableIns
        {
            get
            {
                // Clones the first element's configurable inputs with this object as parent, so
                // edits made through them are tied to the selection.
                return this._elements.First().ConfigurableIns.Select(ip => ip.CloneForParent(this));
            }
        }

        public IEnumerable<IVisualOutPoint> GetOutsFor(IVisualOutPoint inPoint)
        {
            // Collects every element's outputs whose name matches the given point. For example,
            // three elements that each have an output "Q" yield three points.
            return this._elements.SelectMany(e => e.Outs.Where(ip => ip.Name == inPoint.Name));
        }

        public IEnumerable<IVisualInPoint> GetInsFor(IVisualInPoint inPoint)
        {
            // Same name-based lookup as GetOutsFor, but over inputs. It searches Ins, not
            // ConfigurableIns.
            return this._elements.SelectMany(e => e.Ins.Where(ip => ip.Name == inPoint.Name));
        }

        public IEnumerable<IVisualParameter> GetParametersFor(IVisualParameter parameter)
        {
            // Maps a merged parameter back to all parameters of that name across the selection,
            // including ones a single element holds twice.
            return this._elements.SelectMany(e => e.ConfigurableParameters.Where(p => p.Name == parameter.Name));
        }

        public IEnumerable<IVisualOutPoint> Outs
        {
            get
            {
                // Rebuilds the first element's outputs with this as parent. Status points become
                // VisualStatusPoint and keep Description and CanEditVisibility. Other outputs
                // become VisualOutPoint and keep only Description.
                return this._elements.First().Outs.Select(op => (op is IVisualStatusConnectionPoint) ? new VisualStatusPoint(op.RuntimeOut as IStatusConnectionPoint, op.Name, op.ShortName, this) { Description = op.Description, CanEditVisibility = op.CanEditVisibility } : new VisualOutPoint(op.RuntimeOut, op.Name, op.ShortName, this) { Description = op.Description });
            }
        }

        public IEnumerable<IVisualInPoint> VisibleIns
        {
            get { throw new NotImplementedException(); }
        }

        public IDatapointTypeFault DatapointTypeFault
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public void EvaluateDatapointTypeFault()
        {
            throw new NotImplementedException();
        }

        public ISimulationElementInformation SimulationInformation
        {
            get { throw new NotImplementedException(); }
        }

        public IVisualOutPoint AdaptDataTypeFor(IVisualInPoint point)
        {
            throw new NotImplementedException();
        }

        public IVisualInPoint AdaptDataTypeFor(IVisualOutPoint point)
        {
            throw new NotImplementedException();
        }

        public void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Typed view over one element's parameter, reporting the selection as its Element. Name,
        /// Description, visibility, command creator and value are all read from and written to the
        /// wrapped parameter.
        /// </summary>
        internal class MultiSelectParameterWrapper<T> : IVisualParameter<T>
        {
            private readonly IVisualParameter _owner;
            private readonly IVisualRuntimeElement _element;

            public MultiSelectParameterWrapper(IVisualParameter owner, IVisualRuntimeElement element)
            {
                this._owner = owner;
                this._element = element;
            }

            public string Name
            {
                get { return this._owner.Name; }
            }

            public string Description
            {
                get { return this._owner.Description; }
            }

            public bool IsVisible
            {
                get
                {
                    return this._owner.IsVisible;
                }
                set
                {
                    throw new NotImplementedException();
                }
            }

            public ICommandCreator CommandCreator
            {
                get { return this._owner.CommandCreator; }
                // Writes through, so assigning here changes the wrapped parameter's command
                // creator.
                set { this._owner.CommandCreator = value; }
            }

            public IVisualRuntimeElement Element
            {
                get { return this._element; }
            }

            public T Value
            {
                get
                {
                    // Succeeds while the wrapped value keeps the runtime type T was built from.
                    return (T)this._owner.Value;
                }
                set
                {
                    // Only the one wrapped parameter receives the new value.
                    this._owner.Value = value;
                }
            }

            object IVisualParameter.DefaultValue
            {
                get { return this.DefaultValue; }
            }

            public Type Type
            {
                // Reports the type picked when the wrapper was built, not the wrapped parameter's
                // own Type.
                get { return typeof(T); }
            }

            public Func<ICommandContext, UndoableCommand> AfterChangedCommand
            {
                get;
                set;
            }

            public T MinValue
            {
                get
                {
                    // The owner is typed as the non-generic IVisualParameter, so the typed
                    // MinValue is found by runtime binding on the owner's actual type. If no such
                    // member exists, a RuntimeBinderException is thrown.
                    dynamic owner = this._owner;
                    return owner.MinValue;
                }
            }

            public T MaxValue
            {
                get
                {
                    dynamic owner = this._owner;
                    // Resolved the same way as MinValue.
                    return owner.MaxValue;
                }
            }

            public T DefaultValue
            {
                get
                {
                    dynamic owner = this._owner;
                    // Resolved the same way as MinValue. The non-generic DefaultValue above
                    // returns this result boxed.
                    return owner.DefaultValue;
                }
            }

            object IVisualParameter.Value
            {
                get { return this.Value; }
                // Casts on the way in, so a value of another type throws InvalidCastException
                // before it reaches the owner.
                set { this.Value = (T)value; }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            [NotifyPropertyChangedInvocator]
            protected virtual void OnPropertyChanged1([CallerMemberName] string propertyName = null)
            {
                // Copies the handler before the null check so a handler removed between the check
                // and the call cannot cause a null invocation.
                var handler = this.PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
    }
}
