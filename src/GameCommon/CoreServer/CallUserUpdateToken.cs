/*
 * Builds the /User/UpdateToken call: the language and token setters add form parameters, and the
 * [Inject] method adds the session once injection has filled serverSettings.
 */
using Zenject;
using Newtonsoft.Json;

namespace zaltanix.coreserver.calls.user {
public class CallUserUpdateToken : CallBase {
	[Inject] public CoreServerSettings serverSettings;
	[JsonIgnore] public string language { set { AddParameter("language", value); }}
	[JsonIgnore] public string token { set { AddParameter("token", value); }}

	[Inject]
	public void OnInject() {
		AddParameter("session", serverSettings.session);
		command = "/User/UpdateToken";
	}
} }
