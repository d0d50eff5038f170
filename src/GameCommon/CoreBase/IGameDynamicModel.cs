/*
 * A marker interface with no members, implemented by GameDynamicModel.
 */
namespace zaltanix.corebase {
public interface IGameDynamicModel {
} }
