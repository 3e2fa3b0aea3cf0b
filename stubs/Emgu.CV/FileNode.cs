// Stand-in for Emgu.CV.FileNode: one node of an OpenCV storage file (OpenCvSharp FileNode).
using Emgu.Util;

namespace Emgu.CV
{
    public class FileNode : UnmanagedObject
    {
        private readonly OpenCvSharp.FileNode _node;

        internal FileNode(OpenCvSharp.FileNode node) { _node = node; }

        /// <summary>Reads the node's matrix into mat; a missing node gives defaultMat (or leaves mat empty).</summary>
        public void ReadMat(Mat mat, Mat defaultMat = null)
        {
            using (var m = _node?.ReadMat())
            {
                if (m != null && !m.Empty()) m.CopyTo(mat.M);
                else defaultMat?.M.CopyTo(mat.M);
            }
        }

        protected override void DisposeObject() => _node?.Dispose();
    }
}
