namespace Dravevio.LogicController
{
    /// <summary>
    /// Represents a datapoint subtype
    /// </summary>
    public interface IDatapointSubtype
    {

        /// <summary>
        /// The internal and unique name of the datapoint subtype
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The presentation name of the datapoint subtype, e.g. for the sitemap files
        /// </summary>
        string Text { get; }

        /// <summary>
        /// The number of the datapoint subtype
        /// </summary>
        uint Number { get; }

        /// <summary>
        /// The <see cref="IDatapointType"/> that this subtype belongs to
        /// </summary>
        IDatapointType MainType { get; }
    }
}
