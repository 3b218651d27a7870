// Stand-in for the Expression Blend SDK's System.Windows.Interactivity, which no package registry serves.
// It holds only what CustomBehaviorsLibrary and its example call: Behavior<T> and Interaction.Behaviors.
// On Windows the Blend SDK's own assembly can take its place.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// The part of a behavior that does not depend on T, so that one collection can hold behaviors
    /// of any element type.
    /// </summary>
    public abstract class Behavior : DependencyObject
    {
        protected DependencyObject AssociatedObject { get; private set; }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        public void Attach(DependencyObject dependencyObject)
        {
            this.AssociatedObject = dependencyObject;
            this.OnAttached();
        }

        public void Detach()
        {
            this.OnDetaching();
            this.AssociatedObject = null;
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }

    /// <summary>
    /// The behaviors of one element: each one added is attached to that element, and each one
    /// removed is detached from it.
    /// </summary>
    public sealed class BehaviorCollection : Collection<Behavior>
    {
        private DependencyObject m_Owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            m_Owner = owner;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.Attach(m_Owner);
        }

        protected override void SetItem(int index, Behavior item)
        {
            this[index].Detach();
            base.SetItem(index, item);
            item.Attach(m_Owner);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (Behavior _Behavior in this)
            {
                _Behavior.Detach();
            }
            base.ClearItems();
        }
    }

    public static class Interaction
    {
        // Registered under another name than "Behaviors", so that XAML's <i:Interaction.Behaviors>
        // goes through GetBehaviors, which creates the collection, instead of reading the property's
        // value, which is null until then.
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction),
            new FrameworkPropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            BehaviorCollection _Behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (_Behaviors == null)
            {
                _Behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, _Behaviors);
            }
            return _Behaviors;
        }
    }
}
