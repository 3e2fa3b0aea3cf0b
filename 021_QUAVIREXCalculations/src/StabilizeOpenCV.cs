using System;
using System.Configuration;
using System.Globalization;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Emgu.CV.Cuda;
using QUAVIREX.Common;
using LorraRex;


namespace QUAVIREX.Calculations
{
    public class StabilizeOpenCV
    {
        private readonly QUAVIREX_log _logger;  //Plane to put log files
        private const int AutoInt = 2147483647;   //Flag to auto set the int
        private const float AutoFloat = 3.4028235E+38f; //Flag to auto set the float
        private readonly StaticOpenCVInvoke.ProgressCallbackDelegate _progressCallbackDelegate;
        private CancellationTokenSource _cts;
        private readonly int[] _cudaCcTable = { 52, 61, 75 };

        /// <summary>
        /// Read config parameters out of app.config file
        /// </summary>
        /// <param name="field">what parameter to read</param>
        /// <param name="defaultVal">what is the default value of the parameter</param>
        /// <returns>value</returns>
        public bool ReadBoolAttribute(string field, bool defaultVal)
        {
            var val = ConfigurationManager.AppSettings[field];

            if ((val == null) || (string.IsNullOrEmpty(val)))
            {
                return defaultVal;
            }

            return bool.Parse(val);
        }

        /// <summary>
        /// Reads integer from the config file, replaces with the default value if
        /// the parameter could not be found.
        /// </summary>
        /// <param name="field">field to look for</param>
        /// <param name="defaultVal">default value</param>
        /// <returns>Default or retrieved value.</returns>
        public int ReadIntAttribute(string field, int defaultVal)
        {
            var val = ConfigurationManager.AppSettings[field];

            if ((val == null) || (string.IsNullOrEmpty(val)) || (defaultVal == AutoInt))
            {
                return defaultVal;
            }

            return int.Parse(val);
        }

        /// <summary>
        /// Reads float from the config file, replaces with the default value if
        /// the parameter could not be found.
        /// </summary>
        /// <param name="field">field to look for</param>
        /// <param name="defaultVal">default value</param>
        /// <returns>Default or retrieved value.</returns>
        public float ReadFloatAttribute(string field, float defaultVal)
        {
            var val = ConfigurationManager.AppSettings[field];

            if ((val == null) || (string.IsNullOrEmpty(val)) || (defaultVal == AutoFloat))
            {
                return defaultVal;
            }

            return float.Parse(val, CultureInfo.InvariantCulture);
        }

        public StabilizeOpenCV (QUAVIREX_log logger, StaticOpenCVInvoke.ProgressCallbackDelegate progress)
        {
            _logger = logger;
            _progressCallbackDelegate = progress;
        }

        /// <summary>
        /// Create the background task which perform the work.  Use the cancel token to cancel through the UI.
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        public async Task<Result> ProcessFramesAsync(IProgress<int> progress)
        {
            if (_progressCallbackDelegate == null)
                throw new InvalidOperationException("_progressCallbackDelegate cannot be NULL");
            try
            {
                _cts ??= new CancellationTokenSource();
                await Task.Run(() =>
                {
                    StaticOpenCVInvoke.DoWork(_progressCallbackDelegate);
                }, _cts.Token).ConfigureAwait(false);

                return _cts.Token.IsCancellationRequested ? Result.cancel : Result.ok;
            }
            catch (Exception)
            {
                return Result.error;
            }
            finally
            {
                _cts?.Dispose();
                _cts = null;
            }
        }

        /// <summary>
        /// Cancel the stabilization asynchronous task
        /// </summary>
        public void CancelStabilization()
        {
            if (_cts != null)
            {
                StaticOpenCVInvoke.CancelVideoStab();
                _cts?.Cancel();
            }
        }

        /// <summary>
        /// Wrapper function for static library CreateVideoStab.  Needs to be implemented in stabilization library.  Initializes stabilization functions.
        /// </summary>
        /// <param name="srcName">input video file name</param>
        /// <param name="dstName">output video file name</param>
        /// <param name="bLoadConfig">load configuration or use default</param>
        /// <returns></returns>
        public int CreateStabilizer(string srcName, string dstName, bool bLoadConfig, StabilizerProperties stabProps)
        {
            IntPtr cfg = IntPtr.Zero;

            if (bLoadConfig)
                cfg = LoadStabConfiguration(stabProps);

            return StaticOpenCVInvoke.CreateVideoStab(new StringBuilder(srcName), new StringBuilder(dstName), cfg);

        }

