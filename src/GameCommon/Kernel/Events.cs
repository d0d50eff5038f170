/*
 * Two events without members, published on the message bus and matched there by their runtime
 * type.
 */
using Zaltanix.Messaging;

namespace zaltanix.kernel {
public class LoginOkEvent : IMessageBusEvent {
} }

namespace zaltanix.game.remotepush {
public class EventRequestToken : IMessageBusEvent {
} }
