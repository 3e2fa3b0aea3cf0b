/*
 * Declares three exception types that carry no message or data, so callers can tell the failures
 * apart only by the type they catch.
 */
using System;

namespace ModalAnalysis.CameraSupport
{
    public class NoCameraException : Exception
    {
        public NoCameraException()
        {
        }
    }

    public class CameraDisconnectedException : Exception
    {
        public CameraDisconnectedException()
        {
        }
    }

    public class UnsupportedCameraException : Exception
    {
        public UnsupportedCameraException()
        {
        }
    }

}
