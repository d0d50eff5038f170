// Stand-in for the Prime31 Google Cloud Messaging plug-in (not the real plug-in):
// register hands out a fresh registration id through the manager's events.
using System;

namespace Prime31
{
    public static class GoogleCloudMessagingManager
    {
        public static event Action<string> registrationSucceededEvent;
        public static event Action<string> registrationFailedEvent;

        internal static void RaiseSucceeded(string id) { registrationSucceededEvent?.Invoke(id); }
        internal static void RaiseFailed(string error) { registrationFailedEvent?.Invoke(error); }

        public static void Reset()
        {
            registrationSucceededEvent = null;
            registrationFailedEvent = null;
        }
    }

    public static class GoogleCloudMessaging
    {
        public static void register(string senderId)
        {
            if (string.IsNullOrEmpty(senderId)) GoogleCloudMessagingManager.RaiseFailed("registration failed: no sender id");
            else GoogleCloudMessagingManager.RaiseSucceeded(Guid.NewGuid().ToString("N"));
        }
    }
}
