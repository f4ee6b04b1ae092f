// Replacement for the Microsoft.Xaml.Behaviors.Wpf package (not served here): the attached
// collections that XAML fills, as in
// <b:Interaction.Behaviors><local:SomeBehavior /></b:Interaction.Behaviors> and
// <b:Interaction.Triggers><b:EventTrigger EventName="Loaded">...</b:EventTrigger></b:Interaction.Triggers>.
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public static class Interaction
    {
        // Registered under other names than "Behaviors" and "Triggers", so XAML always goes
        // through the getters below, which create the collection on first use.
        private static readonly DependencyProperty ShadowBehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        private static readonly DependencyProperty ShadowTriggersProperty = DependencyProperty.RegisterAttached(
            "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            if (obj.GetValue(ShadowBehaviorsProperty) is not BehaviorCollection behaviors)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(ShadowBehaviorsProperty, behaviors);
            }

            return behaviors;
        }

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            if (obj.GetValue(ShadowTriggersProperty) is not TriggerCollection triggers)
            {
                triggers = new TriggerCollection(obj);
                obj.SetValue(ShadowTriggersProperty, triggers);
            }

            return triggers;
        }
    }

    /// <summary>
    /// Attaches each behaviour to the owning element when it is added.
    /// </summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly DependencyObject _owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            _owner = owner;
            ((INotifyCollectionChanged) this).CollectionChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (Behavior behavior in e.NewItems ?? new Behavior[0])
            {
                behavior.Attach(_owner);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection(null);
        }
    }

    /// <summary>
    /// Attaches each trigger to the owning element when it is added.
    /// </summary>
    public sealed class TriggerCollection : FreezableCollection<EventTrigger>
    {
        private readonly DependencyObject _owner;

        internal TriggerCollection(DependencyObject owner)
        {
            _owner = owner;
            ((INotifyCollectionChanged) this).CollectionChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (EventTrigger trigger in e.NewItems ?? new EventTrigger[0])
            {
                trigger.Attach(_owner);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection(null);
        }
    }
}
