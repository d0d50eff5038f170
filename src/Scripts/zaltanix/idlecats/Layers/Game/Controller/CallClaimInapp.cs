/*
 * Prepares the ClaimInapp user request: after Zenject fills the injected fields, OnInject adds the
 * session parameter and the command path.
 */
using zaltanix.coreserver.calls;
using Zenject;
using zaltanix.corebase;
using zaltanix.coreserver;
using Newtonsoft.Json;
using zaltanix.corebase.user;

namespace zaltanix.idlecats {
	public class CallClaimInapp : CallBase
	{
		[Inject] public CoreServerSettings serverSettings;
		[Inject(Id="localplayer")] public UserModel player;
		[Inject(Id="localplayer")] public IGameDynamicModel dynamicData;

		/// <summary>
		/// Setter only; each assignment adds an inApp parameter, and JsonIgnore hides it from
		/// Json.NET.
		/// </summary>
		[JsonIgnore]public string inApp { set { AddParameter ("inApp", value); }}
		public zaltanix.coreserver.calls.gachas.GachaPrizesModel[] prizes;
		
		
		[Inject]
		public void OnInject() {
			AddParameter("session", serverSettings.session);
			command = "/User/ClaimInapp";
		}
	}
}
