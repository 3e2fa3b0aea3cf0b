/*
 * Provides one lazily created entry point that chooses which acquisition device backs a
 * modal-analysis project and forwards each acquisition call to that device. Init must run first.
 * It stores the project, probes the NI923X chassis, then tries the DT9837A, and records the result
 * in the project's DaqHwType. Later calls such as SetDelegates, Configure, AcquireData and GetData
 * branch on that stored type and route to the matching device object. Where a method has no branch
 * for the current type, it throws. IRIS_MA is both the result when no device initializes and the
 * result of the shaker fallback, and Dispose returns the instance to it.
 */
using QUAVIREX.Modal.Structs;
using LorraRex;
using System;
using System.Collections.Generic;

namespace ModalAnalysis.DaqSupport {
    public class DaqHardware {

        NI923X nI923X;
        DT9837A dT9837A;
        /// <summary>
        /// Shared instance, created on the first read of Instance and reused after that.
        /// </summary>
        static DaqHardware _instance;

        /// <summary>
        /// Set by Init. Until then DaqHwType reads as IRIS_MA and ignores any value written to it.
        /// </summary>
        ModalProjectStruct _project;
        QUAVIREX_log _logger;

        public static DaqHardware Instance {
            get {
                if (_instance == null) {
                    _instance = new DaqHardware();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Reads and writes go through the project, so the chosen hardware stays with the project.
        /// With no project, the getter falls back to IRIS_MA and the setter discards the value.
        /// </summary>
        public DaqHW DaqHwType {
            get {
                if (_project != null) {
                    return _project.DaqHwType;
                }
                else { 
                    return DaqHW.IRIS_MA;
                }
            }
            set {
                if (_project != null) {
                    _project.DaqHwType = value;
                }
            }
        }

        /// <summary>
        /// Set by Init. It is true only when, in shaker mode, the NI chassis brought up AI1 and
        /// DIO1 but not AO1.
        /// </summary>
        public bool ShakerFailure { get; set; }

        /// <summary>
        /// NI923X and IRIS_MA share the NI requested-rate list, QUAVIREX_2108 uses the DT list, and
        /// any other type yields null.
        /// </summary>
        public List<double> GetSupportedRequestedFrameRates(DaqHW daqHwType) {
            if (daqHwType == DaqHW.NI923X_3X || daqHwType == DaqHW.IRIS_MA) { 
                return NI923X.SupportedRequestedFrameRates;
            }
            else if ( daqHwType == DaqHW.QUAVIREX_2108) { 
                return DT9837A.SupportedFrameRates;
            }
            return null;
        }

        /// <summary>
        /// Same mapping as above, but NI returns its achieved rates. The DT has a single list, so
        /// its requested and actual rates are the same list.
        /// </summary>
        public List<double> GetSupportedActualFrameRates(DaqHW daqHwType) {
            if (daqHwType == DaqHW.NI923X_3X || daqHwType == DaqHW.IRIS_MA) {
                return NI923X.SupportedActualFrameRates;
            }
            else if (daqHwType == DaqHW.QUAVIREX_2108) {
                return DT9837A.SupportedFrameRates;
            }
            return null;
        }

        /// <summary>
        /// Tries the NI chassis first, then the DT device. Returns NI923X_3X, QUAVIREX_2108 or
        /// IRIS_MA, and sets ShakerFailure where that applies.
        /// </summary>
        public DaqHW Init(ModalProjectStruct project) {
            // The logger is fetched once and then reused when Init runs again.
            if (_logger == null) {
                _logger = MainModalForm.GetLogger();
            }

            // The project must be stored before DaqHwType is assigned below, because that setter
            // writes through the project.
            _project = project;

            // Shaker mode makes the NI chassis also create its analog-output channel.
            bool shakerMode = _project.InputMode == InputMode.External_Shaker;

            // Try the NI-DAQ first
            try {
                // Reuses an NI object left over from an earlier successful Init. Failed attempts
                // clear it further down.
                if (nI923X == null) {
                    nI923X = new NI923X();
                }

                // The third argument marks the camera as IRIS_MA, which makes the NI Start pause
                // 500 ms. On success, the project's actual frame rate and upsample factor come
                // from the NI clock-pairing table; for example, requested 240 pairs with upsample
                // factor 42.
                if (nI923X.Init(shakerMode, _project.RequestedFramerate, _project.CameraType == CameraType.IRIS_MA)) {
                    DaqHwType = DaqHW.NI923X_3X;
                    ShakerFailure = false;

                    _project.ActualFramerate = nI923X.ActualFramerate;
                    _project.UpsampleFactor = nI923X.UpsampleFactor;
                    return DaqHwType;
                }
                else if( shakerMode ) {
                    // In shaker mode, with analog input and digital I/O ready but analog output
                    // missing, the result is still IRIS_MA. ShakerFailure is raised instead of
                    // falling through to the DT, and the NI object is kept.
                    if(nI923X.AI1_Initialized && nI923X.DIO1_Initialized && !nI923X.AO1_Initialized ) {
                        DaqHwType = DaqHW.IRIS_MA;
                        ShakerFailure = true;
                        return DaqHwType;
                    }
                }
            }
            catch (Exception e) {
            }
            // Any other NI outcome, including an exception, discards the NI object before the DT
            // is tried.
            nI923X = null;

            // Fall back to the DT
            try {
                if (dT9837A == null) {
                    dT9837A = new DT9837A();
                }

                // A DT success leaves the project's ActualFramerate and UpsampleFactor unchanged.
                // The ActualFramerate property below reads the DT's Framerate instead.
                if ( dT9837A.Init(_project.RequestedFramerate)) {
                    DaqHwType = DaqHW.QUAVIREX_2108;
                    ShakerFailure = false;
                    return DaqHwType;
                }
            }
            catch( Exception e) { 
            }

            // Neither device initialized. IRIS_MA is reported with no shaker failure, so routing
            // methods below that have no IRIS_MA branch will throw.
            dT9837A = null;

            ShakerFailure = false;
            DaqHwType = DaqHW.IRIS_MA;
            return DaqHwType;
        }

        /// <summary>
        /// Only the two real devices receive the callback; under IRIS_MA the delegate is dropped.
        /// The NI Start, Stop and data callback all invoke it.
        /// </summary>
        public void SetDelegates(ModalAcquisitionStateDelegate masd) {
            if (DaqHwType == DaqHW.QUAVIREX_2108) {
                dT9837A.SetDelegates(masd);
            }
            else if ( DaqHwType == DaqHW.NI923X_3X) { 
                nI923X.SetDelegates(masd);
            }
        }

        /// <summary>
        /// Routes to the active device. NI looks up an exact match for the requested rate in its
        /// pairing table.
        /// </summary>
        public double GetADCClockFrequency(double frameRate) {
            if (DaqHwType == DaqHW.QUAVIREX_2108) {
                return dT9837A.GetADCClockFrequency(frameRate);
            }
            else if (DaqHwType == DaqHW.NI923X_3X) {
                return nI923X.GetADCClockFrequency(frameRate);
            }
            throw new Exception("DaqHardware.GetADCClockFrequency - Unrecognized hardware type");
        }

        public bool Configure(double sampleRate, int samples, double triggerLevel, double pretriggerPct, double hammerScale, double accelScale) {
            if (DaqHwType == DaqHW.QUAVIREX_2108) {
                return dT9837A.Configure(sampleRate, samples, triggerLevel, pretriggerPct, hammerScale, accelScale);
            }
            else if (DaqHwType == DaqHW.NI923X_3X) {
                return nI923X.Configure(sampleRate, samples, triggerLevel, pretriggerPct, hammerScale, accelScale);
            }
            throw new Exception("DaqHardware.Configure - Unrecognized hardware type");
        }

        public void AcquireData(IDaqAcquire da, bool operationalMode) {
            if (DaqHwType == DaqHW.QUAVIREX_2108) {
                dT9837A.AcquireData(da, operationalMode);
            }
            else if (DaqHwType == DaqHW.NI923X_3X) {
                nI923X.AcquireData(da, operationalMode);
            }
            else {
                throw new Exception("DaqHardware.AcquireData - Unrecognized hardware type");
            }
        }

        /// <summary>
        /// Only NI accepts an output waveform; every other type throws.
        /// </summary>
        public int LoadOutputWaveform(double[] waveform ) {
            if (DaqHwType == DaqHW.NI923X_3X) {
                return nI923X.LoadOutputWaveform(waveform);
            }
            throw new Exception("DaqHardware.ForceTrigger - Unrecognized hardware type");
        }

        public List<double[]>GetData() {
            if (DaqHwType == DaqHW.QUAVIREX_2108) {
                return dT9837A.GetData();
            }
            else if (DaqHwType == DaqHW.NI923X_3X) {
                return nI923X.GetData();
            }
            throw new Exception("DaqHardware.GetData - Unrecognized hardware type");
        }

        /// <summary>
        /// The count captured by the device; NI reads it when acquisition stops.
        /// </summary>
        public uint GetTachCount() {
            if (DaqHwType == DaqHW.QUAVIREX_2108) {
                return dT9837A.GetTachCount();
            }
            else if (DaqHwType == DaqHW.NI923X_3X) {
                return nI923X.GetTachCount();
            }
            throw new Exception("DaqHardware.GetTachCount - Unrecognized hardware type");
        }

        /// <summary>
        /// Achieved frame rate of the active device; throws under IRIS_MA.
        /// </summary>
        public double ActualFramerate {
            get {
                if (DaqHwType == DaqHW.QUAVIREX_2108) {
                    return dT9837A.Framerate;
                }
                else if (DaqHwType == DaqHW.NI923X_3X) {
                    return nI923X.ActualFramerate;
                }
                throw new Exception("DaqHardware.Framerate - Unrecognized hardware type");
            }
        }

        /// <summary>
        /// Replaces any existing NI object with a fresh one that has not been through Init.
        /// </summary>
        public void StartOutputTest() {
            nI923X = new NI923X();
            nI923X.StartOutputTest();
        }


        /// <summary>
        /// Maps the project's channel settings onto the DT only; other hardware types are ignored.
        /// Force and Ref channels claim TriggerIdx and RefIdx by type. The final loop then hands
        /// leftover channel numbers to the still-unset roles in the order trigger, ref, aux1, aux2.
        /// </summary>
        public void SetDaqChannels(DaqDevice projectDevice) {
            if (DaqHwType == DaqHW.QUAVIREX_2108) {
                dT9837A.TriggerIdx = -1;
                dT9837A.RefIdx = -1;
                dT9837A.Aux1Idx = -1;
                dT9837A.Aux2Idx = -1;
                // Four slots indexed by ChannelNumber, so channel numbers must fall between 0 and
                // 3.
                dT9837A.ChannelConfigArray = new DT9837A.ChannelConfig[4];
                foreach (DaqChannel chan in projectDevice.Channels) {
                    DT9837A.ChannelConfig chcfg = new DT9837A.ChannelConfig();
                    if (chan.ChannelType == ChannelType.Force) {
                        dT9837A.TriggerIdx = chan.ChannelNumber;
                    }
                    else if (chan.ChannelType == ChannelType.Ref) {
                        dT9837A.RefIdx = chan.ChannelNumber;
                    }
                    // Continuous and Off both map to Internal excitation; Intermittent maps to
                    // External.
                    switch (chan.CurrentSource) {
                        case CurrentSource.On_Continuous: {
                                chcfg.CurrentSource = OpenLayers.Base.ExcitationCurrentSource.Internal;
                            }
                            break;
                        case CurrentSource.On_Intermittent: {
                                chcfg.CurrentSource = OpenLayers.Base.ExcitationCurrentSource.External;
                            }
                            break;
                        case CurrentSource.Off: {
                                chcfg.CurrentSource = OpenLayers.Base.ExcitationCurrentSource.Internal;
                            }
                            break;
                    }

                    // Auto coupling is treated as AC.
                    switch (chan.CouplingMode) {
                        case CouplingMode.AC: {
                                chcfg.CouplingMode = OpenLayers.Base.CouplingType.AC;
                            }
                            break;
                        case CouplingMode.DC: {
                                chcfg.CouplingMode = OpenLayers.Base.CouplingType.DC;
                            }
                            break;
                        case CouplingMode.Auto: {
                                chcfg.CouplingMode = OpenLayers.Base.CouplingType.AC;
                            }
                            break;
                    }
                    // Sensitivity is divided by 1000 before it is handed to the DT; for example,
                    // 100 becomes 0.1.
                    chcfg.Sensitivity = chan.Sensitivity / 1000.0;
                    chcfg.Offset = chan.Offset;
                    dT9837A.ChannelConfigArray[chan.ChannelNumber] = chcfg;
                }

                // Example with four channels where only channel 2 is typed, as Force. TriggerIdx
                // is 2, channel 0 becomes Ref, channel 1 Aux1, and channel 3 Aux2.
                for (int ch = 0; ch < projectDevice.NumberOfChannels; ch++) {
                    if (ch != dT9837A.TriggerIdx && ch != dT9837A.RefIdx && ch != dT9837A.Aux1Idx && ch != dT9837A.Aux2Idx) {
                        if (dT9837A.TriggerIdx == -1) {
                            dT9837A.TriggerIdx = ch;
                        }
                        else if (dT9837A.RefIdx == -1) {
                            dT9837A.RefIdx = ch;
                        }
                        else if (dT9837A.Aux1Idx == -1) {
                            dT9837A.Aux1Idx = ch;
                        }
                        else if (dT9837A.Aux2Idx == -1) {
                            dT9837A.Aux2Idx = ch;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// NI-only counters, read straight from the NI object without checking the hardware type.
        /// </summary>
        public double TotalSamples {
            get {
                return nI923X.TotalSamples;
            }
        }

        public int TriggeredSample {
            get {
                return nI923X.TriggeredSample;
            }
        }

        /// <summary>
        /// Only NI has resources released. Both references are cleared and the type reset to
        /// IRIS_MA, which the project also keeps.
        /// </summary>
        public void Dispose() { 
            if( DaqHwType == DaqHW.QUAVIREX_2108) {
            }
            else if( DaqHwType == DaqHW.NI923X_3X) {
                if( nI923X != null) {
                    nI923X.Dispose();
                }
            }
            nI923X = null;
            dT9837A = null;
            DaqHwType = DaqHW.IRIS_MA;
        }

    }
}
