// Replacement for the Microsoft.Xaml.Behaviors.Wpf package (not served here): the event trigger,
// which runs its actions whenever the named event of its element is raised.
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Listens to the CLR or routed event <see cref="EventName"/> of the element it is attached to.
    /// Usage: <c>&lt;b:EventTrigger EventName="Loaded"&gt;&lt;b:InvokeCommandAction Command="{Binding X}" /&gt;&lt;/b:EventTrigger&gt;</c>.
    /// </summary>
    [ContentProperty("Actions")]
    public sealed class EventTrigger : Freezable
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(Actions), typeof(FreezableCollection<InvokeCommandAction>), typeof(EventTrigger), new PropertyMetadata(null));

        public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

        /// <summary>
        /// The actions live in a dependency property, so they share the trigger's inheritance
        /// context and their bindings see the element's DataContext.
        /// </summary>
        public EventTrigger()
        {
            SetValue(ActionsPropertyKey, new FreezableCollection<InvokeCommandAction>());
        }

        /// <summary>
        /// Name of the element's event, e.g. "Loaded" or "MouseDoubleClick"; read when the trigger
        /// is attached.
        /// </summary>
        public string EventName { get; set; }

        public FreezableCollection<InvokeCommandAction> Actions => (FreezableCollection<InvokeCommandAction>) GetValue(ActionsProperty);

        /// <summary>
        /// Subscribes to the event through reflection. The handler takes (object, EventArgs), which
        /// fits every event whose arguments are a class (all routed events and EventHandler ones).
        /// </summary>
        internal void Attach(DependencyObject associatedObject)
        {
            var eventInfo = associatedObject.GetType().GetEvent(EventName)
                ?? throw new ArgumentException($"{associatedObject.GetType().Name} has no event named '{EventName}'.");
            var handler = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);
            eventInfo.AddEventHandler(associatedObject, Delegate.CreateDelegate(eventInfo.EventHandlerType, this, handler));
        }

        private void OnEvent(object sender, EventArgs e)
        {
            foreach (var action in Actions)
            {
                action.Invoke();
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new EventTrigger();
        }
    }
}
