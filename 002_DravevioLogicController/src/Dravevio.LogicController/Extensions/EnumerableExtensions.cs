/*
 * Enumeration helpers: running an action on each item, on matching items or with a running index,
 * detecting duplicate keys, and counting checks for one or at most one item.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dravevio.LogicController.Extensions
{
    public static class IEnumerableExtensions
    {
        public static void Foreach<T>(this IEnumerable<T> @this, Action<T> action)
        {
            foreach (var item in @this)
            {
                action(item);
            }
        }

        public static void Forall<T>(this IEnumerable<T> @this, Predicate<T> selector, Action<T> action)
        {
            foreach (var item in @this)
            {
                if (selector(item))
                    action(item);
            }
        }

        public static bool AnyDuplicates<T, TSelect>(this IEnumerable<T> @this, Func<T, TSelect> selector)
        {
            var count = 0;
            List<TSelect> selected = new List<TSelect>();
            foreach (var item in @this)
            {
                count++;
                selected.Add(selector(item));
            }
            // Duplicates exist when fewer distinct keys than items remain, by default equality,
            // e.g. keys {1, 2, 2} give 3 against 2 and return true; the sequence is enumerated
            // once.
            return count != selected.Distinct().Count();
        }

        public static void For<T>(this IEnumerable<T> @this, Action<int, T> action)
        {
            int i = 0;
            foreach (var generationSource in @this)
            {
                action(i++, generationSource);
            }
        }

        public static void For<T>(this IEnumerable<T> @this, int offset, int count, Action<int, T> action)
        {
            // Indices passed to the action start at offset, e.g. offset 2 and count 3 on ten items
            // give indices 2, 3 and 4; a count of 0 runs nothing.
            int i = offset;
            foreach (var item in (@this.Skip(offset)))
            {
                if (i - offset >= count)
                    break;
                action(i, item);
                i++;
            }
        }

        public static void For<T>(this IEnumerable<T> @this, int offset, Action<int, T> action)
        {
            int i = offset;
            foreach (var item in (@this.Skip(offset)))
            {
                action(i, item);
                i++;
            }
        }

        public static bool Once<T>(this IEnumerable<T> @this)
        {
            // True only for exactly one item; the whole sequence is counted.
            return @this.Count() == 1;
        }

        public static bool OnlyOne<T>(this IEnumerable<T> @this, Predicate<T> predicate)
        {
            // True when exactly one item matches the predicate.
            return @this.Count(item => predicate(item)) == 1;
        }

        public static bool OnceOrZero<T>(this IEnumerable<T> @this)
        {
            // True for an empty sequence or a single item.
            return @this.Count() < 2;
        }
    }
}
