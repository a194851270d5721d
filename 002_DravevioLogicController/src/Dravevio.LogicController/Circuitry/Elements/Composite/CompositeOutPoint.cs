namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// An out point of a composite function block; inside the block its value comes from <see cref="CorrespondingElement"/>
    /// </summary>
    public class CompositeOutPoint : OutPoint
    {
        public CompositeOutPoint(Id elementId, GuiOutElement correspondingElement)
            : base(elementId, correspondingElement.DataType)
        {
            CorrespondingElement = correspondingElement;
        }

        public GuiOutElement CorrespondingElement { get; private set; }
    }
}
