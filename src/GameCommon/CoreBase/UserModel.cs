/*
 * An empty class in the user namespace, holding no data.
 */
namespace zaltanix.corebase.user {
public class UserModel {
} }
