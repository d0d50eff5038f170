/*
 * Serializable holder of the APP_VERSION and GOOGLE_SENDER_ID values.
 */
namespace Zaltanix.Kernel {
[System.Serializable]
public class GameSettings {
	public float APP_VERSION;
	public string GOOGLE_SENDER_ID;
} }
