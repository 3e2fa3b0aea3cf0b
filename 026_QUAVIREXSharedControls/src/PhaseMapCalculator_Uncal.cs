using ImageAccess;
using QUAVIREX.Common;
using System;
using System.IO;
using System.Xml;

namespace QUAVIREX.Shared.Controls
{
   /// <summary>
   /// Settings and state of the phase map of the uncalibrated motion map. The phase map is drawn
   /// from the same motion basis as MotionMapCalculator_Uncal, so the basis, its region and the
   /// asset speed are that calculator's. This class holds what the phase map adds: the chosen
   /// frequency and spectrum type, the amplitude threshold, transparency, edge direction and the
   /// active phase-angle segments of the colour wheel, and tells listeners when they change.
   /// The settings are kept per user in PhaseMapPrefs_Uncal.xml (application data, QUAVIREX).
   /// </summary>
   public class PhaseMapCalculator_Uncal
   {
      public delegate void ChangeHandler(object sender);
      public delegate void PhaseMapPrefsChangedHandler(object sender, bool forceRecalc);
      public delegate void PhaseMapStateChangedHandler(object sender, bool mapActive);

      public event ChangeHandler MapChanged;
      public event PhaseMapPrefsChangedHandler PrefsChanged;
      public event PhaseMapStateChangedHandler PhaseMapStateChanged;

      public const int MinimumThreshold = 0;
      public const int MaximumThreshold = 100;

      private static PhaseMapCalculator_Uncal _instance;
      private static readonly string PrefsFile = Path.Combine(
         Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "QUAVIREX", "PhaseMapPrefs_Uncal.xml");

      private float _frequency = -1F;
      private enMotMapSpecType _spectrumType = enMotMapSpecType.Average;
      private int _amplThreshold = 10;
      private int _transparency = 50;
      private enPhaseMapDirectionality _directionality = enPhaseMapDirectionality.None;
      private bool[] _activeAngles;

      public static PhaseMapCalculator_Uncal Instance
      {
         get
         {
            if (_instance == null)
            {
               _instance = new PhaseMapCalculator_Uncal();
            }
            return _instance;
         }
      }

      private PhaseMapCalculator_Uncal()
      {
         LoadPreferences();
      }

      #region Basis (shared with the motion map)

      private MotionMapCalculator_Uncal Mmc { get { return MotionMapCalculator_Uncal.Instance; } }

      public bool Initialized { get { return Mmc.Initialized; } }

      public MotionBasisFileHeader_Uncal BasisFileHeader { get { return Mmc.BasisFileHeader; } }

      public double AssetSpeed { get { return Mmc.AssetSpeed; } }

      public bool RegionDefined { get { return Mmc.RegionDefined; } }

      public void UpdateRegionMask(byte[] regMask)
      {
         Mmc.UpdateRegionMask(regMask);
         MapChanged?.Invoke(this);
      }

      /// <summary>
      /// Drops the basis so that the next map is calculated again; the spectrum is shown anew.
      /// </summary>
      public void ForcePhaseMapRecalculation()
      {
         Mmc.ForceMotionMapRecalculation();
         SpectraChange = true;
         PrefsChanged?.Invoke(this, true);
         MapChanged?.Invoke(this);
      }

      #endregion

      #region Settings

      /// <summary>
      /// True when the spectrum to show has changed (new basis or spectrum type) since the
      /// controls last drew it.
      /// </summary>
      public bool SpectraChange { get; set; } = true;

      /// <summary>
      /// True while the phase map is shown; a change raises PhaseMapStateChanged.
      /// </summary>
      public bool IsPhaseMapActive
      {
         get { return _phaseMapActive; }
         set
         {
            if (_phaseMapActive != value)
            {
               _phaseMapActive = value;
               PhaseMapStateChanged?.Invoke(this, value);
            }
         }
      }
      private bool _phaseMapActive;

      /// <summary>
      /// True while PrefsChanged is raised for a new frequency.
      /// </summary>
      public bool FrequencyChange { get; private set; }

