/*
 * Holds the header fields and data of one exported function record: identifiers, function type,
 * response and reference node and direction, ordinate data type, point count, abscissa spacing,
 * and a data type, unit exponents and labels for each axis. The three filling constructors give
 * every header field a value, using NONE for text they are not given, zero for exponents and
 * Unknown for data types. They differ only in which identifiers, timestamp, data type and point
 * count they take. The parameterless constructor leaves everything at type defaults, and no
 * constructor creates the lists that hold the sample values.
 */
using System;
using System.Collections.Generic;
using System.Numerics;

namespace ModalAnalysis.Export
{
    public class UFFRecord
    {
        /// <summary>
        /// Placeholder written into every identifier and label slot that a constructor is not given
        /// a value for.
        /// </summary>
        private const string none = "NONE";
        /// <summary>
        /// Leaves every property at its type default: strings and lists null, numbers zero, enums
        /// at their zero value and IsTimestampSet false, so the caller must fill in the whole
        /// header.
        /// </summary>
        public UFFRecord()
        {

        }

        /// <summary>
        /// Builds an untimestamped record. Id2 to Id5 become NONE, Timestamp keeps the DateTime
        /// default, IsTimestampSet is false, and the ordinate is assumed to be 1001 complex
        /// double-precision points.
        /// </summary>
        public UFFRecord(string modelIdentification, FunctionType functionType, int loadCaseId,
            string responseEntityName, int responseNode, Direction responseDirection, string referenceEntityName,
            int referenceNode, Direction referenceDirection)
        {
            Id1 = modelIdentification;
            Id2 = none;
            Id3 = none;
            Id4 = none;
            Id5 = none;
            IsTimestampSet = false;
            FunctionType = functionType;
            FunctionId = 0;
            VersionNumber = 0;
            LoadCaseId = loadCaseId;
            ResponseEntityName = responseEntityName;
            ResponseNode = responseNode;
            ResponseDirection = responseDirection;
            ReferenceEntityName = referenceEntityName;
            ReferenceNode = referenceNode;
            ReferenceDirection = referenceDirection;
            // These two are fixed here, whereas the second constructor takes the data type and
            // point count as arguments.
            OrdinateDataType = DataType.ComplexDoublePrecision;
            DataPoints = 1001;
            // Until overwritten, point i sits at abscissa 0 + i × 1, so with 1001 points the axis
            // runs from 0 to 1000.
            AbscissaSpacing = AbscissaSpacing.Even;
            AbscissaMinimum = 0.0;
            AbscissaIncrement = 1.0;
            ZAxisValue = 0.0;
            AbscissaSpecificDataType = SpecificDataType.Unknown;
            // Zero exponents and NONE labels on every axis mean the record carries no unit
            // information until a caller sets it.
            AbscissaLengthUnitsExponent = 0;
            AbscissaForceUnitsExponent = 0;
            AbscissaTempUnitsExponent = 0;
            AbscissaAxisLabel = none;
            AbscissaAxisUnitsLabel = none;
            OrdinateNumeratorSpecificDataType = SpecificDataType.Unknown;
            OrdinateNumeratorLengthUnitsExponent = 0;
            OrdinateNumeratorForceUnitsExponent = 0;
            OrdinateNumeratorTempUnitsExponent = 0;
            OrdinateNumeratorAxisLabel = none;
            OrdinateNumeratorAxisUnitsLabel = none;
            OrdinateDenominatorSpecificDataType = SpecificDataType.Unknown;
            OrdinateDenominatorLengthUnitsExponent = 0;
            OrdinateDenominatorForceUnitsExponent = 0;
            OrdinateDenominatorTempUnitsExponent = 0;
            OrdinateDenominatorAxisLabel = none;
            OrdinateDenominatorAxisUnitsLabel = none;
            ZAxisSpecificDataType = SpecificDataType.Unknown;
            ZAxisLengthUnitsExponent = 0;
            ZAxisForceUnitsExponent = 0;
            ZAxisTempUnitsExponent = 0;
            ZAxisAxisLabel = none;
            ZAxisAxisUnitsLabel = none;
        }
        /// <summary>
        /// Timestamped constructor that takes the ordinate data type and point count from the
        /// caller. Id2, Id4 and Id5 stay NONE.
        /// </summary>
        public UFFRecord(string modelIdentification, DateTime timestamp, FunctionType functionType, int loadCaseId,
            string responseEntityName, int responseNode, Direction responseDirection, string referenceEntityName,
            int referenceNode, Direction referenceDirection, DataType ordinateDataType, int dataPoints)
        {
            Id1 = modelIdentification;
            Id2 = none;
            // Id3 holds the timestamp as text: the date as day, abbreviated month and two-digit
            // year, right-aligned in 9 characters, then a space and the 24-hour time in 8
            // characters. With no format provider, the month abbreviation follows the current
            // culture.
            Id3 = String.Format("{0,9:dd-MMM-yy} {1,8:HH:mm:ss}", timestamp, timestamp);
            Timestamp = timestamp;
            // DateTime cannot be null, so this flag is what tells a reader that Timestamp carries
            // a real value.
            IsTimestampSet = true;
            Id4 = none;
            Id5 = none;
            FunctionType = functionType;
            FunctionId = 0;
            VersionNumber = 0;
            LoadCaseId = loadCaseId;
            ResponseEntityName = responseEntityName;
            ResponseNode = responseNode;
            ResponseDirection = responseDirection;
            ReferenceEntityName = referenceEntityName;
            ReferenceNode = referenceNode;
            ReferenceDirection = referenceDirection;
            OrdinateDataType = ordinateDataType;
            // Stored exactly as given; nothing in this class checks it against the length of any
            // value list.
            DataPoints = dataPoints;
            AbscissaSpacing = AbscissaSpacing.Even;
            AbscissaMinimum = 0.0;
            AbscissaIncrement = 1.0;
            ZAxisValue = 0.0;
            AbscissaSpecificDataType = SpecificDataType.Unknown;
            AbscissaLengthUnitsExponent = 0;
            AbscissaForceUnitsExponent = 0;
            AbscissaTempUnitsExponent = 0;
            AbscissaAxisLabel = none;
            AbscissaAxisUnitsLabel = none;
            OrdinateNumeratorSpecificDataType = SpecificDataType.Unknown;
            OrdinateNumeratorLengthUnitsExponent = 0;
            OrdinateNumeratorForceUnitsExponent = 0;
            OrdinateNumeratorTempUnitsExponent = 0;
            OrdinateNumeratorAxisLabel = none;
            OrdinateNumeratorAxisUnitsLabel = none;
            OrdinateDenominatorSpecificDataType = SpecificDataType.Unknown;
            OrdinateDenominatorLengthUnitsExponent = 0;
            OrdinateDenominatorForceUnitsExponent = 0;
            OrdinateDenominatorTempUnitsExponent = 0;
            OrdinateDenominatorAxisLabel = none;
            OrdinateDenominatorAxisUnitsLabel = none;
            ZAxisSpecificDataType = SpecificDataType.Unknown;
            ZAxisLengthUnitsExponent = 0;
            ZAxisForceUnitsExponent = 0;
            ZAxisTempUnitsExponent = 0;
            ZAxisAxisLabel = none;
            ZAxisAxisUnitsLabel = none;
        }

