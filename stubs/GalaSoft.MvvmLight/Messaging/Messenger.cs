// Stands in for GalaSoft.MvvmLight.Messaging.Messenger of MVVM Light (MvvmLightLibs), which no registry here serves:
// only the members RentaRa calls. A message sent with a token reaches the actions registered for that token and for
// exactly the message's type, in the order they were registered.
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Helpers;

namespace GalaSoft.MvvmLight.Messaging
{
    public class Messenger
    {
        private static readonly object CreationLock = new object();
        private static Messenger _defaultInstance;

        private readonly List<Registration> _registrations = new List<Registration>();

        public static Messenger Default
        {
            get
            {
                lock (CreationLock)
                {
                    return _defaultInstance ?? (_defaultInstance = new Messenger());
                }
            }
        }

        public void Register<TMessage>(object recipient, object token, Action<TMessage> action)
        {
            lock (_registrations)
            {
                // Dead registrations are pruned at every Register here; MVVM Light instead
                // schedules its cleanup for when the WPF dispatcher is idle.
                _registrations.RemoveAll(r => !r.Action.IsAlive);
                _registrations.Add(new Registration(token, new WeakAction<TMessage>(recipient, action)));
            }
        }

        public void Send<TMessage>(TMessage message, object token)
        {
            List<WeakAction<TMessage>> receivers;
            lock (_registrations)
            {
                receivers = _registrations.Where(r => r.Action.IsAlive && Equals(r.Token, token)).Select(r => r.Action).OfType<WeakAction<TMessage>>().ToList();
            }

            foreach (WeakAction<TMessage> action in receivers)
            {
                action.Execute(message);
            }
        }

        private class Registration
        {
            public Registration(object token, WeakAction action)
            {
                Token = token;
                Action = action;
            }

            public object Token { get; }

            public WeakAction Action { get; }
        }
    }
}
