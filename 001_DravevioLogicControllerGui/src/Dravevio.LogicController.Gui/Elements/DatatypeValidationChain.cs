/*
 * Runs datatype checks in the order they were added and returns the first fault; if none reports a
 * fault, it returns `Ok`.
 */
using System;
using System.Collections.Generic;

namespace Dravevio.LogicController.Gui.Elements
{
    public class DatatypeValidationChain
    {
        readonly List<Func<IDatapointTypeFault>> _chain = new List<Func<IDatapointTypeFault>>();

        /// <summary>
        /// Returns this instance so that calls can be chained. The validator is stored, not run,
        /// until `Validate` is called.
        /// </summary>
        public DatatypeValidationChain With(Func<IDatapointTypeFault> validator)
        {
            _chain.Add(validator);
            return this;
        }

        public IDatapointTypeFault Validate()
        {
            foreach(var validator in _chain)
            {
                var fault = validator();
                // Stops at the first fault, so later validators are not invoked at all.
                if(!fault.NoFault)
                {
                    return fault;
                }
            }
            return DatapointTypeFault.Ok;
        }
    }
}
