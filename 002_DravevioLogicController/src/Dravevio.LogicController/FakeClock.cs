/*
 * A manually driven IDateTimeProvider: time moves only when Foreward, Rewind or SetTo is called.
 * Each move changes the current time and the millisecond tick counter under one lock, so the two
 * stay in step. The snapshot methods do nothing, and the validity flags are settable properties
 * that start true.
 */
using System;

namespace Dravevio.LogicController
{
  public class FakeClock : IDateTimeProvider
  {
    private DateTime _now;
    private readonly Object _lockObject = new Object();
    private readonly TickCount _tickCount;
    public FakeClock(DateTime started)
    {
      _now = started;
      _tickCount = new TickCount(0);
    }

    public FakeClock()
    {
      // Starts from local time, not UTC.
      _now = DateTime.Now;
      _tickCount = new TickCount(0);
    }

    public void Foreward(TimeSpan amount)
    {
      lock (_lockObject)
      {
        _now += amount;
        _tickCount.Add(amount.TotalMilliseconds);
      }
    }

    public void StartSnapshot()
    {
      return;
    }

    public void StopSnapshot()
    {
      return;
    }

    public void Rewind(TimeSpan amount)
    {
      lock (_lockObject)
      {
        _now -= amount;
        _tickCount.Subtract(amount.TotalMilliseconds);
      }
    }

    public void SetTo(DateTime here)
    {
      lock (_lockObject)
      {
        // The signed difference is added before _now is overwritten, so moving from 10:00 to 10:05
        // adds 300000 ms, and moving backwards subtracts.
        _tickCount.Add((here - _now).TotalMilliseconds);
        _now = here;
      }
    }

    public DateTime Now
    {
      get
      {
        lock (_lockObject)
          return _now;
      }
    }

    public Int32 TickCount
    {
      get { return (Int32)_tickCount; }
    }

    /// <summary>
    /// DateTime.MinValue marks an unset time, and IsUndefined matches only that exact value.
    /// </summary>
    public DateTime Undefined
    {
      get { return DateTime.MinValue; }
    }

    public Boolean IsUndefined(DateTime thisOne)
    {
      return thisOne == Undefined;
    }

    public bool IsInitialized { get { return true; } }
    public Boolean TimeIsValid
    {
      get { return _timeIsValid; }
      set { _timeIsValid = value; }
    }

    public Boolean DateIsValid
    {
      get { return _dateIsValid; }
      set { _dateIsValid = value; }
    }

    private Boolean _timeIsValid = true;
    private Boolean _dateIsValid = true;
  }
}
