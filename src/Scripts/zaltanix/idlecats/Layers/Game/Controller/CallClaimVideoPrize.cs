/*
 * Prepares the ClaimVideoPrize user request; its only parameter is the session.
 */
using zaltanix.coreserver.calls;
using Zenject;
using zaltanix.corebase.user;
using zaltanix.corebase;
using zaltanix.coreserver;

namespace zaltanix.idlecats {
	public class CallClaimVideoPrize : CallBase
	{
		[Inject] public CoreServerSettings serverSettings;
		[Inject(Id="localplayer")] public UserModel player;

		/// <summary>
		/// Zenject runs this after field injection, so serverSettings is already set when the
		/// session is read.
		/// </summary>
		[Inject]
		public void OnInject() {
			AddParameter("session", serverSettings.session);
			command = "/User/ClaimVideoPrize";
		}
	}
}
