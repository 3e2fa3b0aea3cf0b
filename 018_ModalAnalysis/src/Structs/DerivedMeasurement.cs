using System;
using QUAVIREX.Modal.Calculations;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// A frequency response the project calculates: the Numerator measurement (a response) over
    /// the Denominator (the force, the reference, or for operational projects a chosen response).
    /// CalcContainer holds its FRF, coherence and stability fit over the samples as acquired,
    /// AltCalcContainer over the aligned samples; neither is stored in the project file, both are
    /// calculated again after it is opened.
    /// </summary>
    [Serializable]
    public class DerivedMeasurement
    {
        [NonSerialized]
        private ModalCalculationContainer _calcContainer;
        [NonSerialized]
        private ModalCalculationContainer _altCalcContainer;

        public DerivedMeasurement(string id, string name, MeasurementStruct numerator, MeasurementStruct denominator)
        {
            Id = id;
            Name = name;
            Numerator = numerator;
            Denominator = denominator;
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public MeasurementStruct Numerator { get; set; }
        public MeasurementStruct Denominator { get; set; }

        public ModalCalculationContainer CalcContainer
        {
            get { return _calcContainer; }
            set { _calcContainer = value; }
        }

        public ModalCalculationContainer AltCalcContainer
        {
            get { return _altCalcContainer; }
            set { _altCalcContainer = value; }
        }

        /// <summary>
        /// True when both of its measurements are set and its data has been calculated.
        /// </summary>
        public bool IsValid
        {
            get { return Numerator != null && Denominator != null && (_calcContainer != null || _altCalcContainer != null); }
        }

        public override bool Equals(object obj)
        {
            DerivedMeasurement other = obj as DerivedMeasurement;
            return other != null && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id == null ? 0 : Id.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
