// Stands in for GalaSoft.MvvmLight.Helpers.WeakAction and WeakAction<T> of MVVM Light (MvvmLightLibs), which no
// registry here serves: what the Messenger keeps of a registered action. As in MVVM Light, it holds the recipient and
// the action's target weakly, so a registration does not keep a view model alive; once either is collected the
// action is no longer run.
using System;
using System.Reflection;

namespace GalaSoft.MvvmLight.Helpers
{
    public class WeakAction
    {
        private readonly WeakReference _recipient;

        protected WeakAction(object recipient, Delegate action)
        {
            _recipient = new WeakReference(recipient);
            if (action.Target != null)
            {
                ActionTarget = new WeakReference(action.Target);
                Method = action.GetMethodInfo();
            }
        }

        protected WeakReference ActionTarget { get; }

        protected MethodInfo Method { get; }

        public bool IsAlive
        {
            get { return _recipient.IsAlive && (ActionTarget == null || ActionTarget.IsAlive); }
        }
    }

    public class WeakAction<T> : WeakAction
    {
        private readonly Action<T> _staticAction;

        public WeakAction(object recipient, Action<T> action) : base(recipient, action)
        {
            if (action.Target == null)
            {
                _staticAction = action;
            }
        }

        public void Execute(T parameter)
        {
            if (_staticAction != null)
            {
                _staticAction(parameter);
                return;
            }

            object target = ActionTarget.Target;
            if (target != null)
            {
                ((Action<T>)Method.CreateDelegate(typeof(Action<T>), target))(parameter);
            }
        }
    }
}