        /// <summary>
        /// Fullest identifying constructor: the run identification goes to Id2, the formatted
        /// timestamp to Id3 and the load case name to Id4. Data type and point count fall back to
        /// the complex, 1001-point defaults.
        /// </summary>
        public UFFRecord(string modelIdentification, string runIdentification, DateTime timestamp, string loadCaseName, FunctionType functionType, int loadCaseId,
            string responseEntityName, int responseNode, Direction responseDirection, string referenceEntityName,
            int referenceNode, Direction referenceDirection)
        {
            Id1 = modelIdentification;
            Id2 = runIdentification;
            Id3 = String.Format("{0,9:dd-MMM-yy} {1,8:HH:mm:ss}", timestamp, timestamp);
            Timestamp = timestamp;
            IsTimestampSet = true;
            // The load case name goes into a text slot, while its number is kept separately in
            // LoadCaseId.
            Id4 = loadCaseName;
            Id5 = none;
            FunctionType = functionType;
            FunctionId = 0;
            VersionNumber = 0;
            LoadCaseId = loadCaseId;
            ResponseEntityName = responseEntityName;
            ResponseNode = responseNode;
            ResponseDirection = responseDirection;
            ReferenceEntityName = referenceEntityName;
            ReferenceNode = referenceNode;
            ReferenceDirection = referenceDirection;
            OrdinateDataType = DataType.ComplexDoublePrecision;
            DataPoints = 1001;
            AbscissaSpacing = AbscissaSpacing.Even;
            AbscissaMinimum = 0.0;
            AbscissaIncrement = 1.0;
            ZAxisValue = 0.0;
            AbscissaSpecificDataType = SpecificDataType.Unknown;
            AbscissaLengthUnitsExponent = 0;
            AbscissaForceUnitsExponent = 0;
            AbscissaTempUnitsExponent = 0;
            AbscissaAxisLabel = none;
            AbscissaAxisUnitsLabel = none;
            OrdinateNumeratorSpecificDataType = SpecificDataType.Unknown;
            OrdinateNumeratorLengthUnitsExponent = 0;
            OrdinateNumeratorForceUnitsExponent = 0;
            OrdinateNumeratorTempUnitsExponent = 0;
            OrdinateNumeratorAxisLabel = none;
            OrdinateNumeratorAxisUnitsLabel = none;
            OrdinateDenominatorSpecificDataType = SpecificDataType.Unknown;
            OrdinateDenominatorLengthUnitsExponent = 0;
            OrdinateDenominatorForceUnitsExponent = 0;
            OrdinateDenominatorTempUnitsExponent = 0;
            OrdinateDenominatorAxisLabel = none;
            OrdinateDenominatorAxisUnitsLabel = none;
            ZAxisSpecificDataType = SpecificDataType.Unknown;
            ZAxisLengthUnitsExponent = 0;
            ZAxisForceUnitsExponent = 0;
            ZAxisTempUnitsExponent = 0;
            ZAxisAxisLabel = none;
            ZAxisAxisUnitsLabel = none;
        }


