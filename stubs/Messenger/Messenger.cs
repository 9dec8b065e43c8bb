// Stand-in for the outside Messenger library: a small in-process messenger that delivers each
// message to the actions registered for its type and token.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Messenger
{
    public class MessageBase
    {
    }

    /// <summary>
    /// Carries one log text from LoggerService to its receivers.
    /// </summary>
    public class LoggerMessage : MessageBase
    {
        public LoggerMessage(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public interface IMessenger
    {
        void Send<TMessage>(TMessage message, object token);
        void Register<TMessage>(object recipient, object token, Action<TMessage> action);
    }

    public class Messenger : IMessenger
    {
        private readonly List<Tuple<Type, object, Delegate>> _registrations = new List<Tuple<Type, object, Delegate>>();

        public static Messenger Default { get; } = new Messenger();

        /// <summary>
        /// Drops every registration of the default messenger.
        /// </summary>
        public static void Reset()
        {
            lock (Default._registrations)
            {
                Default._registrations.Clear();
            }
        }

        public void Register<TMessage>(object recipient, object token, Action<TMessage> action)
        {
            lock (_registrations)
            {
                _registrations.Add(Tuple.Create(typeof(TMessage), token, (Delegate)action));
            }
        }

        public void Send<TMessage>(TMessage message, object token)
        {
            List<Action<TMessage>> actions;
            lock (_registrations)
            {
                actions = _registrations.Where(r => r.Item1 == typeof(TMessage) && Equals(r.Item2, token))
                    .Select(r => (Action<TMessage>)r.Item3).ToList();
            }
            foreach (var action in actions)
            {
                action(message);
            }
        }
    }
}
