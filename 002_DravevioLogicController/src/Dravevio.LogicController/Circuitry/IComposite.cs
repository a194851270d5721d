using System.Collections.Generic;
using System.IO;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// The basic abstraction of an element that encapsulates multiple other elements
    /// </summary>
    public interface IComposite : IElement
    {
        /// <summary>
        /// A list of elements that are internally used starting the calculation
        /// </summary>
        IEnumerable<IElement> CalculationStartPoints { get; }
        /// <summary>
        /// The repository that holds all elements
        /// </summary>
        IObjectRepository Repository { get; }

        /// <summary>
        /// The template that the composite uses
        /// </summary>
        IElementTemplate Template { get; }

        /// <summary>
        /// The content of the template
        /// </summary>
        Stream ExtractedContent { get; }

        /// <summary>
        /// Sets an element template to the composite and applies the replacement rules for com objects as well as logical elements
        /// </summary>
        /// <param name="template">The template to use</param>
        /// <param name="datapointProvider">The datapoint provider</param>
        /// <param name="templateIdMappings">Use these mappings instead of creating random ids</param>
        void SetTemplate(IElementTemplate template, IDatapointProvider datapointProvider, Dictionary<Id, Id> templateIdMappings);

        /// <summary>
        /// A list of id mappings using the disk repository
        /// </summary>
        Dictionary<Id, Id> TemplateIdMappings { get; }

        /// <summary>
        /// Updates the template id mappings using the immediate repository
        /// </summary>
        /// <param name="templateIdMappings">A list of template id mappings</param>
        /// <remarks>
        /// This method is really special. Look at it, before you think of using it.
        /// </remarks>
        void UpdateTemplateIdMappings(Dictionary<Id, Id> templateIdMappings);
    }
}
