/*
 * Abstract base for items placed on a worksheet, holding their position, size, cut/edit/selection
 * flags, owning worksheet, name and remark. Every setter hands the current value, the new value,
 * an assigning delegate and the property name to the inherited Set. Position, Width and Height are
 * clamped before that call. Metadata and image are looked up by concrete type on each read. Clone
 * asks the subclass's Create for a fresh instance and then copies only geometry and remark onto
 * it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Gui.Elements
{
    /// <summary>
    /// Visual representation of runtime element.
    /// </summary>
    public abstract class VisualElement : NotificationObject, IVisualElement
    {
        private Point _position;
        private bool _isCut;
        private bool _isEditMode;
        private bool _isSelected;
        private Worksheet _worksheet;
        private string _name;
        private string _remark;

        public abstract Id Id { get; set; }

        protected abstract IVisualElement Create(Func<string> nameProvider);

        public virtual Point Position
        {
            get { return _position; }
            set
            {
                // Each axis is clamped separately, so (-5, 12) is stored as (0, 12); an override
                // of Position would bypass this clamp.
                value = new Point(Math.Max(0, value.X), Math.Max(0, value.Y));
                Set(_position, value, point => _position = point, null, "Position");
            }
        }
        
        public virtual MetaInformation MetaInfo
        {
            // Resolved from the store on every read using the runtime type, so all instances of
            // one subclass share the same metadata.
            get { return MetaInformationStore.Get(GetType()); }
        }

        public bool IsCut
        {
            get { return _isCut; }
            set { Set(_isCut, value, isCut => _isCut = isCut, null, "IsCut"); }
        }

        public bool IsEditMode
        {
            get { return _isEditMode; }
            set { Set(_isEditMode, value, isEditMode => _isEditMode = isEditMode, null, "IsEditMode"); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(_isSelected, value, isSelected => _isSelected = isSelected, null, "IsSelected"); }
        }

        /// <summary>
        /// The default is four raster units, matching the base MinWidth and MinHeight; a subclass
        /// that raises the minimum still starts at this default until Width or Height is assigned.
        /// </summary>
        private double _width = 4 * Raster.Size;
        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                // Values below MinWidth are raised to it, so with the base minimum a request for 2
                // * Raster.Size stores 4 * Raster.Size; the Height setter applies the same rule
                // with MinHeight.
                Set(_width, Math.Max(MinWidth, value), width =>  _width = width, null, "Width");
            }
        }

        private double _height = 4 * Raster.Size;
        public double Height
        {
            get { return _height; }
            set
            {
                Set(_height, Math.Max(MinHeight, value), height => _height = height, null, "Height");
            }
        }

        public virtual double MinWidth
        {
            get { return Raster.Size * 4; }
        }

        public virtual double MinHeight
        {
            get { return Raster.Size * 4; }
        }

        public virtual int ZIndex
        {
            get { return 0; }
        }

        public virtual ImageSource Image
        {
            // The image is chosen by concrete type with the datatype fixed to OneBit.
            get { return ImageCache.GetImage(GetType(), Datatype.OneBit); }
        }

        public Worksheet Worksheet
        {
            get { return _worksheet; }
            set { Set(_worksheet, value, worksheet => _worksheet = worksheet, null, "Worksheet"); }
        }

        public string Name
        {
            get 
            {
                return _name;
            }
            set
            {
                Set(_name, value, name => _name = name, null, "Name");
            }
        }

        public string Remark
        {
            get { return _remark; }
            set
            {
                Set(_remark, value, remark => _remark = remark, null, "Remark");
            }
        }

        public virtual IVisualElement Clone(Func<string> nameProvider)
        {
            // Name, Worksheet and the cut, edit and selection flags are not copied, so they come
            // from Create or the defaults; the copied Width and Height pass through the clone's
            // own setters and are clamped against its minimums.
            VisualElement clone = (VisualElement)Create(nameProvider);
            clone.Position = Position;
            clone.Width = Width;
            clone.Height = Height;
            clone.Remark = Remark;
            return clone;
        }
    }
}
