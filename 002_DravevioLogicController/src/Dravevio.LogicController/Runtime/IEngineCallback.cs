/*
 * Callback that receives the ids of calculated elements and a reset notification.
 */
using System.Collections.Generic;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController
{
    public interface IEngineCallback
    {
        void CalculatedElements(IEnumerable<Id> elements);
        void Reset();
    }
}
