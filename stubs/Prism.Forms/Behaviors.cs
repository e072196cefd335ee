// Stand-in for Prism.Forms' EventToCommandBehavior, written from the app's XAML.
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    /// <summary>
    /// Runs Command when the attached element raises EventName. The command gets CommandParameter,
    /// else the event args passed through EventArgsConverter, else the args' EventArgsParameterPath
    /// property, else the args themselves.
    /// </summary>
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));
        public static readonly BindableProperty EventArgsConverterProperty = BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));
        public static readonly BindableProperty EventArgsParameterPathProperty = BindableProperty.Create(nameof(EventArgsParameterPath), typeof(string), typeof(EventToCommandBehavior));

        private VisualElement associatedObject;
        private EventInfo eventInfo;
        private Delegate handler;

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public IValueConverter EventArgsConverter { get => (IValueConverter)GetValue(EventArgsConverterProperty); set => SetValue(EventArgsConverterProperty, value); }
        public string EventArgsParameterPath { get => (string)GetValue(EventArgsParameterPathProperty); set => SetValue(EventArgsParameterPathProperty, value); }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            associatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event {EventName}");
            handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this,
                typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEventRaised)));
            eventInfo.AddEventHandler(bindable, handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            eventInfo.RemoveEventHandler(bindable, handler);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnBindingContextChanged(object sender, EventArgs e) => BindingContext = associatedObject.BindingContext;

        private void OnEventRaised(object sender, EventArgs eventArgs)
        {
            var parameter = CommandParameter;
            // The converter's parameter is always null here, where Prism.Forms passes
            // EventArgsConverterParameter. EventArgsParameterPath reads a single property of the
            // args, where Prism.Forms follows a dotted path through nested properties.
            if (parameter == null && EventArgsConverter != null)
                parameter = EventArgsConverter.Convert(eventArgs, typeof(object), null, CultureInfo.CurrentUICulture);
            else if (parameter == null && !string.IsNullOrEmpty(EventArgsParameterPath))
                parameter = eventArgs.GetType().GetRuntimeProperty(EventArgsParameterPath)?.GetValue(eventArgs);
            else if (parameter == null)
                parameter = eventArgs;

            if (Command?.CanExecute(parameter) == true)
                Command.Execute(parameter);
        }
    }
}
