namespace Dravevio.LogicController.Gui.WeakEventManager
{
    using System.Windows;

    /// <summary>
    /// Weak event manager of one event, with the static AddListener and RemoveListener its users call.
    /// </summary>
    /// <typeparam name="TManager">The manager of the event.</typeparam>
    public abstract class WeakEventManagerBase<TManager> : System.Windows.WeakEventManager
        where TManager : WeakEventManagerBase<TManager>, new()
    {
        public static void AddListener(object source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(object source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        private static TManager CurrentManager
        {
            get
            {
                var manager = (TManager)GetCurrentManager(typeof(TManager));
                if (manager == null)
                {
                    manager = new TManager();
                    SetCurrentManager(typeof(TManager), manager);
                }

                return manager;
            }
        }
    }
}
