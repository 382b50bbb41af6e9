// Namespaces that 016's files import without calling a type from them; each holds a marker so that the import
// resolves.
namespace ZenbeFen.FdiDtm.Common.HostFramework { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.Common.HostFramework.Services { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.Modularity.Api.Commands { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.Modularity.Api.ViewModels { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.FunctionManagement.FunctionResources { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.FunctionManagement.Messages.StatusBarManagement { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.FunctionManagement.Messages.DialogueRequest.EmbeddedWindowManagement { internal static class NamespaceMarker { } }
namespace Fdi.Infrastructure.Diagnostics.Extensions { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.UserInterface.Controls { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.UserInterface.Views { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.UserInterface.Shell { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.UserInterface.TestEnvironment { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.UserInterface.Messages.EmbeddedWindowManagement { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.UserInterface.Functions { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.UserInterface.Ui { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.Data.Utils { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.Common.Services { internal static class NamespaceMarker { } }
namespace ZenbeFen.FdiDtm.DataLayer { internal static class NamespaceMarker { } }
namespace Fdi.Ui.View.MenuElements { internal static class NamespaceMarker { } }
