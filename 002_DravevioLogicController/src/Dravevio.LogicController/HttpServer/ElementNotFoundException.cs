/*
 * Plain Exception subclass with a parameterless constructor and a message constructor; it adds no
 * data of its own.
 */
using System;

namespace Dravevio.LogicController.HttpServer
{
    public class ElementNotFoundException : Exception
    {
        public ElementNotFoundException()
        {
        }

        public ElementNotFoundException(string message)
            : base(message)
        {
        }
    }
}
