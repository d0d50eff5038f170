/*
 * Prepares the SaveData user request; the caller sets dataTime, dataName and body, each becoming a
 * string parameter beside the session.
 */
using System;
using zaltanix.coreserver.calls;
using Zenject;
using zaltanix.coreserver;
using Newtonsoft.Json;

namespace zaltanix.idlecats {
	public class CallSaveData : CallBase
	{
		/// <summary>
		/// The int is turned to text before it is added, e.g. 1234 becomes "1234".
		/// </summary>
		[JsonIgnore] public int dataTime { set { AddParameter ("data_time", System.Convert.ToString(value)); }}
		[JsonIgnore] public string dataName { set { AddParameter ("data_name", value); }}
		[JsonIgnore] public string body { set { AddParameter ("body", value); }}
		[Inject] public CoreServerSettings serverSettings;

		[Inject]
		public void OnInject() {
			AddParameter("session", serverSettings.session);
			command = "/User/SaveData";
		}
	}
}
