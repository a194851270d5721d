using System;

namespace Dravevio.LogicController.Gui
{
    public class ClipBoard : IClipBoard
    {
        private object _clippy;

        public void Put(object thisOne)
        {
            DiscardOld();
            _clippy = thisOne;
        }

        private void DiscardOld()
        {
            var disposable = _clippy as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            _clippy = null;
        }

        public bool Has<T>()
        {
            return _clippy != null && typeof(T) == _clippy.GetType();
        }

        public T Get<T>()
        {
            if (!Has<T>())
            {
                return default(T);
            }
            return (T) _clippy;
        }

        public T Pop<T>()
        {
            if (Has<T>())
            {
                var result = (T) _clippy;
                _clippy = null;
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
