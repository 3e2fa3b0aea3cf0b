/*
 * Holds the values that describe one modal acquisition: rates, frame size and format, trigger and
 * pre-trigger, sensor sensitivities, aspect ratio, optics distance, focal length and exposure.
 * Values are stored exactly as given, with no range checks or derived fields, so callers must
 * supply consistent units.
 */
namespace RecordingViewer.ModalRevised
{
	public class ModalAcqSettings
	{
		private double _frameRate;
		private double _acqRate;

		int _width;
		int _height;

		private double _distance;
		private double _focalLength;

		double _triggerLevel;
		double _duration;
		double _pretrigPercent;

		double _stimulusSensitivity;
		double _referenceSensitivity;

		int _format;

		eAspectRatio _eAspectRatio;

		double _exposureMs;


		/// <summary>
		/// Leaves every value at its type default: zero for the numbers and the enum's zero value.
		/// </summary>
		public ModalAcqSettings()
		{
		}

		/// <summary>
		/// The parameter order differs from the field declaration order, and most parameters are
		/// double. A swapped argument still compiles, so pass them positionally with care.
		/// </summary>
		public ModalAcqSettings(
			double frameRate,
			double triggerLevel,
			double duration,
			double pretrigPercent,
			double stimulusSensitivity,
			double referenceSensitivity,
			int width,
			int height,
			int format,
			double acqRate,
			eAspectRatio eAspectRatio,
			double distance,
			double focalLength,
			double exposureMs )
			
		{
			_frameRate = frameRate;
			_triggerLevel = triggerLevel;
			_duration = duration;
			_pretrigPercent = pretrigPercent;
			_stimulusSensitivity = stimulusSensitivity;
			_referenceSensitivity = referenceSensitivity;
			_width = width;
			_height = height;
			_format = format;
			_acqRate = acqRate;
			_eAspectRatio = eAspectRatio;
			_distance = distance;
			_focalLength = focalLength;
			_exposureMs = exposureMs;
		}

// *********************************************************

		public double FrameRate { get { return _frameRate; }
			set{ _frameRate = value; }
		}

		public double TriggerLevel { get { return _triggerLevel; } set { _triggerLevel = value; } }
		public double Duration { get { return _duration; } set { _duration = value; } }
		public double PretrigPercent { get { return _pretrigPercent; } set { _pretrigPercent = value; } }

		public double StimulusSensitivity { get { return _stimulusSensitivity; } set { _stimulusSensitivity = value; } }
		public double ReferenceSensitivity { get { return _referenceSensitivity; } set { _referenceSensitivity = value; } }

		public int Width { get { return _width; } set { _width = value; } }
		public int Height { get { return _height; } set { _height = value; } }

		public int Format { get { return _format; } set { _format = value; } }

		public double AcqRate { get { return _acqRate; } set { _acqRate = value; } }

		/// <summary>
		/// Holds the enum choice, not a ModalAspectRatio object.
		/// </summary>
		public eAspectRatio EAspectRatio { get { return _eAspectRatio; } set { _eAspectRatio = value; } }

		public double Distance { get { return _distance; } set { _distance = value; } }
		public double FocalLength { get { return _focalLength; } set { _focalLength = value; } }

		public double ExposureMs { get { return _exposureMs; } set { _exposureMs = value; } }


	}
}
