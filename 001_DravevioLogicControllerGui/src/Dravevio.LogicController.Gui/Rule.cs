/*
 * Returns a newly created value when the predicate holds, otherwise default(T); both delegates run
 * anew on each Evaluate call.
 */
using System;

namespace Dravevio.LogicController.Gui
{
    public class Rule<T>
    {
        private readonly Func<bool> _predicate;
        private readonly Func<T> _creator;

        public Rule(Func<bool> predicate, Func<T> creator)
        {
            _predicate = predicate;
            _creator = creator;
        }

        public T Evaluate()
        {
            return _predicate() ? _creator() : default(T);
        }
    }
}
