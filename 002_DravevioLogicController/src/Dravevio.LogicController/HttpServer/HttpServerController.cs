/*
 * Polls a health check on a timer and calls a start action whenever the check fails. The polling
 * interval grows with how long the check has kept failing, following the configured schedule. A
 * successful check resets that failure clock.
 */
namespace Dravevio.LogicController.HttpServer
{
  using System;
  using System.Linq;
  using System.Threading;

  public class HttpServerController : IDisposable
  {
    private readonly Action _startAction;
    private readonly Func<bool> _check;
    private readonly IHttpServerConfig _config;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly Timer _timer;
    private TimeSpan _currentWait;
    private DateTime _startTime;

    public HttpServerController(Action startAction, Func<bool> check, IHttpServerConfig config, IDateTimeProvider dateTimeProvider = null)
    {
      _startAction = startAction;
      _check = check;
      _config = config;
      _dateTimeProvider = dateTimeProvider ?? new SystemClock();
      _startTime = _dateTimeProvider.Now;
      _currentWait = _config.CheckIntervals.First().Value;

      _timer = new Timer(TimerCallback, null, _currentWait, _currentWait);
    }

    public void Shutdown()
    {
      _timer.Dispose();
    }

    private void TimerCallback(object state)
    {
      bool check = _check();
      if (!check)
      {
        TimeSpan timePassed = _dateTimeProvider.Now - _startTime;

        // Picks the largest interval whose threshold the failure time has passed. For example, 7
        // minutes of failure qualifies the 0 and 5 minute keys, so the interval becomes 5 minutes.
        TimeSpan wait = _config.CheckIntervals
                               .Where(m => m.Key < timePassed)
                               .Max(m => m.Value);

        if (_currentWait != wait)
        {
          _currentWait = wait;
          // The timer is re-armed only when the interval changes, so repeated failures keep the
          // current schedule.
          _timer.Change(wait, wait);
        }

        _startAction();
      }
      else
      {
        _startTime = _dateTimeProvider.Now;
      }
    }

    public void Dispose()
    {
      If.Dispose(_timer);
    }
  }
}
