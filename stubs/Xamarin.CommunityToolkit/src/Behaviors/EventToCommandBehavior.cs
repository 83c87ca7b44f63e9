// Stands in for Xamarin.CommunityToolkit.Behaviors.EventToCommandBehavior (package not served).
// Only the members the app uses: when the named event of the attached view fires, Command runs (if it can
// execute). The behavior takes the view's BindingContext, so Command can be bound to the view model.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    /// <summary>
    /// RegisterEvent runs on attach and on every EventName change. It first drops the earlier
    /// handler, then finds the event by reflection on the view's runtime type and hooks
    /// OnTriggerHandled as a delegate of that event's handler type.
    /// </summary>
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior),
                propertyChanged: (bindable, oldValue, newValue) => ((EventToCommandBehavior)bindable).RegisterEvent());

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        private static readonly MethodInfo HandlerMethod =
            typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnTriggerHandled));

        private VisualElement view;
        private EventInfo eventInfo;
        private Delegate eventHandler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            view = bindable;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
            BindingContext = bindable.BindingContext;
            RegisterEvent();
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            UnregisterEvent();
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            view = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnViewBindingContextChanged(object sender, EventArgs e) => BindingContext = view.BindingContext;

        private void RegisterEvent()
        {
            UnregisterEvent();
            if (view == null || string.IsNullOrEmpty(EventName))
            {
                return;
            }

            eventInfo = view.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{nameof(EventToCommandBehavior)}: couldn't resolve the event {EventName}", nameof(EventName));
            eventHandler = HandlerMethod.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(view, eventHandler);
        }

        private void UnregisterEvent()
        {
            if (eventInfo != null && eventHandler != null)
            {
                eventInfo.RemoveEventHandler(view, eventHandler);
            }

            eventInfo = null;
            eventHandler = null;
        }

        private void OnTriggerHandled(object sender, object eventArgs)
        {
            var command = Command;
            // This stub hands null to CanExecute and Execute, unlike the toolkit, which passes
            // CommandParameter or the event's arguments.
            if (command?.CanExecute(null) ?? false)
            {
                command.Execute(null);
            }
        }
    }
}
