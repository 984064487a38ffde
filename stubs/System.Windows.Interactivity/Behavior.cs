// Stands in for System.Windows.Interactivity.Behavior<T> of Blend's interactivity library (System.Windows.Interactivity),
// which no registry here serves: what RentaRa's behaviours (src/Common/Behaviors) use. Attach hands the behaviour the
// element it works on and runs OnAttached; Detach runs OnDetaching and lets the element go.

namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (!(dependencyObject is T associatedObject))
            {
                throw new InvalidOperationException("A " + GetType().Name + " can only be attached to a " + typeof(T).Name + ".");
            }

            AssociatedObject = associatedObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