      /// <summary>
      /// The map's frequency (Hz); below 0 when none is chosen.
      /// </summary>
      public float Frequency
      {
         get { return _frequency; }
         set
         {
            if (_frequency != value)
            {
               _frequency = value;
               FrequencyChange = true;
               PrefsChanged?.Invoke(this, true);
               FrequencyChange = false;
            }
         }
      }

      public enMotMapSpecType SpectrumType
      {
         get { return _spectrumType; }
         set
         {
            if (_spectrumType != value)
            {
               _spectrumType = value;
               SpectraChange = true;
               PrefsChanged?.Invoke(this, true);
            }
         }
      }

      /// <summary>
      /// Amplitude below which a pixel gets no phase colour, in percent of the map's amplitude
      /// range (MinimumThreshold to MaximumThreshold).
      /// </summary>
      public int AmplThreshold
      {
         get { return _amplThreshold; }
         set
         {
            if (_amplThreshold != value)
            {
               _amplThreshold = Math.Max(MinimumThreshold, Math.Min(MaximumThreshold, value));
               PrefsChanged?.Invoke(this, false);
            }
         }
      }

      public int Transparency
      {
         get { return _transparency; }
         set
         {
            if (_transparency != value)
            {
               _transparency = value;
               PrefsChanged?.Invoke(this, false);
            }
         }
      }

      public enPhaseMapDirectionality Directionality
      {
         get { return _directionality; }
         set
         {
            if (_directionality != value)
            {
               _directionality = value;
               PrefsChanged?.Invoke(this, true);
            }
         }
      }

      /// <summary>
      /// One flag per phase-angle segment of the colour wheel; only active segments are coloured.
      /// </summary>
      public bool[] ActiveAngles
      {
         get { return _activeAngles; }
         set
         {
            _activeAngles = value;
            PrefsChanged?.Invoke(this, false);
         }
      }

      /// <summary>
      /// Chooses the frequency of the largest peak of the active spectrum (above the first two
      /// lines, which hold the static offset) when none is chosen yet, or always when force is set.
      /// </summary>
      public void SetDefaultFrequency(bool force)
      {
         MotionBasisFileHeader_Uncal hdr = BasisFileHeader;
         if (hdr == null || (!force && _frequency >= 0))
         {
            return;
         }
         float[] spec = hdr.GetActiveSpec(_spectrumType);
         if (spec == null || spec.Length <= 2)
         {
            return;
         }
         int peakIdx = 2;
         for (int n = 3; n < spec.Length; n++)
         {
            if (spec[n] > spec[peakIdx])
            {
               peakIdx = n;
            }
         }
         Frequency = hdr.FirstBinFreq + peakIdx * hdr.DeltaFreq;
      }

      public void SavePreferences()
      {
         Directory.CreateDirectory(Path.GetDirectoryName(PrefsFile));
         using (XmlTextWriter xw = new XmlTextWriter(PrefsFile, System.Text.Encoding.UTF8))
         {
            xw.WriteStartElement("PhaseMapPrefs_Uncal");
            xw.WriteElementString("SpectrumType", ((int)_spectrumType).ToString());
            xw.WriteElementString("AmplThreshold", _amplThreshold.ToString());
            xw.WriteElementString("Transparency", _transparency.ToString());
            xw.WriteElementString("Directionality", ((int)_directionality).ToString());
            xw.WriteEndElement();
         }
      }

      private void LoadPreferences()
      {
         if (!File.Exists(PrefsFile))
         {
            return;
         }
         try
         {
            using (XmlTextReader xr = new XmlTextReader(PrefsFile))
            {
               xr.ReadStartElement("PhaseMapPrefs_Uncal");
               _spectrumType = (enMotMapSpecType)int.Parse(xr.ReadElementString("SpectrumType"));
               _amplThreshold = int.Parse(xr.ReadElementString("AmplThreshold"));
               _transparency = int.Parse(xr.ReadElementString("Transparency"));
               _directionality = (enPhaseMapDirectionality)int.Parse(xr.ReadElementString("Directionality"));
            }
         }
         catch (Exception e)
         {
            // A damaged file leaves the defaults.
            e.ToString();
         }
      }

      #endregion
   }
}
