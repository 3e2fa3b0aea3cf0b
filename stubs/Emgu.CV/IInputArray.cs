// Stand-in for Emgu.CV's array interfaces (IInputArray, IOutputArray, IInputOutputArray, IInputArrayOfArrays,
// IOutputArrayOfArrays): markers on the wrappers that CvInvoke accepts; the work goes through Arr.
using System;

namespace Emgu.CV
{
    public interface IInputArray : IDisposable { }
    public interface IOutputArray : IInputArray { }
    public interface IInputOutputArray : IOutputArray { }
    public interface IInputArrayOfArrays : IInputArray { }
    public interface IOutputArrayOfArrays : IOutputArray { }
}
