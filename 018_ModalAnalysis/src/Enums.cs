using QUAVIREX.Modal.Structs;
using System.Collections.Generic;
using System.Linq;

namespace ModalAnalysis
{
  /// <summary>
  /// Used in messaging when the user clicks on a MeasLocation in the UI
  /// </summary>
  public delegate void MeasurmentSelectedDelegate(List<MeasurementStruct> listMeasurements);

  /// <summary>
  /// Used in messaging when the user clicks on a ModeShape in the UI
  /// </summary>
  public delegate void ModeShapeSelectedDelegate(ModeShape ms);

  /// <summary>
  /// Used in messaging when the user clicks on a ModeShape to view WHERE it came from (or synch the mode shape table to match the plot)
  /// </summary>
  public delegate void SynchToModeShapeDelegate(ModeShape ms);

  /// <summary>
  /// Used to notify subscriber that the list of derived measurements should be updated
  /// </summary>
  public delegate void DerivedMeasAddedDelegate(List<DerivedMeasurement> listDerivedMeasurements, object sender);
  
  /// <summary>
  /// Used in messaging when the user clicks on a DerivedMeasurement in the UI
  /// </summary>
  public delegate void DerivedMeasurementSelectedDelegate(DerivedMeasurement listDerivedMeasurements);

  /// <summary>
  /// Used to notify subscriber that one of the DerivedMeasurements has been deleted
  /// </summary>
  public delegate void DerivedMeasurementDeletedDelegate(DerivedMeasurement derivedMeas);

  /// <summary>
  /// Used to notify subscriber that one or more DerivedMeasurements have been selected
  /// </summary>
  public delegate void DerivedMeasSelectedDelegate(List<DerivedMeasurement> listDerivedMeasurements);

  /// <summary>
  /// Carries no arguments, so subscribers have to re-read the stability options themselves.
  /// </summary>
  public delegate void StabilityOptionsChangedDelegate();
}
