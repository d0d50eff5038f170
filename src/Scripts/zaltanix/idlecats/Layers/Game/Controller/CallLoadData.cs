/*
 * Prepares the LoadData user request for one named data entry, sending the session and data_name
 * parameters.
 */
using zaltanix.coreserver.calls;
using Zenject;
using zaltanix.coreserver;
using Newtonsoft.Json;

namespace zaltanix.idlecats {
	public class CallLoadData : CallBase
	{
		[JsonIgnore]
		public string dataName { set { AddParameter ("data_name", value); }}
		[Inject] public CoreServerSettings serverSettings;
		/// <summary>
		/// Unlike dataName, left visible to Json.NET.
		/// </summary>
		public string body;

		[Inject]
		public void OnInject() {
			AddParameter("session", serverSettings.session);
			command = "/User/LoadData";
		}
	}
}
