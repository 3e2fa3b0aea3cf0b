// The namespaces below are named only by `using` lines in 018, 023 and 026; none of their types is
// used. A namespace exists only through a type, so each holds one empty placeholder.

namespace QUAVIREX.Common.UI.Controls { internal static class NamespacePlaceholder { } }
namespace QUAVIREX.Common.UI.ControlsDevX { internal static class NamespacePlaceholder { } }
namespace QUAVIREX.Common.UI.ControlsWinTouch { internal static class NamespacePlaceholder { } }
namespace QUAVIREX.Common.UI.Events { internal static class NamespacePlaceholder { } }
namespace QUAVIREX.Common.UI.FileOps { internal static class NamespacePlaceholder { } }
namespace QUAVIREX.Common.UI.QuickProperties { internal static class NamespacePlaceholder { } }
namespace QUAVIREX.Common.UI.ToastMessage { internal static class NamespacePlaceholder { } }
namespace QUAVIREX.Common.UI.ToastMessage.Interfaces { internal static class NamespacePlaceholder { } }
namespace QUAVIREX.Common.UI.TriggerModes { internal static class NamespacePlaceholder { } }
namespace QUAVIREX.Common.UI.WinForms { internal static class NamespacePlaceholder { } }
