/*
 * Finds stereo calibration XML files in the shared calibration folder, turns their names into
 * StereoCalibrationFile descriptors, and loads a chosen file's matrices into Emgu CV Mats. The
 * static members scan the folder, and the constructor takes one descriptor, opens the file with
 * FileStorage and reads eight named nodes. Instance properties pass on the descriptor's fields and
 * expose the translation matrix. LogMat writes small matrices to a debug log, and Logger holds one
 * logger shared by the whole class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Emgu.CV;
using LorraRex;
using QUAVIREX.Common;

namespace QUAVIREX.Calculations
{
	/// <summary>
	/// Loads OpenCV stereo calibration data for a pair of cameras
	/// </summary>
	public class StereoCalibration
    {
        #region Static members and methods

        private static LorraRex.QUAVIREX_log _logger = null;
        /// <summary>
        /// File names are split on underscores and dots, so "a_b_c_d.xml" gives five parts: a, b,
        /// c, d and xml.
        /// </summary>
        private static readonly char[] sep = new char[] { '_', '.' };

        public static LorraRex.QUAVIREX_log Logger { set { _logger = value; } get { return _logger; } }
        /// <summary>
        /// All calibration files are kept under a "QUAVIREX" folder inside the machine-wide
        /// application data folder, which is shared by every user.
        /// </summary>
        public static string StereoCalibrationDirectory { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "QUAVIREX"); } }
        public static List<StereoCalibrationFile> AvailableCalibrationFiles
        {
            get
            {
                List<StereoCalibrationFile> retval = new List<StereoCalibrationFile>();
                // Directory.GetFiles throws if the calibration folder does not exist, so this
                // property can throw instead of returning an empty list.
                foreach (string f in Directory.GetFiles(StereoCalibrationDirectory, "*.xml"))
                {
                    string fileName = Path.GetFileName(f);
                    string[] fnparts = fileName.Split(sep);
                    // Only names that split into exactly five parts are kept; any other XML file
                    // in the folder is skipped without notice.
                    if (fnparts.Length == 5)
                    {
                        StereoCalibrationFile scf = new StereoCalibrationFile(fileName, fnparts);
                        retval.Add(scf);
                    }
                }

                return retval;
            }
        }
        /// <summary>
        /// Uses a plain substring test, so both serial numbers may appear anywhere in the file name
        /// and in either order, and the same five-part filter then applies.
        /// </summary>
        public static List<StereoCalibrationFile> GetCalibrationFiles( string ser_0, string ser_1)
        {
            List<StereoCalibrationFile> retval = new List<StereoCalibrationFile>();
            foreach (string f in Directory.GetFiles(StereoCalibrationDirectory, "*.xml"))
            {
                string fileName = Path.GetFileName(f);
                if( fileName.Contains(ser_0) && fileName.Contains(ser_1) )
                {
                    string[] fnparts = fileName.Split(sep);
                    if (fnparts.Length == 5)
                    {
                        StereoCalibrationFile scf = new StereoCalibrationFile(fileName, fnparts);
                        retval.Add(scf);
                    }
                }
            }

            return retval;
        }

        #endregion Static memebers and methods

        #region Constructor

        public StereoCalibration(StereoCalibrationFile source)
		{
            _calFile = source;

            // Builds the same path that CalibrationFilePath returns and opens it read-only.
            FileStorage retval = new FileStorage(Path.Combine(StereoCalibrationDirectory, _calFile.FileName), FileStorage.Mode.Read);

            _newMtxL = new Mat();
            _newMtxR = new Mat();
            _distL = new Mat();
            _distR = new Mat();
            _rot = new Mat();
            _trns = new Mat();
            _emat = new Mat();
            _fmat = new Mat();

            // Each node name must match the one written into the XML, and ReadMat fills the Mat
            // created above.
            retval.GetNode("newMtxL").ReadMat(_newMtxL);
            retval.GetNode("newMtxR").ReadMat(_newMtxR);
            retval.GetNode("distL").ReadMat(_distL);
            retval.GetNode("distR").ReadMat(_distR);
            retval.GetNode("rot").ReadMat(_rot);
            retval.GetNode("trns").ReadMat(_trns);
            retval.GetNode("emat").ReadMat(_emat);
            retval.GetNode("fmat").ReadMat(_fmat);
        }

        #endregion Constructor

        #region Private members

        /// <summary>
        /// The descriptor that supplies the file name, serial numbers, nominal baseline and focal
        /// length.
        /// </summary>
        private StereoCalibrationFile _calFile;

        // Calibration
        private Mat _newMtxL;   // New matrix for left camera
        private Mat _newMtxR;   // New matrix for right camera
        private Mat _distL;     // Distortion array for left camera
        private Mat _distR;     // Distortion array for right camera
        private Mat _rot;       // Rotation matrix between cameras
        private Mat _trns;      // Translation vector between cameras
        private Mat _emat;      // Essential matrix combining cameras
        private Mat _fmat;      // fundamental matrix combining cameras

        #endregion Private members

        #region Public members

        /// <summary>
        /// These properties read from the file descriptor, not from the loaded matrices.
        /// </summary>
        public string CalibrationFilePath { get { return Path.Combine(StereoCalibrationDirectory, _calFile.FileName); }}
        public string CalibrationFileName { get { return _calFile.FileName; } }
        public string LeftSerialNo { get { return _calFile.LeftCamSerialNo; } }
        public string RightSerialNo { get { return _calFile.RightCamSerialNo; } }
        public float Baseline { get { return _calFile.Baseline; } }
        /// <summary>
        /// Takes the absolute first element of the translation vector, its x component, so the sign
        /// set by camera order does not matter.
        /// </summary>
        public double CalibratedBaseline { get { return Math.Abs(_trns.GetValue(0, 0)); } }
        public float FocalLength { get { return _calFile.FocalLength; } }
        /// <summary>
        /// Returns the stored Mat itself, so a change made through it also changes
        /// CalibratedBaseline.
        /// </summary>
        public Mat TranslationMatrix { get { return _trns; } }

        #endregion Public methods

        #region Logging methods

        /// <summary>
        /// Returns at once when there is no logger or when the matrix has fewer than one or more
        /// than five columns. It builds one format placeholder per column, each ten wide with two
        /// decimals, so three columns give "{0,10:F2} {1,10:F2} {2,10:F2} ".
        /// </summary>
        public static void LogMat(QUAVIREX_log logger, string name, Mat mat)
        {
            if (null == logger) return;
            if (mat.Cols < 1 || mat.Cols > 5) return; // return if no columns or more than five columns
            string logLine = "Mat: " + name;
            string args = string.Empty;
            
            for (int c = 0; c < mat.Cols; c++) args += "{" + c.ToString() + ",10:F2} ";

            for (int r = 0; r < mat.Rows; r++)
            {
                // Puts each row on its own line, indented by forty spaces.
                logLine += System.Environment.NewLine + "                                        ";
                // The values must be passed one by one to match the placeholder count, so each
                // column count from one to five has its own case.
                switch (mat.Cols)
                {
                    case 1:
                        // GetValue takes the row first and the column second.
                        logLine += string.Format(args, mat.GetValue(r, 0));
                        break;
                    case 2:
                        logLine += string.Format(args, mat.GetValue(r, 0), mat.GetValue(r, 1));
                        break;
                    case 3:
                        logLine += string.Format(args, mat.GetValue(r, 0), mat.GetValue(r, 1), mat.GetValue(r, 2));
                        break;
                    case 4:
                        logLine += string.Format(args, mat.GetValue(r, 0), mat.GetValue(r, 1), mat.GetValue(r, 2), mat.GetValue(r, 3));
                        break;
                    case 5:
                        logLine += string.Format(args, mat.GetValue(r, 0), mat.GetValue(r, 1), mat.GetValue(r, 2), mat.GetValue(r, 3), mat.GetValue(r, 4));
                        break;
                }
            }
            // The whole matrix is written as a single debug entry.
            logger.WriteDebug(logLine);
        }

        #endregion Logging methods

    }
}
