/*
 * Prepares the DroneClaim user request, sending only the session parameter that OnInject adds once
 * injection completes.
 */
using zaltanix.coreserver.calls;
using Zenject;
using zaltanix.corebase;
using zaltanix.coreserver;
using zaltanix.corebase.user;

namespace zaltanix.idlecats {
	public class CallDroneClaim: CallBase
	{
		[Inject] public CoreServerSettings serverSettings;
		[Inject(Id="localplayer")] public UserModel player;

		[Inject]
		public void OnInject() {
			AddParameter("session", serverSettings.session);
			command = "/User/DroneClaim";
		}
	}
}
