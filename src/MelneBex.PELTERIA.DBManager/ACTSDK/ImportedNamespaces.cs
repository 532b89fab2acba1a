// Namespaces the ACT! gateway imports (using lines in ACTSDKGateway.OpportunityProducts.cs)
// but takes no type from: each holds one internal marker so that the namespace exists and the using lines resolve.
namespace MelneBex.PELTERIA.Shared.Enums { internal static class NamespaceMarker { } }
namespace MelneBex.PELTERIA.Shared.Interfaces { internal static class NamespaceMarker { } }
namespace MelneBex.PELTERIA.Shared.Extensions { internal static class NamespaceMarker { } }
namespace MelneBex.PELTERIA.DBManager.DisUtils { internal static class NamespaceMarker { } }
