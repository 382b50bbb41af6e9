// Namespaces of this assembly that the parts import (using directives) without calling a type from
// them; each holds a marker so that the import resolves.
namespace ZenbeFen.DtmManager.View.UserControls { internal static class NamespaceMarker { } }
