/*
 * Small conditional helpers that run an action when a flag, a predicate result or a reference
 * meets a condition, plus a Dispose that tolerates null.
 */
namespace Dravevio.LogicController
{
  using System;

  public static class If
  {
    public static void Has(Func<bool> predicate, Action doThis)
    {
      if (predicate())
      {
        doThis();
      }
    }

    /// <summary>
    /// This is an extension method, so it can be called as flag.True(action).
    /// </summary>
    public static void True(this bool flag, Action doThis)
    {
      if (flag)
      {
        doThis();
      }
    }

    public static void False(bool flag, Action doThis)
    {
      if (!flag)
      {
        doThis();
      }
    }

    public static void HasNot(Func<bool> predicate, Action doThis)
    {
      if (!predicate())
      {
        doThis();
      }
    }
    public static void Has(bool predicate, Action doThis)
    {
      if (predicate)
      {
        doThis();
      }
    }

    /// <summary>
    /// The checked value is handed to the action as its argument.
    /// </summary>
    public static void NotNull<T>(T thisOne, Action<T> doThis)
    {
      if (thisOne != null)
      {
        doThis(thisOne);
      }
    }

    public static void NotNull(object thisOne, Action doThis)
    {
      if (thisOne != null)
      {
        doThis();
      }
    }

    /// <summary>
    /// Null is ignored and only ObjectDisposedException is swallowed; any other failure from
    /// Dispose still propagates.
    /// </summary>
    public static void Dispose(IDisposable thisOne)
    {
      if (thisOne != null)
      {
        try
        {
          thisOne.Dispose();
        }
        catch (ObjectDisposedException)
        {
          /*if it is already disposed we don't have to dispose it again. */
        }
      }
    }
  }
}
