using System;
using System.Collections.Generic;
using System.Linq;

namespace Dravevio.LogicController.Gui.Extensions
{
    /// <summary>
    /// A rule set: if the condition holds, the rules and nested matches are tried in the order they were given,
    /// and the first that holds gives the result.
    /// </summary>
    public class Match<T> where T : class
    {
        private readonly Func<bool> _condition;
        private readonly Match<T> _parent;
        private readonly List<Func<T>> _steps = new List<Func<T>>();

        public Match(Func<bool> condition) : this(condition, null)
        {
        }

        private Match(Func<bool> condition, Match<T> parent)
        {
            _condition = condition;
            _parent = parent;
        }

        public bool IsMatch()
        {
            return _condition();
        }

        public Match<T> WithRule(Func<bool> condition, Func<T> result)
        {
            // A failed condition yields null, which Evaluate reads as "no result". A result
            // function that returns null is therefore also skipped.
            _steps.Add(() => condition() ? result() : null);
            return this;
        }

        /// <summary>
        /// Starts a nested match; <see cref="End"/> returns to this one.
        /// </summary>
        public Match<T> WithMatch(Func<bool> condition)
        {
            var match = new Match<T>(condition, this);
            // The nested condition is tested at evaluation time, not here. The nested match is
            // returned so later WithRule calls go into it until End.
            _steps.Add(() => match.IsMatch() ? match.Evaluate() : null);
            return match;
        }

        public Match<T> End()
        {
            // On the top-level match this returns null.
            return _parent;
        }

        public T Evaluate()
        {
            // Evaluate does not test this match's own condition, so callers check IsMatch first.
            // Select is lazy, so steps after the first hit never run. With no hit the result is
            // null.
            return _steps.Select(step => step()).FirstOrDefault(result => result != null);
        }
    }
}
