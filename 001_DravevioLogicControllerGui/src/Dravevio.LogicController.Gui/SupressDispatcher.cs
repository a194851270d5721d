/*
 * Serves as a scope object for a using block: it can disable processing on the current thread's
 * dispatcher and it times the block, and Dispose re-enables processing and writes the elapsed time
 * to Trace.
 */
namespace Dravevio.LogicController.Gui
{
    using System;
    using System.Diagnostics;
    using System.Windows.Threading;

    public class SupressDispatcher : IDisposable
    {
        private DispatcherProcessingDisabled _dispatcherProcessingDisabled;
        private readonly Stopwatch _watch;

        public SupressDispatcher(bool enabled = true)
        {
            if(enabled)
            {
                _dispatcherProcessingDisabled = Dispatcher.CurrentDispatcher.DisableProcessing();
            }
            // The stopwatch runs even when processing stays enabled, so the timing is traced
            // either way.
            _watch = Stopwatch.StartNew();
        }

        public void Dispose()
        {
            _watch.Stop();
            If.NotNull(_dispatcherProcessingDisabled, () =>
            {
                _dispatcherProcessingDisabled.Dispose();
            });
            Trace.WriteLine(string.Format("############ Operation took '{0}' ############", _watch.Elapsed));
        }
    }
}
