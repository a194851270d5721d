namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Links an out point with an in point
    /// </summary>
    public class Link : ILink
    {
        private Id _id;

        private Link(IOutPoint outPoint, IInPoint inPoint, Id id, bool bind)
        {
            OutPoint = outPoint;
            InPoint = inPoint;
            _id = id ?? Id.New();
            if (bind)
            {
                Bind();
            }
        }

        /// <summary>
        /// Creates the link and registers it on both points
        /// </summary>
        public Link(IOutPoint outPoint, IInPoint inPoint, Id id)
            : this(outPoint, inPoint, id, true)
        {
        }

        /// <summary>
        /// Creates a link for the download image only: the points (shared with the editor's layout) stay untouched
        /// </summary>
        public static Link CreakeDownloadFake(IOutPoint outPoint, IInPoint inPoint)
        {
            return new Link(outPoint, inPoint, null, false);
        }

        public Id Id
        {
            get { return _id; }
            set
            {
                var bound = InPoint.LinkId == _id;
                Unbind();
                _id = value;
                If.True(bound, Bind);
            }
        }

        public IInPoint InPoint { get; private set; }

        public IOutPoint OutPoint { get; private set; }

        private void Bind()
        {
            InPoint.LinkId = _id;
            if (!OutPoint.LinkIds.Contains(_id))
            {
                OutPoint.LinkIds.Add(_id);
            }
        }

        private void Unbind()
        {
            if (InPoint.LinkId == _id)
            {
                InPoint.LinkId = Id.Undefined();
            }
            OutPoint.LinkIds.Remove(_id);
        }
    }
}
