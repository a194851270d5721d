/*
 * HTTP server configuration: a URL prefix and check intervals keyed by TimeSpan.
 */
using System;
using System.Collections.Generic;

namespace Dravevio.LogicController.HttpServer
{
    public interface IHttpServerConfig
    {
        string UrlPrefix { get; }
        Dictionary<TimeSpan, TimeSpan> CheckIntervals { get; }
    }
}
