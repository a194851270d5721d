/*
 * Presents a parameter shared by a multi-selection as a WPF Color and writes a chosen color to
 * every matching parameter. It reuses the base proxy's parameter, context and snapshot list. The
 * getter returns null unless all parameters agree. The setter accepts a Color or hex string, turns
 * it into a ValueConverter.Color, and runs one MultiSelectionCommand holding a ChangeProperty
 * command per parameter. Afterwards it raises the base class's change events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Dravevio.LogicController.Properties;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Converter;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;
using Color = System.Windows.Media.Color;

namespace Dravevio.LogicController.Gui.PropertyEditor
{
    public class MultiSelectionParameterColorProxy : MultiSelectionParameterValueProxy
    {
        private readonly SelectionRuntimeObject _parentSelectionObject;

        public MultiSelectionParameterColorProxy([NotNull] IVisualParameter parameter, IPropertyGridContext context, SelectionRuntimeObject parentSelectionObject)
            : base(parameter, context, parentSelectionObject)
        {
            _parentSelectionObject = parentSelectionObject;
        }

        public override object Value
        {
            get
            {
                // A non-Color value is unboxed straight to uint, which succeeds only if the boxed
                // value is exactly a uint; any other numeric type throws InvalidCastException.
                var color = Parameter.Value is ValueConverter.Color ? Color.FromRgb(((ValueConverter.Color)Parameter.Value).Red, ((ValueConverter.Color)Parameter.Value).Green, ((ValueConverter.Color)Parameter.Value).Blue) : ColorConverter.UintToColor((uint)Parameter.Value);
                // Agreement is checked against the list built in the base constructor, not a fresh
                // query of the selection.
                if(!_allParams.All(p => p.Value != null && p.Value.Equals(_parameter.Value)))
                    return null;
                return color;
            }
            set
            {
                var decodedValue = TryConvertToUint(value);
                if(decodedValue != null)
                {
                    var color = new ValueConverter.Color(decodedValue.Value);
                    // Here the parameters are queried from the selection again; the commands are
                    // created lazily when the MultiSelectionCommand enumerates them.
                    var commands = _parentSelectionObject.GetParametersFor(_parameter).Select(ip =>
                                                                                              ChangeProperty.CreateCommand(_context.CommandCreator, ip.Value, color, (old, @new) =>
                    {
                        // The write happens under SuppressUndoManager, so undo tracking stays with
                        // the enclosing command.
                        using(_context.CommandCreator.SuppressUndoManager())
                            ip.Value = @new;
                    }));
                    var command = _context.CommandCreator.Create<MultiSelectionCommand, IEnumerable<IUndoableCommand>, Expression<Func<string>>, object[]>(commands, () => CommandText.MultipleChangeProperty, new object[] { CommandText.ValueProperty, _parentSelectionObject.Count, ColorConverter.ColorToString(decodedValue.Value), value });
                    command.CanExecute();
                    if(command.CanExecute().Success)
                        command.Execute();
                    // Notifications follow only accepted input; unparseable strings leave every
                    // parameter unchanged.
                    RaiseChangedEvents();
                }

            }
        }

        /// <summary>
        /// Color values convert via ColorToUint; strings are parsed as hex, and a FormatException
        /// or any other type yields null.
        /// </summary>
        private uint? TryConvertToUint(object value)
        {
            if(value is Color)
                return ColorConverter.ColorToUint((Color)value);
            if(value is string)
                try
                {
                    return ColorInputParser.StringToUint((string)value);
                }
                catch(FormatException)
                {
                }
            return null;
        }

        private static class ColorInputParser
        {
            public static uint StringToUint(string input)
            {
                var hex = input.StartsWith("#") ? input.Substring(1) : input;
                // Without a "#" the text is used as is: "0A0B0C" becomes "000A0B0C", which is
                // 0x000A0B0C.
                return Convert.ToUInt32("00" + new string(hex.ToArray()), 16);
            }
        }
    }
}
