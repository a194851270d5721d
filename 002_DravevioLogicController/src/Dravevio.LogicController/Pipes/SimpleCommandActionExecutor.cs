/*
 * Dispatches engine commands to registered actions. On adds one action per command and returns the
 * executor for chaining, skipping null actions; a second registration for the same command throws
 * from Dictionary.Add. Execute ignores commands that have no action.
 */
using System;
using System.Collections.Generic;

namespace Dravevio.LogicController.Pipes
{
    public class SimpleCommandActionExecutor
    {
        private readonly Dictionary<EngineCommand, Action> _actions = new Dictionary<EngineCommand, Action>();

        public SimpleCommandActionExecutor On(EngineCommand engineCommandData, Action action)
        {
            if( action != null )
            {
                _actions.Add(engineCommandData, action);
            }

            return this;
        }

        public void Execute(EngineCommand engineCommandData)
        {
            if( _actions.ContainsKey(engineCommandData) )
            {
                _actions[engineCommandData]();
            }
        }
    }
}
