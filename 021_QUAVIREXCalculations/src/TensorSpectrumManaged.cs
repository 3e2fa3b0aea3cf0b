using System;
using System.Runtime.InteropServices;

namespace QUAVIREX.Calculations
{
    /// <summary>
    /// A managed wrapper around the C++ tensor spectrum native library
    /// </summary>
    public class TensorSpectrumManaged
    {
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe IntPtr tensorSpectrumConstructor(float* dispX, float* dispY, uint N);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void tensorSpectrumDestructor(IntPtr pObj);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe int tensorSpectrumCalculate(IntPtr pObj, uint measType, uint direction, float* spectrum);

        /// <summary>
        /// What Measurement you want to calculate
        /// </summary>
        public enum Measurement
        {
            /// <summary>
            /// The disp
            /// </summary>
            Displacement,
            /// <summary>
            /// The vel
            /// </summary>
            Velocity,
            /// <summary>
            /// The invalid measurement
            /// </summary>
            InvalidMeasurement = -1
        };

        /// <summary>
        /// Direction
        /// </summary>
        public enum Direction
        {
            /// <summary>
            /// The vector
            /// </summary>
            Vector,
            /// <summary>
            /// The x
            /// </summary>
            X,
            /// <summary>
            /// The y
            /// </summary>
            Y,
            /// <summary>
            /// The invalid direction
            /// </summary>
            InvalidDirection = -1
        };

        IntPtr _unmanagedInstance;
        uint _N;
        uint _Ns;

        /// <summary>
        /// Initializes a new instance of the <see cref="TensorSpectrumManaged" /> class.
        /// </summary>
        /// <param name="dispX">The displacement x.</param>
        /// <param name="dispY">The displacement Y.</param>
        public TensorSpectrumManaged(float[] dispX, float[] dispY)
        {
            _N = (uint)dispX.Length;
            _Ns = (uint)(Math.Floor((_N / 2.0)) + 1);
            unsafe
            {
                fixed (float* xPin = dispX)
                fixed (float* yPin = dispY)
                    _unmanagedInstance = tensorSpectrumConstructor(xPin, yPin, (uint)dispX.Length);
            }
        }

        /// <summary>
        /// Performs the tensor spectrum calculation.
        /// </summary>
        /// <param name="measType">Type of the meas.</param>
        /// <param name="direction">The direction.</param>
        /// <returns></returns>
        public float[] Calculate(Measurement measType, Direction direction)
        {
            float[] tensor = new float[_Ns];
            unsafe
            {
                fixed (float* tensorPin = tensor)
                {
                    if (_unmanagedInstance != IntPtr.Zero)
                    {
                        int errCode = tensorSpectrumCalculate(_unmanagedInstance, (uint)measType, (uint)direction, tensorPin);
                        if (errCode == 0)
                            return tensor;
                    }
                    else
                    {
                        return new float[0];
                    }

                }
            }

            return new float[0];
        }

        /// <summary>
        /// Deletes the unmanaged instances
        /// </summary>
        public void Dispose()
        {
            if (_unmanagedInstance != IntPtr.Zero)
                tensorSpectrumDestructor(_unmanagedInstance);
            _unmanagedInstance = IntPtr.Zero;
        }
    }
}
