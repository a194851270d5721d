/*
 * An in point that holds the id of at most one link and counts as linked while that id is defined.
 */
namespace Dravevio.LogicController.Circuitry
{
    public class InPoint : ConnectionPoint, IInPoint
    {
        public InPoint(Id elementId, Datatype dataType = Datatype.Any)
            : base(elementId, dataType)
        {
            // The point starts unlinked, and Reset returns it to this state.
            LinkId = Id.Undefined();
            CanEditValue = true;
        }

        public Id LinkId { get; set; }

        public override bool IsLinked
        {
            get { return Id.IsDefined(LinkId); }
        }

        /// <summary>
        /// Removes the connection to the out point
        /// </summary>
        public override void Reset()
        {
            LinkId = Id.Undefined();
        }
    }
}
