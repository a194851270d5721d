/*
 * Wraps another ILogger so that Info messages carry a caller Type fixed at construction. Warning,
 * Error, Level and the indent calls go straight to the wrapped logger, so indentation and level
 * state are shared with it.
 */
using System;

namespace Dravevio.LogicController
{
  public class TypeInfoLogger : ILogger
  {
    private readonly Type _caller;
    private readonly ILogger _wrappedLogger;

    public ILogger WrappedLogger
    {
      get { return _wrappedLogger; }
    }

    public TypeInfoLogger(Type caller, ILogger wrappedLogger)
    {
      _caller = caller;
      _wrappedLogger = wrappedLogger;
    }

    public void Info(string message, params object[] arguments)
    {
      // Calls the wrapped logger's three-argument Info so the stored caller type travels with each
      // message.
      _wrappedLogger.Info(_caller, message, arguments);
    }

    public void Info(Type caller, string message, params object[] arguments)
    {
      _wrappedLogger.Info(_caller, message, arguments);
    }

    public void Warning(string message, params object[] arguments)
    {
      _wrappedLogger.Warning(message, arguments);
    }

    public void Error(string message, params object[] arguments)
    {
      _wrappedLogger.Error(message, arguments);
    }

    public void Error(Exception exception)
    {
      _wrappedLogger.Error(exception);
    }

    public LogLevel Level
    {
      get { return _wrappedLogger.Level; }
      set {}
    }

    public void IncreaseIndent()
    {
      _wrappedLogger.IncreaseIndent();
    }

    public void DecreaseIndent()
    {
      _wrappedLogger.DecreaseIndent();
    }

    public LoggerIndent Indent()
    {
      // Returns the wrapped logger's LoggerIndent, so indent scoping acts on the wrapped logger's
      // state.
      return _wrappedLogger.Indent();
    }
  }
}
