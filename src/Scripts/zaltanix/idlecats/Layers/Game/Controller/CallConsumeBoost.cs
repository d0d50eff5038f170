/*
 * Prepares the ConsumeBoost user request: the caller assigns boostId, and OnInject adds the
 * session and sets the command path.
 */
using zaltanix.coreserver.calls;
using Zenject;
using zaltanix.corebase;
using zaltanix.coreserver;
using Newtonsoft.Json;
using zaltanix.corebase.user;

namespace zaltanix.idlecats {
	public class CallConsumeBoost : CallBase
	{
		/// <summary>
		/// Write-only; setting it adds a boostId parameter instead of a serialized field.
		/// </summary>
		[JsonIgnore]public string boostId { set { AddParameter ("boostId", value); }}

		[Inject] public CoreServerSettings serverSettings;
		[Inject(Id="localplayer")] public UserModel player;
		[Inject(Id="localplayer")] public IGameDynamicModel dynamicData;

		[Inject]
		public void OnInject() {
			AddParameter("session", serverSettings.session);
			command = "/User/ConsumeBoost";
		}
	}
}
