// The namespaces below are named only by `using` lines (026 MotionMapCalculator_Uncal,
// SegmentedObjectManager; 018 DiskSpaceManager);
// none of their types is used. A namespace exists only through a type, so each holds one empty
// placeholder.

namespace QUAVIREX.Shared.Controls.Frequency { internal static class NamespacePlaceholder { } }
namespace QUAVIREX.Shared.Controls.MyGR { internal static class NamespacePlaceholder { } }
namespace QUAVIREX.Shared.Controls.QuickProperties { internal static class NamespacePlaceholder { } }
namespace QUAVIREX.Shared.Controls.RegionGrid { internal static class NamespacePlaceholder { } }
namespace QUAVIREX.Shared.Controls.Utilities { internal static class NamespacePlaceholder { } }
