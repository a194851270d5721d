/*
 * Holds one object for copy and paste. Putting new content or discarding disposes the previous
 * content if it is disposable, while Pop hands the object to the caller without disposing it.
 */
using System;

namespace Dravevio.LogicController.Gui
{
    public class ClipBoard : IClipBoard
    {
        private object _content;

        public void Put(object thisOne)
        {
            DiscardOld();
            _content = thisOne;
        }

        private void DiscardOld()
        {
            var disposable = _content as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            _content = null;
        }

        public bool Has<T>()
        {
            // Matches the exact runtime type only, so asking for a base class or an interface of
            // the stored object returns false.
            return _content != null && typeof(T) == _content.GetType();
        }

        public T Get<T>()
        {
            if (!Has<T>())
            {
                return default(T);
            }
            return (T) _content;
        }

        public T Pop<T>()
        {
            if (Has<T>())
            {
                var result = (T) _content;
                _content = null;
                return result;
            }
            return default(T);
        }

        public void DiscardMe()
        {
            DiscardOld();
        }
    }
}
