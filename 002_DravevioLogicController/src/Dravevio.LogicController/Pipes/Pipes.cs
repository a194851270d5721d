/*
 * Builds the file paths of nine pipes from one root directory, "/DRAVEVIO" by default. All lists
 * them in a new array on each call. Each getter joins the root with a fixed name on every call;
 * nothing is cached.
 */
namespace Dravevio.LogicController.Pipes
{
    using System.Collections.Generic;
    using System.IO;

    public class Pipes : IPipes
    {
        /// <summary>
        /// Path.Combine with a single argument returns it unchanged, so this is just the default
        /// root kept by the parameterless constructor.
        /// </summary>
        private readonly string _rootPath = Path.Combine("/DRAVEVIO");

        public IEnumerable<string> All
        {
            get
            {
                // Example: with the default root, ValueWrite is "/DRAVEVIO" joined to "ValueWrite"
                // with the platform's directory separator.
                return new[]
                           {
                               this.EngineState, this.PowerStateChanged, this.PropIndication, this.PropReadRequest, 
                               this.PropReadResponse, this.ValueReadRequest, this.ValueReceived, this.ValueWrite,
                               this.Command
                           };
            }
        }

        public Pipes(string rootPath)
        {
            // A null root makes every getter throw, since Path.Combine rejects null arguments.
            _rootPath = rootPath;
        }

        public Pipes()
        {
        }

        public string PowerStateChanged
        {
            get
            {
                return Path.Combine(_rootPath, "PowerStateChanged");
            }
        }

        public string EngineState
        {
            get
            {
                return Path.Combine(_rootPath, "EngineState");
            }
        }

        public string ValueWrite
        {
            get
            {
                return Path.Combine(_rootPath, "ValueWrite");
            }
        }

        public string ValueReceived
        {
            get
            {
                return Path.Combine(_rootPath, "ValueReceived");
            }
        }

        public string ValueReadRequest
        {
            get
            {
                return Path.Combine(_rootPath, "ValueReadRequest");
            }
        }

        public string PropReadRequest
        {
            get
            {
                return Path.Combine(_rootPath, "PropReadRequest");
            }
        }

        public string PropReadResponse
        {
            get
            {
                return Path.Combine(_rootPath, "PropReadResponse");
            }
        }

        public string PropIndication
        {
            get
            {
                return Path.Combine(_rootPath, "PropIndication");
            }
        }

        public string Command
        {
            get
            {
                return Path.Combine(_rootPath, "Command");
            }
        }
    }
}
