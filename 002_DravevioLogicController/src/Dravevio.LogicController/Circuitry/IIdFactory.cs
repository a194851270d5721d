namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Provides id instances using different engines
    /// </summary>
    public interface IIdFactory
    {
        /// <summary>
        /// Builds a new instance of an <see cref="Id"/>
        /// </summary>
        Id New();

        /// <summary>
        /// Parses an string representing an <see cref="Id"/>
        /// </summary>
        /// <param name="id">The id to parse as string</param>
        Id Parse(string id);

        /// <summary>
        /// Builds an id from raw bytes, and IdSize states how many bytes an id instance has.
        /// </summary>
        Id Init(byte[] bytes);

        /// <summary>
        /// Gets the number of bytes that the id instance has
        /// </summary>
        int IdSize { get; }
    }
}
