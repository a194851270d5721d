/*
 * Returns the existing reference, calling the factory only when it is null.
 */
using System;

namespace Dravevio.LogicController
{
    public static class Do
    {
        public static T Create<T>(T existing, Func<T> creator) where T : class
        {
            return existing ?? creator();
        }
    }
}
