// Replacement for the Microsoft.Xaml.Behaviors.Wpf package (not served here): the behaviour base
// classes. A behaviour is a Freezable, so bindings on its dependency properties see the
// DataContext of the element it is attached to.
using System;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Untyped base, so one <see cref="BehaviorCollection"/> holds behaviours of any element type.
    /// </summary>
    public abstract class Behavior : Freezable
    {
        internal abstract void Attach(DependencyObject associatedObject);

        /// <summary>
        /// Behaviours are not cloned by EasyPDF; a clone is a fresh instance of the same type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return (Freezable) Activator.CreateInstance(GetType());
        }
    }

    /// <summary>
    /// Adds behaviour to an element of type <typeparamref name="T"/>; derived classes hook the
    /// element in <see cref="OnAttached"/>. Behaviours stay attached for the element's lifetime.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        /// <summary>
        /// The element the behaviour is attached to; null until it is attached.
        /// </summary>
        protected T AssociatedObject { get; private set; }

        protected virtual void OnAttached()
        {
        }

        internal override void Attach(DependencyObject associatedObject)
        {
            AssociatedObject = (T) associatedObject;
            OnAttached();
        }
    }
}
