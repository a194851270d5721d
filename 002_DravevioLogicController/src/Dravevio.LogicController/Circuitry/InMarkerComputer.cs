/*
 * Copies a value across a marker link: each Compute reads the input of the OutMarkerElement that
 * this in-marker references and publishes it on the in-marker's output, doing nothing while no
 * out-marker id is set; Reset clears the output and ignores its flag.
 */
namespace Dravevio.LogicController.Circuitry
{
    public class InMarkerComputer : IComputable
    {
        private readonly InMarkerElement _marker;
        private readonly IObjectRepository _repository;

        public InMarkerComputer(InMarkerElement marker, IObjectRepository repository)
        {
            _marker = marker;
            _repository = repository;
        }

        public void Compute()
        {
            if (Id.IsDefined(_marker.OutMarkerId))
                _marker.Out.Value = _repository.Lookup<OutMarkerElement>(_marker.OutMarkerId).In.Value;
        }

        public void Reset(bool _)
        {
            _marker.Out.Value = null;
        }
    }
}
