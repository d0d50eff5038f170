/*
 * A gacha prize as an id string paired with an amount.
 */
namespace zaltanix.coreserver.calls.gachas {
public class GachaPrizesModel {
	public string id;
	public int amount;
} }
