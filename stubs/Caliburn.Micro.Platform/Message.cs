// Stands in for Caliburn.Micro's WPF Message.Attach (the Caliburn.Micro package is not served): parses
// "[Event Name] = [Action Method(args)]" and, when the element raises the event, calls the method on the
// element's view model, passing $source (the element).
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;

namespace Caliburn.Micro
{
	public static class Message
	{
		public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached(
			"Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

		public static string GetAttach(DependencyObject d) => (string)d.GetValue(AttachProperty);

		public static void SetAttach(DependencyObject d, string value) => d.SetValue(AttachProperty, value);

		static readonly Regex MessagePattern = new Regex(
			@"^\s*\[\s*Event\s+(?<event>\w+)\s*\]\s*=\s*\[\s*Action\s+(?<method>\w+)\s*(\((?<args>[^)]*)\))?\s*\]\s*$");

		static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not FrameworkElement element || e.NewValue is not string text)
				return;

			Match match = MessagePattern.Match(text);
			if (!match.Success)
				throw new FormatException($"Message.Attach cannot read '{text}'.");

			EventInfo eventInfo = element.GetType().GetEvent(match.Groups["event"].Value)
				?? throw new ArgumentException($"{element.GetType()} has no event {match.Groups["event"].Value}.");
			string[] args = match.Groups["args"].Value.Split(',').Select(a => a.Trim()).Where(a => a.Length > 0).ToArray();

			Trigger trigger = new Trigger(element, match.Groups["method"].Value, args);
			eventInfo.AddEventHandler(element, Delegate.CreateDelegate(eventInfo.EventHandlerType, trigger, typeof(Trigger).GetMethod(nameof(Trigger.Raised))));
		}

		internal static void Invoke(object target, MethodInfo method, object[] args)
		{
			// An action returning a task runs on; its failure is raised on the dispatcher like a
			// failure of a synchronous action.
			if (method.Invoke(target, args) is Task task)
				task.ContinueWith(t => Application.Current?.Dispatcher.BeginInvoke(new Action(() => t.GetAwaiter().GetResult())),
					TaskContinuationOptions.OnlyOnFaulted);
		}

		class Trigger
		{
			readonly FrameworkElement _element;
			readonly string _methodName;
			readonly string[] _args;

			public Trigger(FrameworkElement element, string methodName, string[] args)
			{
				_element = element;
				_methodName = methodName;
				_args = args;
			}

			public void Raised(object sender, EventArgs e)
			{
				object target = _element.DataContext;
				MethodInfo method = target?.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
					.FirstOrDefault(m => m.Name == _methodName && m.GetParameters().Length == _args.Length)
					?? throw new MissingMethodException(target?.GetType().FullName, _methodName);

				object[] values = _args.Select(arg => string.Equals(arg, "$source", StringComparison.OrdinalIgnoreCase)
					? _element : throw new NotSupportedException($"Message.Attach argument {arg}")).ToArray();
				Invoke(target, method, values);
			}
		}
	}
}
