/*
 * Registers this device for push messages and reports the resulting token to the game server. On
 * injection it listens for a login event and for explicit token requests. A login triggers a new
 * request only when three things hold: no token is stored, the stored version differs from the app
 * version, and the main tutorial progress equals 100000. A request records the app version, hooks
 * the registration callbacks and calls register with the sender id. A successful registration
 * starts a coroutine that sends the token and system language, then stores the token on success or
 * deletes it on failure.
 */
using System.Collections;
using Zaltanix.Kernel;
using zaltanix.kernel;
using zaltanix.coreserver.calls.user;
using zaltanix.coreserver.calls;
using zaltanix.game.remotepush;
using UnityEngine;
using Zenject;
using Prime31;
using zaltanix.corebase;
using Zaltanix.Messaging;

namespace zaltanix.idlecats {
public class IdleCatsPushTokenRequestService : MonoBehaviour {
    [Inject]
    private IMessageBusGlobalSubscriber _messageBus;
    [Inject]
    private CallFactory _callCreator;
    [Inject]
    private GameSettings _gameSettings;
    [Inject]
    private GameDynamicModel _gameDynamicModel;

    [Inject]
    private void OnInject() {
        // A login goes through the version check first, while an EventRequestToken goes straight
        // to registration.
        _messageBus.Subscribe<LoginOkEvent>(RequestIfChangedVersionRequestToken);
        _messageBus.Subscribe<EventRequestToken>(RequestPermission);
    }

    private string LAST_TOKEN_KEY = "last_token";
    private string LAST_TOKEN_VERSION = "last_token_version";

    public void RequestIfChangedVersionRequestToken(IMessageBusEvent eventData) {
        Debug.Log("#push# Test if is neccesary claim token at login...");
        var lastToken = PlayerPrefs.GetString(LAST_TOKEN_KEY, string.Empty);
        // Defaulting to the current version means that on a device where no version was ever
        // saved, both values compare equal and the check fails, so a re-request needs an earlier
        // RequestPermission that saved an older version.
        var lastTokenVersion = PlayerPrefs.GetFloat(LAST_TOKEN_VERSION, _gameSettings.APP_VERSION);
        if(lastToken == string.Empty && lastTokenVersion != _gameSettings.APP_VERSION
            && _gameDynamicModel.GetProgressLevel("tutorial_Main") == 100000) {
            Debug.Log("#push# Not token but already demanded, demanding again...");
            RequestPermission(new EventRequestToken());
        } else {
            Debug.Log("#push# Token not demanded");
        }
    }

    IEnumerator SendTokenToServer(string token) {
        var call = _callCreator.Create<CallUserUpdateToken>();
        call.language = Application.systemLanguage.ToString();
        call.token = token;
        // On failure the stored token is cleared, so a login after the next version change can
        // trigger another request.
        call.Call(
            (CallObject) => {
                PlayerPrefs.SetString(LAST_TOKEN_KEY, token);
            },
            (CallObject) => {
                PlayerPrefs.DeleteKey(LAST_TOKEN_KEY);
            }
        );
        yield return null;
    }

    void RequestPermission(IMessageBusEvent eventData)
    {
        Debug.Log("#push# Requesting token...");
        // Saving the version before registering makes later logins on this same version skip the
        // re-request, even if registration then fails.
        PlayerPrefs.SetFloat(LAST_TOKEN_VERSION, _gameSettings.APP_VERSION);
        // The registration id is passed through unchanged as the token sent to the server.
        GoogleCloudMessagingManager.registrationSucceededEvent += (regId) => {
            Debug.Log("TOKEN SENDTOKENTOSERVER");
            StartCoroutine(SendTokenToServer(regId));
            Debug.Log("TOKEN RECEIVED");
        };
        GoogleCloudMessagingManager.registrationFailedEvent += (regId) => {
            Debug.Log("TOKEN FAIL");
        };
        Debug.Log("TOKEN PREREGISTER");
        GoogleCloudMessaging.register(_gameSettings.GOOGLE_SENDER_ID);
        Debug.Log("TOKEN POSTREGISTER");
    }
}}
