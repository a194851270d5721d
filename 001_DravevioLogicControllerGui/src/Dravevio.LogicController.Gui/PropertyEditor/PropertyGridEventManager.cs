namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using System.ComponentModel;

    using Dravevio.LogicController.Gui.WeakEventManager;

    /// <summary>
    /// Tells weakly about every property change of an object shown in the property grid.
    /// </summary>
    public class PropertyGridEventManager : WeakEventManagerBase<PropertyGridEventManager>
    {
        /// <summary>
        /// The source must implement INotifyPropertyChanged, or the cast throws. StopListening
        /// removes the same DeliverEvent handler that is added here.
        /// </summary>
        protected override void StartListening(object source)
        {
            ((INotifyPropertyChanged)source).PropertyChanged += DeliverEvent;
        }

        protected override void StopListening(object source)
        {
            ((INotifyPropertyChanged)source).PropertyChanged -= DeliverEvent;
        }
    }
}
