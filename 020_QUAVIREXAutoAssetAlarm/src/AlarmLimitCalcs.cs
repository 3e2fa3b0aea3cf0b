/*
 * Computes speed-dependent alert and fault limits for vibration alarms from a fixed table of
 * sixth-order polynomials in machine speed. The constructor fills the table once.
 * GetSpectrumOverallAlarms and GetWaveformMaxPkAlarms each scan it for the row matching amplitude
 * units, asset type, bearing type, limit type and calculation type. They evaluate that row's
 * polynomial at the speed, scale the result by vibration category and round it to three
 * significant digits. Spectrum overall limits are also converted to the requested unit mode;
 * waveform max-peak limits are not, and any combination missing from the table yields a limit of
 * 0.
 */
using System;
using System.Collections.Generic;
using QUAVIREX.Common;

namespace QUAVIREX.AutoAssetAlarm
{
  /// <summary>
  /// Carries the alert and fault limits returned by both limit calculations; either value is 0 when
  /// no table row matched.
  /// </summary>
  public class AlarmLimitContainer
  {
    public double Alert;
    public double Fault;

    public AlarmLimitContainer(double alert, double fault)
    {
      Alert = alert;
      Fault = fault;
    }
  }

  /// <summary>
  /// One table row: the keys a lookup must match, plus seven polynomial coefficients running from
  /// SixthOrder times speed to the sixth down to Constant.
  /// </summary>
  public class FunctionCoefficients
  {
    /// <summary>
    /// Lookups test membership with Contains, so one row can serve several asset types.
    /// </summary>
    public List<enAssetType> AssetTypes;
    public enBearingType BearingType;
    public enCalculationType CalcType;
    public enAmplitudeUnits AmpUnits;
    public enLimitType LimitType;
    public double SixthOrder;
    public double FifthOrder;
    public double FourthOrder;
    public double ThirdOrder;
    public double SecondOrder;
    public double FirstOrder;
    public double Constant;

    public FunctionCoefficients(List<enAssetType> assetTypes, enBearingType bearingType, enCalculationType calcType, enAmplitudeUnits ampUnits, enLimitType limitType,
                                double sixth, double fifth, double fourth, double third, double second, double first, double constant)
    {
      AssetTypes = assetTypes;
      BearingType = bearingType;
      CalcType = calcType;
      AmpUnits = ampUnits;
      LimitType = limitType;
      SixthOrder = sixth;
      FifthOrder = fifth;
      FourthOrder = fourth;
      ThirdOrder = third;
      SecondOrder = second;
      FirstOrder = first;
      Constant = constant;
    }
  }

  public class AlarmLimitCalcs
  {
    private List<FunctionCoefficients> _functionCoefficients;
    /// <summary>
    /// Speeds below this are raised to it before displacement limits are evaluated. Velocity limits
    /// use the speed as given.
    /// </summary>
    private const double LOW_SPEED_LIMIT = 300;
    /// <summary>
    /// Category multipliers: Smooth scales a limit by 0.75 and Rough by 1.5, and any other category
    /// leaves it unchanged. The spectrum and waveform pairs hold equal values, but each method uses
    /// its own pair.
    /// </summary>
    private const double SPEC_OVERALL_SMOOTH = 0.75;
    private const double SPEC_OVERALL_ROUGH = 1.5;
    private const double WFRM_MAX_PK_SMOOTH = 0.75;
    private const double WFRM_MAX_PK_ROUGH = 1.5;

