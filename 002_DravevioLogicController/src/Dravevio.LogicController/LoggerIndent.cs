/*
 * Raises the logger's indent when created and lowers it on Dispose, so a using block indents the
 * log lines written inside it.
 */
namespace Dravevio.LogicController
{
  using System;

  public class LoggerIndent : IDisposable
  {
    private readonly ILogger _logger;
    public LoggerIndent(ILogger logger)
    {
      _logger = logger;
      _logger.IncreaseIndent();
    }

    public void Dispose()
    {
      _logger.DecreaseIndent();
    }
  }
}
