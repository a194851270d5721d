using System.Collections.Generic;

namespace Dravevio.LogicController
{

    /// <summary>
    /// Represents a datapoint main type
    /// </summary>
    public interface IDatapointType {
        /// <summary>
        /// The internal and unique name of the datapoint type
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The presentation name of the datapoint type, e.g. for the sitemap files
        /// </summary>
        string Text { get; }

        /// <summary>
        /// All <see cref="IDatapointSubtype"/> that are available for this main type
        /// </summary>
        IEnumerable<IDatapointSubtype> Subtypes { get; }

        /// <summary>
        /// Get the subtype instance by a specific number
        /// </summary>
        /// <param name="number">The number of the subtype to get</param>
        /// <returns></returns>
        IDatapointSubtype GetSubType(uint number);

        /// <summary>
        /// The number of the datapoint type
        /// </summary>
        uint Number { get; }
    }
}
