/*
 * Holds a designer layout: visual elements and links live in an ObjectRepository, and the runtime
 * parts of elements and links are mirrored into a Circuitry.Layout built from the same context.
 * Worksheets are kept in a separate ordered observable list. Populate fills only the repository,
 * while Add, AddElement and AddLink also register with the runtime layout, and Remove,
 * RemoveElement and RemoveLink undo both sides. A snapshot remembers the worksheet list when it is
 * taken. Disposing it without Apply drops worksheets added since then and disposes nested
 * snapshots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Gui
{
    public partial class Layout : NotificationObject, ICanSnapshots
    {
        private partial class Snapshot : ISnapshot
        {
            private readonly Layout _this;
            private bool _applied;
            private readonly List<Worksheet> _worksheetsBefore;
            private readonly List<ISnapshot> _nestedSnapshots;

            /// <summary>
            /// Only worksheets added after the snapshot are taken out; worksheets removed in the
            /// meantime are not re-added.
            /// </summary>
            public void Dispose()
            {
                if (!_applied)
                {
                    // ToList materializes the lazy Except, so the collection is not changed while
                    // it is being enumerated, which would throw.
                    var removeWorksheets = _this._worksheets.Except(_worksheetsBefore).ToList();
                    removeWorksheets.Foreach(worksheet => _this._worksheets.Remove(worksheet));
                    _nestedSnapshots.ForEach(snapshot => snapshot.Dispose());
                }
            }

            public void Apply()
            {
                // Once applied, a later Dispose leaves all changes in place.
                _applied = true;
                _nestedSnapshots.ForEach(snapshot => snapshot.Apply());
            }
        }

        private readonly ObservableCollection<Worksheet> _worksheets = new ObservableCollection<Worksheet>();
        private readonly ObjectRepository _repository = new ObjectRepository();
        /// <summary>
        /// Passed to the runtime layout by Add; AddElement always passes true instead.
        /// </summary>
        private readonly bool _bindElements;
        private string _name;
        private readonly Guid _id;
        private readonly Circuitry.Layout _layout;
        private string _description;
        private bool _isModified;

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

		public Circuitry.Layout RuntimeLayout
		{
			get { return _layout; }
		}

        public IEnumerable<Worksheet> Worksheets
        {
            get { return _worksheets; }
        }

        public bool IsModified { get { return _isModified; } set { Set(_isModified, value, (isModified) => _isModified = isModified, null); } }

        public IEnumerable<IVisualElement> Elements
        {
            get
            {
                return Repository.GetAll<IVisualElement>();
            }
        }


        public IEnumerable<IVisualLink> Links
        {
            get
            {
                return Repository.GetAll<IVisualLink>();
            }
        }

        /// <summary>
        /// The worksheet must already be in the list, because its current index is the source of
        /// the move.
        /// </summary>
        public void MoveWorksheetToPositiion(Worksheet worksheet, int position)
        {
            _worksheets.Move(_worksheets.IndexOf(worksheet), position);
        }

        /// <summary>
        /// A position of -1 appends and any other value inserts at that index; the worksheet is
        /// bound to this layout in both cases.
        /// </summary>
        public void AddWorksheet(Worksheet worksheet, int position = -1)
        {
            if(position == -1)
				_worksheets.Add(worksheet);
            else
                _worksheets.Insert(position, worksheet);
            worksheet.Bind(this);
        }

        public void RemoveWorksheet(Worksheet worksheet)
        {
            _worksheets.Remove(worksheet);
        }

        public IObjectRepository Repository { get { return _repository; } }

        /// <summary>
        /// A null name gets a generated one, and each new Layout gets a fresh Guid and its own
        /// runtime layout over the given context.
        /// </summary>
        public Layout(string name, IContext context, bool bindElements = true)
        {
            _bindElements = bindElements;
            _name = name ?? Names.NewLayoutName();
            _id = Guid.NewGuid();
            _layout = new Circuitry.Layout(context);
            Context = context;
        }

        /// <summary>
        /// The runtime element is registered, always with binding on, and its events bound only
        /// when the element is a runtime element with a non-null Runtime.
        /// </summary>
        public void AddElement(IVisualElement element)
        {
            Repository.Add(element);
            var runtime = element as IVisualRuntimeElement;
            if(runtime != null && runtime.Runtime != null)
            {
                _layout.AddElement(runtime.Runtime,true);
                runtime.BindToEvents();
            }
        }

        /// <summary>
        /// Repository only; nothing is added to the runtime layout and no events are bound.
        /// </summary>
        public void Populate(IObject item)
        {
            Repository.Add(item);
        }

        /// <summary>
        /// Runtime elements are registered with the _bindElements setting, and links also get their
        /// runtime link added.
        /// </summary>
        public void Add(IObject item)
        {
            Repository.Add(item);
            if (item is IVisualRuntimeElement)
            {
                _layout.AddElement(((IVisualRuntimeElement)item).Runtime, _bindElements);
                ((IVisualRuntimeElement) item).BindToEvents();
            }

            if (item is IVisualLink)
            {
                _layout.AddLink(((IVisualLink)item).Runtime);
            }
        }

        /// <summary>
        /// Removal from the repository goes by Id; runtime elements are then removed and unbound,
        /// and runtime links removed.
        /// </summary>
        public void Remove(IObject item)
        {
            Repository.Remove(item.Id);
            if (item is IVisualRuntimeElement)
            {
                _layout.RemoveElement(((IVisualRuntimeElement)item).Runtime);
                ((IVisualRuntimeElement) item).UnbindFromEvents();
            }

            if (item is IVisualLink)
            {
                _layout.RemoveLink(((IVisualLink)item).Runtime);
            }
        }

        public void RemoveElement(IVisualElement element)
        {
            Repository.Remove(element.Id);
            var runtime = element as IVisualRuntimeElement;
            if (runtime != null)
            {
                _layout.RemoveElement(runtime.Runtime);
                runtime.UnbindFromEvents();
            }
        }

        /// <summary>
        /// After registration both endpoints are told that their link state changed.
        /// </summary>
        public void AddLink(IVisualLink link)
        {
            Repository.Add(link);

            _layout.AddLink(link.Runtime);
            UpdateLinkState(link);
        }

        private static void UpdateLinkState(IVisualLink link)
        {
            // Null endpoints are skipped.
            If.NotNull(link.InPoint, () => link.InPoint.LinkStateChanged());
            If.NotNull(link.OutPoint, () => link.OutPoint.LinkStateChanged());
        }

        /// <summary>
        /// Besides adding the link again, this restores the in-point's single LinkId and appends
        /// the id to the out-point's LinkIds before rebinding and re-notifying both ends.
        /// </summary>
        public void ReAddLink(IVisualLink link)
        {
            AddLink(link);
            link.InPoint.LinkId = link.Id;
            link.OutPoint.LinkIds.Add(link.Id);
            link.BindToEvents();
            UpdateLinkState(link);
        }

        /// <summary>
        /// Events are unbound before removal, which also clears the link's snap points.
        /// </summary>
        public void RemoveLink(IVisualLink link)
        {
            link.UnbindFromEvents();
            Repository.Remove(link.Id);
            _layout.RemoveLink(link.Runtime);
            UpdateLinkState(link);
        }

        public Guid Id { get { return _id; } }

        public string Name { get { return _name; } set { Set(_name, value, (name) => _name = name, null); } }

        public IContext Context { get; private set; }

        public ISnapshot TakeSnapshot()
        {
            return new Snapshot(this);
        }
    }
}
