using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Circuitry.Values
{
    /// <summary>
    /// Reads the values of an element's points with their defaults and writes its results
    /// </summary>
    public class ConnectionPointValueProvider
    {
        private readonly IElement _element;

        public ConnectionPointValueProvider(IElement element)
        {
            _element = element;
        }

        /// <summary>
        /// The value of the point; an unlinked point without value gives <paramref name="unlinkedDefault"/>, else the default of its current datatype
        /// </summary>
        public Value Get(IConnectionPoint point, Value unlinkedDefault = null)
        {
            if (point.Value.IsUndefined() && !point.IsLinked && unlinkedDefault != null)
            {
                return unlinkedDefault;
            }
            return _element.ValueOrDefault(point);
        }

        public void Set(IOutPoint point, Value value)
        {
            point.Value = value;
        }
    }
}
