/*
 * Runs a delegate inside a using block, so the disposable is disposed whether the delegate returns
 * or throws; the generic overloads can build the resource from a factory and pass back the
 * delegate's result.
 */
using System;

namespace Dravevio.LogicController
{
  public static class Using
  {
    public static void Do(IDisposable disposable, Action action)
    {
      using (disposable)
      {
        action.Invoke();
      }
    }

    public static void Do<T>(Func<T> creator, Action<T> action) where T : IDisposable
    {
      using (var o = creator.Invoke())
      {
        action.Invoke(o);
      }
    }

    public static T Do<T, TDisp>(Func<TDisp> creator, Func<TDisp, T> action) where TDisp : IDisposable
    {
      using (var o = creator.Invoke())
      {
        // The result is computed before disposal, so it must not rely on the resource staying
        // usable afterwards.
        return action.Invoke(o);
      }
    }

    public static T Do<T>(IDisposable disposable, Func<T> action)
    {
      using (disposable)
      {
        return action.Invoke();
      }
    }
  }
}
