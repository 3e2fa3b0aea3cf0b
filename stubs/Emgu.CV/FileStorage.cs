// Stand-in for Emgu.CV.FileStorage: reading OpenCV's XML/YAML storage files (OpenCvSharp FileStorage).
using Emgu.Util;

namespace Emgu.CV
{
    public class FileStorage : UnmanagedObject
    {
        public enum Mode { Read = 0, Write = 1, Append = 2, Memory = 4 }

        private readonly OpenCvSharp.FileStorage _fs;

        public FileStorage(string source, Mode flags, string encoding = null)
        {
            _fs = new OpenCvSharp.FileStorage(source, (OpenCvSharp.FileStorage.Modes)flags, encoding);
        }

        public FileNode GetNode(string nodeName) => new FileNode(_fs[nodeName]);

        protected override void DisposeObject() => _fs.Dispose();
    }
}
