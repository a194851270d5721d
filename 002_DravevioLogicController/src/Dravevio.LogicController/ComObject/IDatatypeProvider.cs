namespace Dravevio.LogicController
{
    /// <summary>
    /// A datatype provider delivers informations about a specific or a lack datapoint type
    /// </summary>
    public interface IDatatypeProvider {

        /// <summary>
        /// The <see cref="IDatapointType"/> of the provider
        /// </summary>
        IDatapointType DatapointType { get; }

        /// <summary>
        /// The <see cref="IDatapointSubtype"/> of the provider
        /// </summary>
        IDatapointSubtype DatapointSubtype { get; set; }
    }
}