        /// <summary>
        /// No constructor sets this, so it stays false unless a caller assigns it.
        /// </summary>
        public bool IsBinary { get; set; }
        public DateTime Timestamp { get; set; }
        public bool IsTimestampSet { get; set; }
        /// <summary>
        /// Id1 to Id5 are free-text identifier slots. The constructors put the model identification
        /// in Id1, the run in Id2, the formatted timestamp in Id3 and the load case name in Id4,
        /// and always leave Id5 as NONE.
        /// </summary>
        public string Id1 { get; set; }
        public string Id2 { get; set; }
        public string Id3 { get; set; }
        public string Id4 { get; set; }
        public string Id5 { get; set; }
        public FunctionType FunctionType { get; set; }
        public int FunctionId { get; set; }
        public int VersionNumber { get; set; }
        public int LoadCaseId { get; set; }
        public string ResponseEntityName { get; set; }
        public int ResponseNode { get; set; }
        public Direction ResponseDirection { get; set; }
        public string ReferenceEntityName { get; set; }
        public int ReferenceNode { get; set; }
        public Direction ReferenceDirection { get; set; }
        /// <summary>
        /// Nothing in this class links this value to which of Values, DoubleValues or ComplexValues
        /// holds the data; the code that fills the record must keep them consistent.
        /// </summary>
        public DataType OrdinateDataType { get; set; }
        public int DataPoints { get; set; }
        /// <summary>
        /// Only the spacing mode is stored here; the actual step and start come from
        /// AbscissaIncrement and AbscissaMinimum.
        /// </summary>
        public AbscissaSpacing AbscissaSpacing { get; set; }
        public double AbscissaMinimum { get; set; }
        public double AbscissaIncrement { get; set; }
        public double ZAxisValue { get; set; }
        public SpecificDataType AbscissaSpecificDataType { get; set; }
        public int AbscissaLengthUnitsExponent { get; set; }
        public int AbscissaForceUnitsExponent { get; set; }
        public int AbscissaTempUnitsExponent { get; set; }
        public string AbscissaAxisLabel { get; set; }
        public string AbscissaAxisUnitsLabel { get; set; }
        public SpecificDataType OrdinateNumeratorSpecificDataType { get; set; }
        public int OrdinateNumeratorLengthUnitsExponent { get; set; }
        public int OrdinateNumeratorForceUnitsExponent { get; set; }
        public int OrdinateNumeratorTempUnitsExponent { get; set; }
        public string OrdinateNumeratorAxisLabel { get; set; }
        public string OrdinateNumeratorAxisUnitsLabel { get; set; }
        public SpecificDataType OrdinateDenominatorSpecificDataType { get; set; }
        public int OrdinateDenominatorLengthUnitsExponent { get; set; }
        public int OrdinateDenominatorForceUnitsExponent { get; set; }
        public int OrdinateDenominatorTempUnitsExponent { get; set; }
        public string OrdinateDenominatorAxisLabel { get; set; }
        public string OrdinateDenominatorAxisUnitsLabel { get; set; }
        public SpecificDataType ZAxisSpecificDataType { get; set; }
        public int ZAxisLengthUnitsExponent { get; set; }
        public int ZAxisForceUnitsExponent { get; set; }
        public int ZAxisTempUnitsExponent { get; set; }
        public string ZAxisAxisLabel { get; set; }
        public string ZAxisAxisUnitsLabel { get; set; }
        /// <summary>
        /// None of the three value lists is created by any constructor, so each stays null until
        /// assigned. Code reading a record must check for null before using them.
        /// </summary>
        public List<float> Values { get; set; }
        public List<double> DoubleValues { get; set; }
        public List<Complex> ComplexValues { get; set; }
    }
}
