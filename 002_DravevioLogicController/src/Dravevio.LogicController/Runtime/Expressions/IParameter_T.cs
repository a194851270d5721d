/*
 * Typed IParameter. Its members hide the object-typed members of IParameter.
 */
namespace Dravevio.LogicController
{
    public interface IParameter<T> : IParameter
    {
        new T DefaultValue { get; }
        new T Value { get; set; }
    }
}
