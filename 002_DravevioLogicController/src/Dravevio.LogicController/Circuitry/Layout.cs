using System.Collections.Generic;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// The elements and links of a logic, held in the repository of its <see cref="IContext"/>
    /// </summary>
    public class Layout
    {
        public Layout(IContext context)
        {
            Context = context;
        }

        public IContext Context { get; private set; }

        public IObjectRepository Repository
        {
            get { return Context.Repository; }
        }

        /// <summary>
        /// The hash of the download image the layout was loaded from
        /// </summary>
        public byte[] Hash { get; set; }

        public IEnumerable<IElement> Elements
        {
            get { return Repository.GetAll<IElement>(); }
        }

        public IEnumerable<ILink> Links
        {
            get { return Repository.GetAll<ILink>(); }
        }

        public void AddElement(IElement element, bool bind)
        {
            Repository.Add(element);
            if (bind)
            {
                element.Bind(Context);
            }
        }

        public void RemoveElement(IElement element)
        {
            Repository.Remove(element.Id);
        }

        public void AddLink(ILink link)
        {
            Repository.Add(link);
        }

        public void RemoveLink(ILink link)
        {
            Repository.Remove(link.Id);
            if (link.InPoint.LinkId == link.Id)
            {
                link.InPoint.LinkId = Id.Undefined();
            }
            link.OutPoint.LinkIds.Remove(link.Id);
        }
    }
}
