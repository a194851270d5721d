using System;

namespace Dravevio.LogicController
{
    /// <summary>
    /// An element that triggers an updated val (e.g. knx) to be sent
    /// </summary>
    public interface IExternalElement : IElement, IWithDatatype
    {
        /// <summary>
        /// Initializes the element with the com object described by the given info
        /// </summary>
        /// <param name="info">The info describing the com object</param>
        void InitWithComObject(ComObjectInitInfo info);

        /// <summary>
        /// Links the element to a new com object
        /// </summary>
        void LinkToNewComObject();

        /// <summary>
        /// Unlinks the element from its com object
        /// </summary>
        void UnLinkFromComObject();

        /// <summary>
        /// The interface that provides access to the com object of the external element
        /// </summary>
        IComObject ComObject { get; }

        /// <summary>
        /// Gathers information to reinit a lost com object
        /// </summary>
        /// <returns>The restore info to init the com object again</returns>
        ComObjectInitInfo GetRestoreInfo();

        /// <summary>
        /// Custom actions to be executed after an object has been cloned
        /// </summary>
        Action AfterCloneAction { get; set; }
    }
}
