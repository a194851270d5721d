/*
 * Shows one simulation data item as a name and an editable text value, and writes edits back into
 * the item. Setting SimulationElementData copies its Name into DataName and its value as text into
 * Value, using the NotApplicable resource text when the value is null. A later change to Value is
 * parsed back with the TypeConverter of the item's current value type. The result is stored in the
 * item.
 */
namespace Dravevio.LogicController.Gui.Controls
{
    using System;
    using Dravevio.LogicController.Gui.Properties;
    using Dravevio.LogicController.Gui.Simulation;

    using System.Windows;
    using TypeConverter = System.ComponentModel.TypeConverter;
    using TypeDescriptor = System.ComponentModel.TypeDescriptor;

    public class SimulationDataControl : System.Windows.Controls.Control
    {
        public SimulationElementData SimulationElementData
        {
            get { return (SimulationElementData) GetValue(SimulationElementDataProperty); }
            set { SetValue(SimulationElementDataProperty, value); }
        }

        public static readonly DependencyProperty SimulationElementDataProperty = DependencyProperty.Register("SimulationElementData", typeof(SimulationElementData), typeof(SimulationDataControl), new PropertyMetadata(null, new PropertyChangedCallback(SimulationElementDataChanged)));

        private static void SimulationElementDataChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var control = (SimulationDataControl) dependencyObject;
            var data = (SimulationElementData) args.NewValue;
            // Assumes the new data is not null.
            control.DataName = data.Name;
            control.Value = data.Value != null ? data.Value.ToString() : Dravevio.LogicController.Gui.Properties.Resources.NotApplicable;
        }

        public string DataName
        {
            get { return (string) GetValue(DataNameProperty); }
            set { SetValue(DataNameProperty, value); }
        }

        public static readonly DependencyProperty DataNameProperty = DependencyProperty.Register("DataName", typeof(string), typeof(SimulationDataControl), new PropertyMetadata(null));

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(SimulationDataControl), new PropertyMetadata(null, new PropertyChangedCallback(ValueChanged)));

        private static void ValueChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var control = (SimulationDataControl) dependencyObject;
            // NewValue is compared to the item's value by reference. For example, if the item
            // holds the int 5, the text "5" differs, so it is parsed and 5 is stored again, while
            // a string value of the same instance is skipped. The NotApplicable text shown for a
            // null value is skipped, so null is not replaced by text.
            if (args.NewValue != control.SimulationElementData.Value && !(control.SimulationElementData.Value == null && (string) args.NewValue == Dravevio.LogicController.Gui.Properties.Resources.NotApplicable))
            {
                // If the text cannot be parsed for that type, ConvertFromString throws and the
                // item keeps its old value.
                TypeConverter converter = TypeDescriptor.GetConverter(control.GetValueType());
                var value = converter.ConvertFromString((string) args.NewValue);
                control.SimulationElementData.Value = value;
            }
        }

        private Type GetValueType()
        {
            // With no value to take a type from, the type falls back to object.
            if (this.SimulationElementData.Value == null)
            {
                return typeof(object);
            }
            return this.SimulationElementData.Value.GetType();
        }
    }
}
