/*
 * A mutable tick value that wraps like a system tick counter: past int.MaxValue back to 0, and
 * below 0 up from int.MaxValue. A negative amount is passed to the opposite method, and fractions
 * of a millisecond are cut off.
 */
namespace Dravevio.LogicController
{
    using System;

    public class TickCount
    {
        private const long Overflow = (long)int.MaxValue + 1;

        private int _current;

        public TickCount(int startHere)
        {
            this._current = startHere;
        }

        public void Set(int @new)
        {
            this._current = @new;
        }

        public static implicit operator int(TickCount @this)
        {
            return @this._current;
        }

        public void Add(double milliseconds)
        {
            if (milliseconds < 0)
            {
                this.Subtract(-milliseconds);
                return;
            }

            var added = this._current + (long)milliseconds;
            // Example: 2147483646 plus 5 gives 2147483651, which modulo 2^31 is 3.
            _current = added > int.MaxValue ? (int)(added % Overflow) : (int)added;
        }

        public void Subtract(double milliseconds)
        {
            if (milliseconds < 0)
            {
                this.Add(-milliseconds);
                return;
            }

            var added = this._current - (long)milliseconds;
            // Example: 2 minus 5 gives -3, which becomes 2^31 - 3 = 2147483645.
            this._current = added >= 0 ? (int)added : _current = (int)(Overflow - Math.Abs(added) % Overflow);
        }
    }
}
