/*
 * An in-point that can carry its own default value; clones made for another parent keep that
 * default and the description.
 */
namespace Dravevio.LogicController.Gui.Elements
{
    public class VisualInPointWithSpecificDefaulValue : VisualInPoint
    {
        private readonly Value _defaultValue;

        public VisualInPointWithSpecificDefaulValue(IInPoint inPoint, string name, string shortName, IVisualRuntimeElement parent = null, Value defaultValue = null)
            : base(inPoint, name, shortName, parent)
        {
            _defaultValue = defaultValue;
        }

        public override IVisualInPoint CloneForParent(IVisualRuntimeElement otherParent)
        {
            return new VisualInPointWithSpecificDefaulValue(RuntimeIn, Name, ShortName, otherParent, _defaultValue) { Description = Description };
        }

        /// <summary>
        /// A clone is returned so callers cannot alter the stored default. With no specific
        /// default, the base default is used.
        /// </summary>
        protected override Value GetDefault()
        {
            if (_defaultValue != null)
            {
                return _defaultValue.Clone();
            }
            return base.GetDefault();
        }
    }
}
