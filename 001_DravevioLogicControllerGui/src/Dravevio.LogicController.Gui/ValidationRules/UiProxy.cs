/*
 * Holds a message bus and a start text as dependency properties, both defaulting to null, so that
 * both values can be supplied through WPF bindings.
 */
using System.Windows;
using Dravevio.LogicController.Gui.Messaging;

namespace Dravevio.LogicController.Gui.ValidationRules
{
	public class UiProxy : DependencyObject
	{
		public static readonly DependencyProperty MessageBusProperty = DependencyProperty.Register("MessageBus", typeof(IMessageBus), typeof(UiProxy), new PropertyMetadata(null));

		public IMessageBus MessageBus
		{
			get { return (IMessageBus)GetValue(MessageBusProperty); }
			set { SetValue(MessageBusProperty, value); }
		}

		public static readonly DependencyProperty StartTextProperty = DependencyProperty.Register("StartText", typeof(string), typeof(UiProxy), new PropertyMetadata(null));

		public string StartText
		{
			get { return (string)GetValue(StartTextProperty); }
			set { SetValue(StartTextProperty, value); }
		}
	}
}
