/*
 * Gives models an integer id, which FarmModel takes from its saved state.
 */
namespace Zaltanix.Core.Mechanics {
public interface IModelType {
	int id { get; }
} }
