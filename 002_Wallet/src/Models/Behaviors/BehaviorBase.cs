/*
 * Generic base for Xamarin.Forms behaviors that keeps the view it is attached to and copies that
 * view's BindingContext onto the behavior, so bindings declared on the behavior resolve against
 * the same data as the view. Attaching stores the view, copies a non-null context and subscribes
 * to BindingContextChanged. Detaching unsubscribes and clears the stored view.
 */
using System;
using Xamarin.Forms;

namespace Wallet.Models.Behaviors
{
    //inherit from this class instead of Behavior<View> to fix
//BindingContext inheritance (otherwise BindingContext remains NULL)
//see http://forums.xamarin.com/discussion/17979/behaviors-for-easy-reuse-getting-datacontext-when-used-as-static-resource
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;

            // A null context is not copied at attach time, so the behavior keeps its own context
            // until the view raises BindingContextChanged.
            if (bindable.BindingContext != null)
                BindingContext = bindable.BindingContext;

            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnBindingContextChanged;

            AssociatedObject = null;
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
