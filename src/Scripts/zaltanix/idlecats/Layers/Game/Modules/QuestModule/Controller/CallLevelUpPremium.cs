/*
 * Prepares the LevelUpPremium research request: the caller sets time and templateId, and OnInject
 * adds the session and the command path.
 */
using System;
using zaltanix.coreserver.calls;
using Zenject;
using zaltanix.corebase;
using zaltanix.coreserver;
using Newtonsoft.Json;
using zaltanix.corebase.user;

namespace zaltanix.idlecats {
	public class CallLevelUpPremium : CallBase
	{
		/// <summary>
		/// Write-only; the int is added as text, e.g. 60 becomes "60".
		/// </summary>
		[JsonIgnore]public int time { set { AddParameter ("time", System.Convert.ToString(value)); }}
		[JsonIgnore]public string templateId { set { AddParameter ("templateId", value); }}
		[Inject] public CoreServerSettings serverSettings;
		[Inject(Id="localplayer")] public UserModel player;
		[Inject(Id="localplayer")] public IGameDynamicModel dynamicData;

		[Inject]
		public void OnInject() {
			AddParameter("session", serverSettings.session);
			command = "/Research/LevelUpPremium";
		}
	}
}