    public AlarmLimitCalcs()
    {
      _functionCoefficients = new List<FunctionCoefficients>();

      // Builds 16 rows covering each bearing type, calculation type, amplitude unit and limit
      // type. Every row references this single list instance, so changing it after construction
      // changes the asset types of all rows.
      List<enAssetType> motorPump = new List<enAssetType>();
      motorPump.Add(enAssetType.Motor);
      motorPump.Add(enAssetType.Pump);

      //RollingElement
      _functionCoefficients.Add(new FunctionCoefficients(motorPump, enBearingType.RollingElement, enCalculationType.SpectrumOverall, enAmplitudeUnits.Velocity, enLimitType.Alert,
                                         -7.17193E-22, 1.36171E-17, -1.00812E-13, 3.66793E-10, -6.86963E-07, 0.000668253, 0.045190608));

      _functionCoefficients.Add(new FunctionCoefficients(motorPump, enBearingType.RollingElement, enCalculationType.SpectrumOverall, enAmplitudeUnits.Velocity, enLimitType.Fault,
                                         -6.16982E-22, 1.22805E-17, -9.79727E-14, 3.95452E-10, -8.41227E-07, 0.000936188, 0.02087817));

      _functionCoefficients.Add(new FunctionCoefficients(motorPump, enBearingType.RollingElement, enCalculationType.SpectrumOverall, enAmplitudeUnits.Displacement, enLimitType.Alert,
                                         1.7447E-20, -3.42232E-16, 2.68172E-12, -1.07417E-08, 2.34618E-05, -0.028091414, 20.96582061));

      _functionCoefficients.Add(new FunctionCoefficients(motorPump, enBearingType.RollingElement, enCalculationType.SpectrumOverall, enAmplitudeUnits.Displacement, enLimitType.Fault,
                                         2.25502E-20, -4.44716E-16, 3.50973E-12, -1.41886E-08, 3.13468E-05, -0.038021227, 28.71072966));

      _functionCoefficients.Add(new FunctionCoefficients(motorPump, enBearingType.RollingElement, enCalculationType.WaveformMaxPk, enAmplitudeUnits.Velocity, enLimitType.Alert,
                                         -1.74508E-21, 3.52878E-17, -2.86065E-13, 1.17655E-09, -2.56775E-06, 0.002937784, -0.071914766));

      _functionCoefficients.Add(new FunctionCoefficients(motorPump, enBearingType.RollingElement, enCalculationType.WaveformMaxPk, enAmplitudeUnits.Velocity, enLimitType.Fault,
                                         -5.51394E-21, 1.04426E-16, -7.86772E-13, 2.99086E-09, -5.98795E-06, 0.006175786, -0.066660935));

      _functionCoefficients.Add(new FunctionCoefficients(motorPump, enBearingType.RollingElement, enCalculationType.WaveformMaxPk, enAmplitudeUnits.Displacement, enLimitType.Alert,
                                         9.00581E-21, -1.77241E-16, 1.39256E-12, -5.58694E-09, 1.21956E-05, -0.014514688, 10.64084646));

      _functionCoefficients.Add(new FunctionCoefficients(motorPump, enBearingType.RollingElement, enCalculationType.WaveformMaxPk, enAmplitudeUnits.Displacement, enLimitType.Fault,
                                         1.2069E-20, -2.352E-16, 1.83362E-12, -7.32164E-09, 1.59811E-05, -0.01916703, 14.35215337));

      //Sleeve
      _functionCoefficients.Add(new FunctionCoefficients(motorPump, enBearingType.Sleeve, enCalculationType.SpectrumOverall, enAmplitudeUnits.Velocity, enLimitType.Alert,
                                         -5.07208E-22, 9.77254E-18, -7.52396E-14, 2.94201E-10, -6.11585E-07, 0.000656466, -0.056078702));

      _functionCoefficients.Add(new FunctionCoefficients(motorPump, enBearingType.Sleeve, enCalculationType.SpectrumOverall, enAmplitudeUnits.Velocity, enLimitType.Fault,
                                         -7.38378E-22, 1.33957E-17, -9.52205E-14, 3.39104E-10, -6.53055E-07, 0.000703549, 0.012779616));

      _functionCoefficients.Add(new FunctionCoefficients(motorPump, enBearingType.Sleeve, enCalculationType.SpectrumOverall, enAmplitudeUnits.Displacement, enLimitType.Alert,
                                         1.7447E-20, -3.42232E-16, 2.68172E-12, -1.07417E-08, 2.34618E-05, -0.028091414, 20.96582061));

      _functionCoefficients.Add(new FunctionCoefficients(motorPump, enBearingType.Sleeve, enCalculationType.SpectrumOverall, enAmplitudeUnits.Displacement, enLimitType.Fault,
                                         2.28722E-20, -4.50633E-16, 3.55162E-12, -1.43307E-08, 3.15791E-05, -0.038180436, 28.74490328));

      _functionCoefficients.Add(new FunctionCoefficients(motorPump, enBearingType.Sleeve, enCalculationType.WaveformMaxPk, enAmplitudeUnits.Velocity, enLimitType.Alert,
                                         -9.69201E-22, 1.96244E-17, -1.59275E-13, 6.59134E-10, -1.45593E-06, 0.001683195, 0.029369207));

      _functionCoefficients.Add(new FunctionCoefficients(motorPump, enBearingType.Sleeve, enCalculationType.WaveformMaxPk, enAmplitudeUnits.Velocity, enLimitType.Fault,
                                         -2.28848E-21, 4.71263E-17, -3.86173E-13, 1.58554E-09, -3.3912E-06, 0.003734393, -0.025794294));

      _functionCoefficients.Add(new FunctionCoefficients(motorPump, enBearingType.Sleeve, enCalculationType.WaveformMaxPk, enAmplitudeUnits.Displacement, enLimitType.Alert,
                                         9.00581E-21, -1.77241E-16, 1.39256E-12, -5.58694E-09, 1.21956E-05, -0.014514688, 10.64084646));

      _functionCoefficients.Add(new FunctionCoefficients(motorPump, enBearingType.Sleeve, enCalculationType.WaveformMaxPk, enAmplitudeUnits.Displacement, enLimitType.Fault,
                                         1.2069E-20, -2.352E-16, 1.83362E-12, -7.32164E-09, 1.59811E-05, -0.01916703, 14.35215337));
    }

