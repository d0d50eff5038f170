/*
 * Prepares the DroneKill user request with only the session parameter.
 */
using zaltanix.coreserver.calls;
using Zenject;
using zaltanix.corebase;
using zaltanix.coreserver;

namespace zaltanix.idlecats {
	public class CallDroneKill : CallBase
	{
		[Inject] public CoreServerSettings serverSettings;
		/// <summary>
		/// Plain field left visible to Json.NET.
		/// </summary>
		public int prizeGems;

		[Inject]
		public void OnInject() {
			AddParameter("session", serverSettings.session);
			command = "/User/DroneKill";
		}
	}
}
