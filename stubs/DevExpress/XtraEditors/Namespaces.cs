// Stand-in for DevExpress namespaces that callers name in usings but use nothing from (XtraPrinting,
// XtraPrinting.Drawing, XtraGrid.Editors): one internal anchor type each, so the usings resolve.
namespace DevExpress.XtraPrinting { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraPrinting.Drawing { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraGrid.Editors { internal static class NamespaceAnchor { } }
