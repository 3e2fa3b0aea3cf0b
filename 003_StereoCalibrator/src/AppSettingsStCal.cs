/*
 * Holds the stereo calibrator's user settings: window size, position and state, the calibration
 * root folder, recent projects, camera baseline and focal length, and checkerboard layout. The
 * constructor fills in defaults, and the Serializable attribute marks the instance fields for
 * serialization.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace StereoCalibrator
{
	[Serializable()]
	public class AppSettingsStCal : QUAVIREX.Common.IAppSettings
	{
		/// <summary>
		/// Static, so it is not part of any serialized instance and always names the same settings
		/// file.
		/// </summary>
		private static string _filename = "exs_stc.cfg";
		private string _softwareVersion;
		private Size _windowSize;
		private Point _windowLocation;
		private FormWindowState _windowState;
		private string _calRootDirectory;
		private string _strModalExportDirectory;
		private List<string> _recentProjectNames;
		private List<Guid> _recentProjectIds;
		private float _baseline;
		private float _focalLength;
		/// <summary>
		/// Backs CheckerboardWidth, while _boardRows backs CheckerboardHeight.
		/// </summary>
		private int _boardCols;
		private int _boardRows;
		private float _squareSize;

		public AppSettingsStCal()
		{
			this._baseline = 100f;
			this._focalLength = 50f;
			this._boardCols = 10;
			this._boardRows = 7;
			this._squareSize = 23f;

			this._windowSize = new Size(1300, 965);
			this._windowLocation = new Point(20,20);
			this._windowState = FormWindowState.Normal;
			// If %userprofile% is not defined, ExpandEnvironmentVariables leaves the token
			// unexpanded in the path.
			this._calRootDirectory = Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "Examplesoft", "Stereo Calibrations");
		}


		public static string Filename { get { return AppSettingsStCal._filename; } }


		public void SetSoftwareVersion(Version currentVersion)
		{
			_softwareVersion = currentVersion.ToString();
		}
		public string SoftwareVersion { get { return _softwareVersion; }  set { _softwareVersion = value; } }

		public Size WindowSize { get { return _windowSize; }  set { _windowSize = value; } }

		public Point WindowLocation { get { return _windowLocation; }  set { _windowLocation = value; } }
		public FormWindowState WindowState { get { return _windowState; }  set { _windowState = value; } }

		public string CalibrationRootDirectory { get { return _calRootDirectory; }  set { _calRootDirectory = value; } }

		public float Baseline
		{
			get { return _baseline;  }
			set { _baseline = value; }
		}
		public float FocalLength
		{
			get { return _focalLength;  }
			set { _focalLength = value; }
		}
		public int CheckerboardWidth
		{
			get { return _boardCols; }
			set { _boardCols = value; }
		}
		public int CheckerboardHeight
		{
			get { return _boardRows; }
			set { _boardRows = value; }
		}
		public float CheckerboardSquareSizeMm
		{
			get { return _squareSize; }
			set { _squareSize = value; }
		}

	}
}
