/*
 * The base url that calls put before their command, plus the session.
 */
namespace zaltanix.coreserver {
[System.Serializable]
public class CoreServerSettings {
	public string url;
	public string session;
} }
