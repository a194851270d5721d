// Stands in for the Extended WPF Toolkit's up-down editors: a text box for one value that the Up and Down keys step,
// kept between Minimum and Maximum.
namespace Xceed.Wpf.Toolkit
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Unlike the toolkit's up-downs, which are controls with spinner buttons, mouse-wheel spinning
    /// and an Increment property, this stub is a plain text box that only the Up and Down keys
    /// step, always by one (one second for a time span), with typed text taken on Enter or lost
    /// focus.
    /// </summary>
    public abstract class UpDownBase<T> : TextBox
        where T : struct, IComparable<T>
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(T?), typeof(UpDownBase<T>), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((UpDownBase<T>)d).ShowValue()));

        public T? Value
        {
            get { return (T?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Minimum and Maximum are plain properties here that start empty, so they cannot be bound
        /// or styled; in the toolkit they are dependency properties.
        /// </summary>
        public T? Minimum { get; set; }

        public T? Maximum { get; set; }

        // the value taken when the text is emptied
        public T? DefaultValue { get; set; }

        protected abstract T Step(T value, int steps);

        protected abstract bool TryParse(string text, out T value);

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                Value = Clamp(Step(Value ?? DefaultValue ?? default(T), e.Key == Key.Up ? 1 : -1));
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
            {
                TakeText();
            }

            base.OnPreviewKeyDown(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            TakeText();
            base.OnLostFocus(e);
        }

        private void TakeText()
        {
            T value;
            if (string.IsNullOrWhiteSpace(Text))
            {
                Value = DefaultValue;
            }
            else if (TryParse(Text, out value))
            {
                Value = Clamp(value);
            }

            ShowValue();
        }

        private T Clamp(T value)
        {
            if (Minimum.HasValue && value.CompareTo(Minimum.Value) < 0)
            {
                return Minimum.Value;
            }

            return Maximum.HasValue && value.CompareTo(Maximum.Value) > 0 ? Maximum.Value : value;
        }

        private void ShowValue()
        {
            Text = Value.HasValue ? Convert.ToString(Value.Value, CultureInfo.CurrentCulture) : string.Empty;
        }
    }

    public class IntegerUpDown : UpDownBase<int>
    {
        protected override int Step(int value, int steps)
        {
            return value + steps;
        }

        protected override bool TryParse(string text, out int value)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
        }
    }

    public class UIntegerUpDown : UpDownBase<uint>
    {
        protected override uint Step(uint value, int steps)
        {
            return steps < 0 && value == 0 ? 0 : (uint)(value + steps);
        }

        protected override bool TryParse(string text, out uint value)
        {
            return uint.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
        }
    }

    public class ByteUpDown : UpDownBase<byte>
    {
        protected override byte Step(byte value, int steps)
        {
            return (byte)Math.Max(byte.MinValue, Math.Min(byte.MaxValue, value + steps));
        }

        protected override bool TryParse(string text, out byte value)
        {
            return byte.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
        }
    }

    public class SByteUpDown : UpDownBase<sbyte>
    {
        protected override sbyte Step(sbyte value, int steps)
        {
            return (sbyte)Math.Max(sbyte.MinValue, Math.Min(sbyte.MaxValue, value + steps));
        }

        protected override bool TryParse(string text, out sbyte value)
        {
            return sbyte.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
        }
    }

    public class ShortUpDown : UpDownBase<short>
    {
        protected override short Step(short value, int steps)
        {
            return (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, value + steps));
        }

        protected override bool TryParse(string text, out short value)
        {
            return short.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
        }
    }

    public class UShortUpDown : UpDownBase<ushort>
    {
        protected override ushort Step(ushort value, int steps)
        {
            return (ushort)Math.Max(ushort.MinValue, Math.Min(ushort.MaxValue, value + steps));
        }

        protected override bool TryParse(string text, out ushort value)
        {
            return ushort.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
        }
    }

    public class DoubleUpDown : UpDownBase<double>
    {
        protected override double Step(double value, int steps)
        {
            return value + steps;
        }

        protected override bool TryParse(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out value);
        }
    }

    public class TimeSpanUpDown : UpDownBase<TimeSpan>
    {
        protected override TimeSpan Step(TimeSpan value, int steps)
        {
            return value + TimeSpan.FromSeconds(steps);
        }

        protected override bool TryParse(string text, out TimeSpan value)
        {
            return TimeSpan.TryParse(text, CultureInfo.CurrentCulture, out value);
        }
    }
}
