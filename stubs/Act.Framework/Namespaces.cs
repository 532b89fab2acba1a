// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
// Namespaces the callers import (using lines) but take no type from: each holds one internal marker so
// that the namespace exists and the using lines resolve.
namespace Act.Shared.Errors { internal static class NamespaceMarker { } }
namespace Act.Framework.ActImport { internal static class NamespaceMarker { } }
namespace Act.Framework.Administration { internal static class NamespaceMarker { } }
namespace Act.Framework.Attachments { internal static class NamespaceMarker { } }
namespace Act.Framework.Calendar { internal static class NamespaceMarker { } }
namespace Act.Framework.Common { internal static class NamespaceMarker { } }
namespace Act.Framework.Companies { internal static class NamespaceMarker { } }
namespace Act.Framework.Controls { internal static class NamespaceMarker { } }
namespace Act.Framework.Generic { internal static class NamespaceMarker { } }
namespace Act.Framework.Initialization { internal static class NamespaceMarker { } }
namespace Act.Framework.Jobs { internal static class NamespaceMarker { } }
namespace Act.Framework.LookUp { internal static class NamespaceMarker { } }
namespace Act.Framework.NoteHistory { internal static class NamespaceMarker { } }
namespace Act.Framework.Platform { internal static class NamespaceMarker { } }
namespace Act.Framework.ProductDefinitions { internal static class NamespaceMarker { } }
namespace Act.Framework.RTFTemplates { internal static class NamespaceMarker { } }
namespace Act.Framework.Sync { internal static class NamespaceMarker { } }
namespace Act.Framework.Tasks { internal static class NamespaceMarker { } }