    /// <summary>
    /// Only Motor and Pump appear in the table, so any other asset type matches no row and gets 0
    /// for both limits.
    /// </summary>
    public AlarmLimitContainer GetSpectrumOverallAlarms(enAmplitudeUnits specUnits, enUnitMode specUnitMode, double speed, 
                                                        enAssetType assetType, enBearingType bearingType, enVibrationCategory vibrationCategory)
    {
      double alarmAlert = 0;
      double alarmFault = 0;

      // Example: a displacement request at speed 120 is evaluated as if at 300, while a velocity
      // request at 120 stays at 120.
      if (specUnits == enAmplitudeUnits.Displacement && speed < LOW_SPEED_LIMIT)
        speed = LOW_SPEED_LIMIT;

      //First match the calc type and asset type to find the proper units
      FunctionCoefficients limitCoeffs = null;
      // The five nested tests act as one AND. The loop does not stop at a match, so if several
      // rows matched, the last one would be used. With no match, limitCoeffs stays null and the
      // alert stays 0.
      foreach (var function in _functionCoefficients)
      {
        if (function.AmpUnits == specUnits)
          if (function.AssetTypes.Contains(assetType))
            if (function.BearingType == bearingType)
              if (function.LimitType == enLimitType.Alert)
                if (function.CalcType == enCalculationType.SpectrumOverall)
                  limitCoeffs = function;
      }
      // Evaluates Constant + FirstOrder*s + ... + SixthOrder*s^6 at speed s with no clamping. Some
      // rows have a negative Constant, so a low speed can give a negative limit.
      if (limitCoeffs is not null)
        alarmAlert = limitCoeffs.SixthOrder * Math.Pow(speed, 6) + limitCoeffs.FifthOrder * Math.Pow(speed, 5) + limitCoeffs.FourthOrder * Math.Pow(speed, 4) + limitCoeffs.ThirdOrder * Math.Pow(speed, 3) +
                     limitCoeffs.SecondOrder * Math.Pow(speed, 2) + limitCoeffs.FirstOrder * speed + limitCoeffs.Constant;

      //Now check for modifiers for basic alarm limits
      if (vibrationCategory == enVibrationCategory.Smooth)
        alarmAlert *= SPEC_OVERALL_SMOOTH;
      else if (vibrationCategory == enVibrationCategory.Rough)
        alarmAlert *= SPEC_OVERALL_ROUGH;

      //First match the calc type and asset type to find the proper units
      limitCoeffs = null;
      // The fault lookup repeats the alert search with LimitType Fault, and the same category
      // multiplier follows. Example: a fault of 0.80 becomes 0.60 for Smooth or 1.20 for Rough.
      foreach (var function in _functionCoefficients)
      {
        if (function.AmpUnits == specUnits)
          if (function.AssetTypes.Contains(assetType))
            if (function.BearingType == bearingType)
              if (function.LimitType == enLimitType.Fault)
                if (function.CalcType == enCalculationType.SpectrumOverall)
                  limitCoeffs = function;
      }
      // Same polynomial evaluated with the fault row; the fault limit also stays 0 when no row
      // matched.
      if (limitCoeffs is not null)
        alarmFault = limitCoeffs.SixthOrder * Math.Pow(speed, 6) + limitCoeffs.FifthOrder * Math.Pow(speed, 5) + limitCoeffs.FourthOrder * Math.Pow(speed, 4) + limitCoeffs.ThirdOrder * Math.Pow(speed, 3) +
                     limitCoeffs.SecondOrder * Math.Pow(speed, 2) + limitCoeffs.FirstOrder * speed + limitCoeffs.Constant;

      //Now check for modifiers for basic alarm limits
      if (vibrationCategory == enVibrationCategory.Smooth)
        alarmFault *= SPEC_OVERALL_SMOOTH;
      else if (vibrationCategory == enVibrationCategory.Rough)
        alarmFault *= SPEC_OVERALL_ROUGH;

      //Now check for RMS and/or Amp Modifiers
      if (specUnits == enAmplitudeUnits.Velocity)
      {
        // Velocity rows are treated as peak values: RMS divides by √2, peak-to-peak doubles, and
        // any other mode keeps the value. Example: an alert of 0.30 in RMS becomes 0.212 before
        // rounding.
        if (specUnitMode == enUnitMode.RMS)
        {
          alarmAlert /= Math.Sqrt(2);
          alarmFault /= Math.Sqrt(2);
        }
        else if (specUnitMode == enUnitMode.PeakToPeak)
        {
          alarmAlert *= 2;
          alarmFault *= 2;
        }
      }
      else
      {
        // Every non-velocity unit takes this branch, whose rows are treated as peak-to-peak: RMS
        // divides by 2√2, Peak halves, and other modes keep the value. Example: a fault of 4.0
        // becomes 1.41 in RMS (4.0 / 2.828 = 1.414) or 2.0 in Peak.
        if (specUnitMode == enUnitMode.RMS)
        {
          alarmAlert /= (2 * Math.Sqrt(2));
          alarmFault /= (2 * Math.Sqrt(2));
        }
        else if (specUnitMode == enUnitMode.Peak)
        {
          alarmAlert /= 2;
          alarmFault /= 2;
        }
      }

      // Apply 3 significant digits (default) to either side of decimal.
      alarmAlert = ApplySignificantDigits(alarmAlert);
      alarmFault = ApplySignificantDigits(alarmFault);

      return new AlarmLimitContainer(ApplySignificantDigits(alarmAlert), ApplySignificantDigits(alarmFault));
    }

