/*
 * An exception for a URL that cannot be handled; a null message becomes "Invalid URL".
 */
namespace Dravevio.LogicController.HttpServer
{
  using System;

  public class InvalidUrlException : Exception
  {
    public InvalidUrlException(string message = null, Exception exception = null)
      : base(message ?? "Invalid URL", exception)
    {
    }
  }
}
