/*
 * Gives callers one acquisition interface over two device classes, DT9837A and NI923X. The
 * constructor creates only the device matching the chosen enum value, and every method checks _daq
 * and forwards its arguments to that device, returning its result unchanged. Initialization,
 * delegate setup, configuration, acquisition, data retrieval, tach count and output test all pass
 * through this same check, so callers never reference a device class directly.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace RecordingViewer.ModalRevised
{
    internal class DaqHardware
    {
        public enum AcqMessage
        {
            Started,
            Triggered,
            Completed,
        }

        public enum DaqHW
        {
            DT_9837A,
            NI_923X
        }

        /// <summary>
        /// Must keep its constructor value. Only the matching device object exists, so reassigning
        /// this field would route calls to a null reference.
        /// </summary>
        public DaqHW _daq;

        NI923X nI923X;
        DT9837A dT9837A;

        /// <summary>
        /// Any value other than DT_9837A, including an undefined cast integer, selects the NI923X
        /// device.
        /// </summary>
        public DaqHardware(DaqHW daqHW)
        {
            _daq = daqHW;
            if (_daq == DaqHW.DT_9837A)
            {
                dT9837A = new DT9837A();
            }
            else
            {
                nI923X = new NI923X();
            }
        }

        public bool Init()
        {
            if (_daq == DaqHW.DT_9837A)
            {
                return dT9837A.Init();
            }
            return nI923X.Init();
        }

        public void SetDelegates(ModalAcquisitionStateDelegate masd)
        {
            if (_daq == DaqHW.DT_9837A)
            {
                dT9837A.SetDelegates(masd);
            }
            else
            {
                nI923X.SetDelegates(masd);
            }
        }

        /// <summary>
        /// All seven acquisition parameters pass through unchanged; the returned bool is the
        /// device's own result.
        /// </summary>
        public bool Configure(double sampleRate,double frameRate, int samples, double triggerLevel, double pretriggerPct, double hammerScale, double accelScale)
        {
            if (_daq == DaqHW.DT_9837A)
            {
                return dT9837A.Configure(sampleRate, frameRate, samples, triggerLevel, pretriggerPct, hammerScale, accelScale);
            }
            return nI923X.Configure(sampleRate, frameRate, samples, triggerLevel, pretriggerPct, hammerScale, accelScale);
        }


        /// <summary>
        /// The BackgroundWorker is handed straight to the device, which decides how to use it.
        /// </summary>
        public void AcquireData(BackgroundWorker bw)
        {
            if (_daq == DaqHW.DT_9837A)
            {
                dT9837A.AcquireData(bw);
            }
            else
            {
                nI923X.AcquireData(bw);
            }
        }

        /// <summary>
        /// Returns the device's channel arrays as given, with no copying or checks at this level.
        /// </summary>
        public List<double[]> GetData()
        {
            if (_daq == DaqHW.DT_9837A)
            {
                return dT9837A.GetData();
            }
            return nI923X.GetData();
        }

        public uint GetTachCount()
        {
            if (_daq == DaqHW.DT_9837A)
            {
                return dT9837A.GetTachCount();
            }
            return nI923X.GetTachCount();
        }

        public void StartOutputTest()
        {
            if (_daq == DaqHW.DT_9837A)
            {
                dT9837A.StartOutputTest();
            }
            else
            {
                nI923X.StartOutputTest();
            }
        }
    }
}
