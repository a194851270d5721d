/*
 * Lets an object report whether recalculation is needed at the given time.
 */
using System;

namespace Dravevio.LogicController
{
    public interface IAffectsCalculation
    {
        bool RequiresRecalculation(DateTime now);
    }
}
