/*
 * Element that can be bound to an ICyclicSendingHandler through Init.
 */
namespace Dravevio.LogicController.Circuitry
{
    public interface ICyclicSendingElement
    {
        void Init(ICyclicSendingHandler handler);
    }
}
