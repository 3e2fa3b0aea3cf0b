using System;
using FlyCapture2Managed;
using Xunit;

namespace FlyCapture2.Tests
{
    public class WrapperTests
    {
        private static double Seconds(TimeStamp t)
        {
            return t.cycleSeconds + (t.cycleCount + t.cycleOffset / 3072.0) / 8000.0;
        }

        [Fact]
        public void CameraDeliversFramesOfTheConfiguredSizeUntilStopped()
        {
            SimulatedBus.Use();
            using (ManagedBusManager bus = new ManagedBusManager())
            using (ManagedCamera camera = new ManagedCamera())
            {
                camera.Connect(bus.GetCameraFromIndex(0));
                Assert.Equal("Grasshopper3 GS3-U3-23S6M", camera.GetCameraInfo().modelName);

                CameraProperty frameRate = camera.GetProperty(PropertyType.FrameRate);
                frameRate.absValue = 100f;
                camera.SetProperty(frameRate);
                Assert.Equal(100f, camera.GetProperty(PropertyType.FrameRate).absValue);

                Format7ImageSettings settings = new Format7ImageSettings { mode = Mode.Mode7, offsetY = 60, width = 640, height = 480, pixelFormat = PixelFormat.PixelFormatRaw12 };
                bool supported = false;
                Format7PacketInfo packetInfo = camera.ValidateFormat7Settings(settings, ref supported);
                Assert.True(supported);
                camera.SetFormat7Configuration(settings, packetInfo.recommendedBytesPerPacket);

                FC2Config config = camera.GetConfiguration();
                config.grabMode = GrabMode.BufferFrames;
                camera.SetConfiguration(config);

                ManagedImage image = new ManagedImage();
                camera.StartCapture();
                camera.RetrieveBuffer(image);
                double first = Seconds(image.timeStamp);
                camera.RetrieveBuffer(image);
                Assert.Equal(640u, image.cols);
                Assert.Equal(480u, image.rows);
                Assert.Equal(640u * 480u * 3 / 2, image.receivedDataSize);
                Assert.Equal(0.01, Seconds(image.timeStamp) - first, 3);

                camera.StopCapture();
                FC2Exception stopped = Assert.Throws<FC2Exception>(() => camera.RetrieveBuffer(image));
                Assert.Equal(ErrorType.IsochNotStarted, stopped.Type);
                image.Dispose();
            }
        }
    }
}