    /// <summary>
    /// Uses the same lookup, category scaling and rounding as GetSpectrumOverallAlarms, but with
    /// WaveformMaxPk rows and the WFRM_MAX_PK multipliers. It takes no unit mode, so the polynomial
    /// value is returned in the rows' own basis.
    /// </summary>
    public AlarmLimitContainer GetWaveformMaxPkAlarms(enAmplitudeUnits wfrmUnits, double speed, enAssetType assetType, enBearingType bearingType, enVibrationCategory vibrationCategory)
    {
      double alarmAlert = 0;
      double alarmFault = 0;

      if (wfrmUnits == enAmplitudeUnits.Displacement && speed < LOW_SPEED_LIMIT)
        speed = LOW_SPEED_LIMIT;

      //First match the calc type and asset type to find the proper units
      FunctionCoefficients limitCoeffs = null;
      // The last matching Alert row wins, and an unmatched combination leaves the alert at 0.
      foreach (var function in _functionCoefficients)
      {
        if (function.AmpUnits == wfrmUnits)
          if (function.AssetTypes.Contains(assetType))
            if (function.BearingType == bearingType)
              if (function.LimitType == enLimitType.Alert)
                if (function.CalcType == enCalculationType.WaveformMaxPk)
                  limitCoeffs = function;
      }
      if (limitCoeffs is not null)
        alarmAlert = limitCoeffs.SixthOrder * Math.Pow(speed, 6) + limitCoeffs.FifthOrder * Math.Pow(speed, 5) + limitCoeffs.FourthOrder * Math.Pow(speed, 4) + limitCoeffs.ThirdOrder * Math.Pow(speed, 3) +
                     limitCoeffs.SecondOrder * Math.Pow(speed, 2) + limitCoeffs.FirstOrder * speed + limitCoeffs.Constant;

      //Now check for modifiers for basic alarm limits
      if (vibrationCategory == enVibrationCategory.Smooth)
        alarmAlert *= WFRM_MAX_PK_SMOOTH;
      else if (vibrationCategory == enVibrationCategory.Rough)
        alarmAlert *= WFRM_MAX_PK_ROUGH;

      //First match the calc type and asset type to find the proper units
      limitCoeffs = null;
      foreach (var function in _functionCoefficients)
      {
        if (function.AmpUnits == wfrmUnits)
          if (function.AssetTypes.Contains(assetType))
            if (function.BearingType == bearingType)
              if (function.LimitType == enLimitType.Fault)
                if (function.CalcType == enCalculationType.WaveformMaxPk)
                  limitCoeffs = function;
      }
      if (limitCoeffs is not null)
        alarmFault = limitCoeffs.SixthOrder * Math.Pow(speed, 6) + limitCoeffs.FifthOrder * Math.Pow(speed, 5) + limitCoeffs.FourthOrder * Math.Pow(speed, 4) + limitCoeffs.ThirdOrder * Math.Pow(speed, 3) +
                     limitCoeffs.SecondOrder * Math.Pow(speed, 2) + limitCoeffs.FirstOrder * speed + limitCoeffs.Constant;

      //Now check for modifiers for basic alarm limits
      if (vibrationCategory == enVibrationCategory.Smooth)
        alarmFault *= WFRM_MAX_PK_SMOOTH;
      else if (vibrationCategory == enVibrationCategory.Rough)
        alarmFault *= WFRM_MAX_PK_ROUGH;

      //Wfrm Max Pk don't need any RMS or Amp Modifiers

      // Apply 3 significant digits (default) to either side of decimal.
      alarmAlert = ApplySignificantDigits(alarmAlert);
      alarmFault = ApplySignificantDigits(alarmFault);

      return new AlarmLimitContainer(alarmAlert, alarmFault);
    }

    /// <summary>
    /// digit is 10 raised to floor(log10|value|) + 1 - significantDigits. Example: 0.012345 gives
    /// floor(-1.91) = -2, so digit = 1e-4 and Round(123.45) = 123, giving 0.0123. Likewise 1234.5
    /// gives digit = 10 and a result of 1230. Only the logarithm uses the absolute value, so
    /// negative inputs keep their sign. Math.Round by default sends exact midpoints to the nearest
    /// even integer.
    /// </summary>
    private static double ApplySignificantDigits(double value, int significantDigits = 3)
    {
      if (value == 0.0)
        return 0.0; // special case: can't take the log of 0

      // digit gets the power of ten to reach the third
      // significant digit to the left of the decimal
      double digit = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(value))) + (1 - significantDigits));
      return Math.Round(value / digit) * digit;
    }
  }
}
