using System.Collections.Generic;

namespace Dravevio.LogicController {

    /// <summary>
    /// Represents a provider for datapoint types
    /// </summary>
    public interface IDatapointProvider {

        /// <summary>
        /// Provides all <see cref="IDatapointType"/>
        /// </summary>
        /// <returns></returns>
        IEnumerable<IDatapointType> All();
    }
}
