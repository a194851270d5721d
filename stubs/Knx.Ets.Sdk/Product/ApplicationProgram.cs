// Stands in for the ETS product database's application program: here only its load procedure, held in memory.
namespace Knx.Ets.Sdk.Product
{
    using System.Collections.Generic;

    using Knx.Ets.Sdk.LoadControls;

    public class ApplicationProgram
    {
        public ApplicationProgram()
        {
            LoadProcedure = new List<LoadControl>();
        }

        public IList<LoadControl> LoadProcedure { get; private set; }
    }
}
