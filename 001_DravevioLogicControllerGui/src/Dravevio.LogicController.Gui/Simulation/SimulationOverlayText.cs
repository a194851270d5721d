/*
 * Holds overlay text pulled from a supplied function; Update re-reads the function and assigns the
 * result through the Text setter, and Text stays null until the first Update.
 */
namespace Dravevio.LogicController.Gui.Simulation
{
    using System;
    using System.Linq.Expressions;

    public class SimulationOverlayText : NotificationObject
    {
        private readonly Func<string> _getTextFunc;
        private string _text;

        public SimulationOverlayText(Func<string> getTextFunc)
        {
            _getTextFunc = getTextFunc;
        }

        public string Text
        {
            get { return _text; }
            set
            {
                Set(_text, value, newValue => { _text = newValue;}, propertyName:"Text");
            }
        }

        public void Update()
        {
            Text = _getTextFunc();
        }
    }
}
