/*
 * A type-keyed publish and subscribe bus. Subscribe files a handler under the event type T, and
 * Publish calls, in subscription order, every handler filed under the event's exact runtime type,
 * so subscribers of a base type don't receive it.
 */
using System;
using System.Collections.Generic;

namespace Zaltanix.Messaging {
public interface IMessageBusEvent {
}

public interface IMessageBusGlobalSubscriber {
	void Subscribe<T>(Action<IMessageBusEvent> handler) where T : IMessageBusEvent;
}

public class MessageBus : IMessageBusGlobalSubscriber {
	private Dictionary<Type, List<Action<IMessageBusEvent>>> _handlers = new Dictionary<Type, List<Action<IMessageBusEvent>>>();

	public void Subscribe<T>(Action<IMessageBusEvent> handler) where T : IMessageBusEvent {
		if(!_handlers.ContainsKey(typeof(T))) {
			_handlers.Add(typeof(T), new List<Action<IMessageBusEvent>>());
		}
		_handlers[typeof(T)].Add(handler);
	}

	public void Publish(IMessageBusEvent eventData) {
		List<Action<IMessageBusEvent>> handlers;
		if(_handlers.TryGetValue(eventData.GetType(), out handlers)) {
			// Loops over a copy, so a handler that subscribes during Publish doesn't break the
			// loop; the new handler is called from the next Publish on.
			foreach(Action<IMessageBusEvent> handler in handlers.ToArray()) {
				handler(eventData);
			}
		}
	}
} }
