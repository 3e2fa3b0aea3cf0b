// Stand-in for the Emgu.CV.ML, Emgu.CV.XPhoto and Emgu.CV.ImgHash namespaces: the suite only names them in using
// directives and calls none of their members, so each holds one empty internal type that makes it exist.
namespace Emgu.CV.ML { internal static class NamespaceMarker { } }
namespace Emgu.CV.XPhoto { internal static class NamespaceMarker { } }
namespace Emgu.CV.ImgHash { internal static class NamespaceMarker { } }
