/*
 * A computer for elements with no work to do: Compute and Reset both do nothing.
 */
namespace Dravevio.LogicController.Circuitry
{
    public class VoidComputer : IComputable
    {
        public void Compute()
        {
        }

        public void Reset(bool _)
        {
        }
    }
}