        /// <summary>
        /// Wrapper function for static library AddROIRegion.  Needs to be implemented in stabilization library.  Adds a ROI (region of interest) to be stabilized.
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <param name="width">region width</param>
        /// <param name="height">region height</param>
        /// <returns>0</returns>
        public byte AddROIRegion(int x, int y, int width, int height)
        {
            StaticOpenCVInvoke.AddVideoStabRoi(x, y, width, height);
            return 0;
        }

        /// <summary>
        /// Wrapper function for static library InitStabilizer.  Needs to be implemented in stabilization library.
        /// </summary>
        /// <returns></returns>
        public int InitStabilizer()
        {
            return StaticOpenCVInvoke.InitializeVideoStab();
        }

        /// <summary>
        /// Wrapper function for static library CheckErrorCode.  Needs to be implemented in stabilization library.
        /// </summary>
        /// <returns></returns>
        public int CheckErrorCode()
        {
            return StaticOpenCVInvoke.CheckForErrors();
        }

        /// <summary>
        /// Load stabilization configuration defined in the app.config file.
        /// </summary>
        /// <param name="stabProps">stabilizer properties</param>
        /// <returns>allocation to unmanaged memory</returns>
        public IntPtr LoadStabConfiguration(StabilizerProperties stabProps)
        {
            var config = new VideoStabilizeConfig
            {
                //
                // [motion estimation]
                //
                model = stabProps.MotionModel,
                lin_prog_motion_est = stabProps.AutoDirectedMotionEst, // Set to true if using Autodirected warp
                                                                       /* Feature detection */
                subset = ReadIntAttribute("i_subset", AutoInt),
                thresh = ReadFloatAttribute("f_thresh", AutoFloat),
                outlier_ratio = ReadFloatAttribute("f_outlier_ratio", 0.5f),
                min_inlier_ratio = ReadFloatAttribute("f_min_inlier_ratio", 0.1f),
                nkps = ReadIntAttribute("", 1000),
                extra_kps = ReadIntAttribute("i_extra_kps", 0),
                loc_outlier_reject = ReadBoolAttribute("b_loc_outlier_reject", false),
                feature_masks = ReadBoolAttribute("b_feature_masks", false),
                save_motions = ReadBoolAttribute("b_save_motions", false),
                load_motions = ReadBoolAttribute("b_load_motions", false),
                // [motion compensation]
                radius = stabProps.SlidingWindowSize, // Set to 5 if wobble supression
                stdev = ReadFloatAttribute("f_stdev", AutoFloat),
                lin_prog_stab = stabProps.AutoDirectedStabilization, // Set to true if using lin prog warp stab
                                                                     /* Linear programming optimization parameters (mesh warping only) */
                lps_trim_ratio = ReadFloatAttribute("f_lps_trim_ratio", AutoFloat),
                lps_w1 = ReadFloatAttribute("f_lps_w1", 1.0f),
                lps_w2 = ReadFloatAttribute("f_lps_w2", 10.0f),
                lps_w3 = ReadFloatAttribute("f_lps_w3", 100.0f),
                lps_w4 = ReadFloatAttribute("f_lps_w4", 100.0f),
                // [frame composition]
                deblur = ReadBoolAttribute("b_deblur", false),
                deblur_sens = ReadFloatAttribute("f_deblur_sens", 0.1f),
                est_trim = ReadBoolAttribute("b_est_trim", true),
                trim_ratio = ReadFloatAttribute("f_trim_ratio", 0.1f),
                incl_constr = ReadBoolAttribute("b_incl_constr", false),
                border_mode = ReadIntAttribute("e_border_mode", 0),
                mosaic = ReadBoolAttribute("b_mosaic", false),
                mosaic_stdev = ReadFloatAttribute("f_mosaic_stdev", 10.0f),
                // [inpainting]
                motion_inpaint = ReadBoolAttribute("b_motion_inpaint", false),
                mi_dist_thresh = ReadFloatAttribute("f_mi_dist_thresh", 5.0f),
                color_inpaint = ReadIntAttribute("e_color_inpaint", 0),
                ci_radius = ReadFloatAttribute("f_ci_radius", 2.0f),
                // [wobble suppression]
                wobble_suppress = stabProps.WobbleSuppression,
                ws_period = stabProps.SlidingWobbleWindowSize,
                ws_model = stabProps.MotionModel + 1,
                ws_subset = ReadIntAttribute("i_ws_subset", AutoInt),
                ws_thresh = ReadFloatAttribute("f_ws_thresh", AutoFloat),
                ws_outlier_ratio = ReadFloatAttribute("f_ws_outlier_ratio", 0.5f),
                ws_min_inlier_ratio = ReadFloatAttribute("f_ws_min_inlier_ratio", 0.1f),
                ws_nkps = ReadIntAttribute("", 1000),
                ws_extra_kps = ReadIntAttribute("i_ws_extra_kps", 0),
                ws_loc_outlier_reject = ReadBoolAttribute("b_ws_loc_outlier_reject", false),
                ws_lp = ReadBoolAttribute("b_ws_lp", false),
                save_motions2 = ReadBoolAttribute("b_save_motions2", false),
                load_motions2 = ReadBoolAttribute("b_load_motions2", false),
                // [other]
                gpu = ReadBoolAttribute("b_gpu", true),
            };

            if (config.gpu)
            {
                config.gpu = false;
                //checking to make sure the machine can support cuda
                if (CudaInvoke.HasCuda)
                {
                    var cc = StaticOpenCVInvoke.GetComputeCapability();
                    foreach (var ccTable in _cudaCcTable)
                    {
                        if (cc == ccTable)
                        {
                            config.gpu = true;
                        }
                    }
                }
            }

            //pass the wobble suppress value recorded in the file
            config.wobble_suppress = stabProps.WobbleSuppression;
            var unmgdPoint = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(VideoStabilizeConfig)));
            Marshal.StructureToPtr(config, unmgdPoint, false);
            return unmgdPoint;
        }

        /// <summary>
        /// Structure for passing data to Video Stabilization in unmanaged code
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct VideoStabilizeConfig
        {
            // [motion estimation]
            public int model;
            [MarshalAs(UnmanagedType.U1)]
            public bool lin_prog_motion_est;

            // Feature detection parameters
            public int subset;
            public float thresh;
            public float outlier_ratio;
            public float min_inlier_ratio;
            public int nkps;
            public int extra_kps;
            [MarshalAs(UnmanagedType.U1)]
            public bool loc_outlier_reject;
            [MarshalAs(UnmanagedType.U1)]
            public bool feature_masks;
            [MarshalAs(UnmanagedType.U1)]
            public bool save_motions;
            [MarshalAs(UnmanagedType.U1)]
            public bool load_motions;

            // [motion compensation]
            public int radius;
            public float stdev;
            [MarshalAs(UnmanagedType.U1)]
            public bool lin_prog_stab;
            // Linear programming optimization parameters (mesh warping only)
            public float lps_trim_ratio;
            public float lps_w1;
            public float lps_w2;
            public float lps_w3;
            public float lps_w4;

            // [frame composition]
            [MarshalAs(UnmanagedType.U1)]
            public bool deblur;
            public float deblur_sens;
            [MarshalAs(UnmanagedType.U1)]
            public bool est_trim;
            public float trim_ratio;
            [MarshalAs(UnmanagedType.U1)]
            public bool incl_constr;
            //  As of now, only non-constant background color is supported for border_mode == 2
            //  If border_mode is 2, color is assumed to be the first pixel (color.x, color.y)
            //  within the valid region after stabilization.
            public int border_mode;
            [MarshalAs(UnmanagedType.U1)]
            public bool mosaic;
            public float mosaic_stdev;

            // [inpainting]
            [MarshalAs(UnmanagedType.U1)]
            public bool motion_inpaint;
            public float mi_dist_thresh;
            public int color_inpaint;
            public float ci_radius;

            // [wobble suppression]
            [MarshalAs(UnmanagedType.U1)]
            public bool wobble_suppress;
            public int ws_period;
            public int ws_model;
            public int ws_subset;
            public float ws_thresh;
            public float ws_outlier_ratio;
            public float ws_min_inlier_ratio;
            public int ws_nkps;
            public int ws_extra_kps;
            [MarshalAs(UnmanagedType.U1)]
            public bool ws_loc_outlier_reject;
            // Combine forward/backward stabilization using linear programming
            [MarshalAs(UnmanagedType.U1)]
            public bool ws_lp;
            [MarshalAs(UnmanagedType.U1)]
            public bool save_motions2;
            [MarshalAs(UnmanagedType.U1)]
            public bool load_motions2;

            // [other]
            [MarshalAs(UnmanagedType.U1)]
            public bool gpu;

        };
    }
}
