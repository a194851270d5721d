/*
 * Blocks up to timeout milliseconds, returning early once the token is cancelled.
 */
namespace Dravevio.LogicController
{
    using System.Threading;

    public static class SpinWait
    {
        public static void Wait(CancellationToken cancellationToken, int timeout)
        {
            cancellationToken.WaitHandle.WaitOne(timeout);
        }
    }
}
