namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// An in point of a composite function block; inside the block its value goes on from <see cref="CorrespondingElement"/>
    /// </summary>
    public class CompositeInPoint : InPoint
    {
        public CompositeInPoint(Id elementId, GuiInElement correspondingElement)
            : base(elementId, correspondingElement.DataType)
        {
            CorrespondingElement = correspondingElement;
        }

        public GuiInElement CorrespondingElement { get; private set; }
    }
}
