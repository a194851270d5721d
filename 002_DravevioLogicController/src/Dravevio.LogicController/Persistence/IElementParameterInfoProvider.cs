/*
 * Persisted parameter at an index, returned by GetValue as the requested type.
 */
using System;

namespace Dravevio.LogicController.Persistence
{
    public interface IElementParameterInfoProvider
    {
        int Index { get; }
        object GetValue(Type type);
    }
}
