/*
 * ILogger that discards everything: every method is empty and Level is only stored. Indent returns
 * a LoggerIndent over this instance, whose indent calls have no effect.
 */
using System;

namespace Dravevio.LogicController
{
  public class NoLogger : ILogger
  {
    public void Info(string message, params object[] arguments)
    {
    }

    public void Info(Type caller, string message, params object[] arguments)
    {
    }

    public void Warning(string message, params object[] arguments)
    {
    }

    public void Error(string message, params object[] arguments)
    {
    }

    public void Error(Exception exception)
    {
    }

    public LogLevel Level { get; set; }

    public void IncreaseIndent()
    {
    }

    public void DecreaseIndent()
    {
    }

    public LoggerIndent Indent()
    {
      return new LoggerIndent(this);
    }
  }
}
