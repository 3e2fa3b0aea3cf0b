/*
 * Reads one Universal File Format type-58 function record from a file into a UFFRecord, and writes
 * lists of such records back as ASCII text or as text headers followed by raw float blocks.
 * ReadAsync reads the file line by line through the BinaryReader ReadLine extension, using a line
 * counter to choose which fixed-width header field each line holds. After the header it either
 * parses ASCII data lines until the "    -1" delimiter, or reads a raw byte block whose size came
 * from the second line. Write and WriteAsync have PrepareItems fill a shared static line list
 * under a lock, write those lines, and in binary mode append the float bytes and a delimiter. The
 * column positions PrepareItems emits are the ones ReadAsync's Substring offsets cut.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Threading.Tasks;

namespace ModalAnalysis.Export {
    public static class UFF {
        /// <summary>
        /// Delimiter line that opens each record and, in ASCII mode, closes it; ReadAsync compares
        /// data lines against the same text after trimming '\r'.
        /// </summary>
        private const string _recordStartStop = @"    -1";

        /// <summary>
        /// Scratch list that each PrepareItems call replaces; Write and WriteAsync read it only
        /// inside the _linesLock block and keep the reference, so a later call replacing the field
        /// does not change lines already taken.
        /// </summary>
        private static List<string> _uff58Lines;
        /// <summary>
        /// Byte count of the binary data block, DataPoints times four bytes per float, set by
        /// PrepareItems just before it goes into the binary header line.
        /// </summary>
        private static int _numberBytes = 0;
        /// <summary>
        /// Shared by Write and WriteAsync so two callers cannot interleave the set-then-read of
        /// _uff58Lines.
        /// </summary>
        private static readonly object _linesLock = new object();

        /// <summary>
        /// A value such as 123.4567 renders as 1.23457E+02 (11 characters, 12 if negative), so
        /// padding to width 13 keeps at least one blank between neighbouring values.
        /// </summary>
        private const string _dataFormat = "0.00000E+00";      // force to 15 characters
        /// <summary>
        /// Gives 17 characters, or 18 with a minus sign, padded to width 20, so four values fill an
        /// 80-column line and one complex real/imaginary pair fills 40.
        /// </summary>
        private const string _complexDataFormat = "0.00000000000E+00"; // force to 25 characters

        /// <summary>
        /// Parses the first record of the file on a thread-pool thread and returns it; reading ends
        /// at the first delimiter, so any later records in the file are ignored. An exception is
        /// traced with the file name and rethrown, so the task faults rather than yielding a
        /// partial record.
        /// </summary>
        public static async Task<UFFRecord> ReadAsync(string fileName) {
            UFFRecord record = null;

            return await Task.Run(() => {
                try {
                    record = new UFFRecord();

                    using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read)) {
                        // A BinaryReader lets the text header and a following raw byte block come
                        // from one stream; the ReadLine extension below takes one char at a time
                        // instead of buffering ahead like a StreamReader would.
                        using (BinaryReader reader = new BinaryReader(fileStream, Encoding.UTF8)) {
                            if (reader == null) {
                                throw new Exception("file cannot be NULL");
                            }

                            // accumulator counts ordinate numbers parsed across all data lines,
                            // and index counts lines read, with its value choosing which header
                            // field a line holds.
                            int accumulator = 0;
                            int index = 0;
                            int numberBytes = 0;
                            bool reading = true;
                            string line = string.Empty;

                            // Reading stops at the terminating marker, or after the header when in BINARY mode.
                            while (reading && (line = reader.ReadLine()) != null) {
                                switch (index) {
                                    // 58 record marker
                                    case 0: {
                                        // The first line is the delimiter PrepareItems writes
                                        // ahead of each record and carries no fields.
                                        index++;
                                        continue;
                                    }
                                    // binary or ascii?
                                    case 1: {
                                        // A 'b' anywhere on this line selects binary mode. In the
                                        // header PrepareItems writes, 'b' sits at column 6 and the
                                        // byte count is right-aligned in columns 31 to 42, so 1000
                                        // data points show 4000 there.
                                        if (line.Contains('b')) {
                                            int formItem = Convert.ToInt32(line.Substring(7, 6).Trim());
                                            int conItem = Convert.ToInt32(line.Substring(13, 6).Trim());
                                            int bedataItem = Convert.ToInt32(line.Substring(19, 12).Trim());

                                            // This value is kept local to this read.
                                            numberBytes = Convert.ToInt32(line.Substring(31, 12).Trim());

                                            record.IsBinary = true;
                                            break;
                                        } else if (line.Trim().Equals("58")) {
                                            System.Diagnostics.Trace.WriteLine("UFF 58 ASCII file");
                                        }
                                        break;
                                    }
                                    case 2: {
                                        record.Id1 = line.Trim();
                                        break;
                                    }
                                    case 3: {
                                        record.Id2 = line.Trim();
                                        break;
                                    }
                                    case 4: {
                                        record.Id3 = line.Trim();
                                        if (!record.Id3.Equals("NONE", StringComparison.OrdinalIgnoreCase)) {
                                            // DateTime.Parse uses the current culture on the
                                            // untrimmed line, and text it cannot read throws
                                            // FormatException, which the outer catch rethrows.
                                            // Write puts Id3 back without padding when
                                            // IsTimestampSet is true.
                                            record.Timestamp = DateTime.Parse(line);
                                            record.IsTimestampSet = true;
                                        }
                                        break;
                                    }
                                    case 5: {
                                        record.Id4 = line.Trim();
                                        break;
                                    }
                                    case 6: {
                                        record.Id5 = line.Trim();
                                        break;
                                    }
                                    case 7: {
                                        // These offsets cut the 80-character line PrepareItems
                                        // builds; Substring(76, 4) needs at least 80 characters,
                                        // so a shorter line throws ArgumentOutOfRangeException.
                                        // Casts to the enums accept any integer without a range
                                        // check.
                                        record.FunctionType = (FunctionType)Convert.ToInt32(line.Substring(0, 5).Trim());
                                        record.FunctionId = Convert.ToInt32(line.Substring(6, 10).Trim());
                                        record.VersionNumber = Convert.ToInt32(line.Substring(16, 5).Trim());
                                        record.LoadCaseId = Convert.ToInt32(line.Substring(21, 10).Trim());
                                        record.ResponseEntityName = line.Substring(31, 10).Trim();
                                        record.ResponseNode = Convert.ToInt32(line.Substring(41, 10).Trim());
                                        record.ResponseDirection = (Direction)Convert.ToInt32(line.Substring(51, 4).Trim());
                                        record.ReferenceEntityName = line.Substring(56, 10).Trim();
                                        record.ReferenceNode = Convert.ToInt32(line.Substring(66, 10).Trim());
                                        record.ReferenceDirection = (Direction)Convert.ToInt32(line.Substring(76, 4).Trim());
                                        break;
                                    }
                                    case 8: {
                                        // The last field ends at column 69, the length of the line
                                        // PrepareItems writes from three 10-wide integers and
                                        // three 13-wide numbers. InvariantCulture reads '.' as the
                                        // decimal point whatever the machine culture.
                                        record.OrdinateDataType = (DataType)Convert.ToInt32(line.Substring(0, 10).Trim());
                                        record.DataPoints = Convert.ToInt32(line.Substring(11, 10).Trim());
                                        record.AbscissaSpacing = (AbscissaSpacing)Convert.ToInt32(line.Substring(20, 10).Trim());
                                        record.AbscissaMinimum = Convert.ToDouble(line.Substring(30, 13).Trim(), CultureInfo.InvariantCulture);
                                        record.AbscissaIncrement = Convert.ToDouble(line.Substring(43, 13).Trim(), CultureInfo.InvariantCulture);
                                        record.ZAxisValue = Convert.ToDouble(line.Substring(56, 13).Trim(), CultureInfo.InvariantCulture);

                                        // Which lists exist depends on the ordinate type. For real
                                        // types, Values and DoubleValues are allocated. For
                                        // complex types, Values, DoubleValues and ComplexValues
                                        // are allocated.
                                        if (record.OrdinateDataType == DataType.RealSinglePrecision ||
                                            record.OrdinateDataType == DataType.RealDoublePrecision) {
                                            // Use this for ASCII data AND binary data.
                                            record.Values = new List<float>();
                                            record.DoubleValues = new List<double>();
                                        } else if (record.OrdinateDataType == DataType.ComplexSinglePrecision ||
                                                   record.OrdinateDataType == DataType.ComplexDoublePrecision) {
                                            // Only these four ordinate types get lists; data lines
                                            // for any other type reach the default case with null
                                            // lists and throw NullReferenceException.
                                            record.Values = new List<float>();
                                            record.DoubleValues = new List<double>();
                                            record.ComplexValues = new List<Complex>();
                                        }
                                        break;
                                    }
                                    case 9: {
                                        // Cases 9 to 12 share one layout: a 10-wide type code,
                                        // three 5-wide unit exponents, then two 20-wide labels
                                        // after single spaces at columns 25 and 46, so the
                                        // 67-character line from PrepareItems is the shortest that
                                        // Substring(47, 20) accepts.
                                        record.AbscissaSpecificDataType = (SpecificDataType)Convert.ToInt32(line.Substring(0, 10).Trim());
                                        record.AbscissaLengthUnitsExponent = Convert.ToInt32(line.Substring(10, 5).Trim());
                                        record.AbscissaForceUnitsExponent = Convert.ToInt32(line.Substring(15, 5).Trim());
                                        record.AbscissaTempUnitsExponent = Convert.ToInt32(line.Substring(20, 5).Trim());
                                        record.AbscissaAxisLabel = line.Substring(26, 20).Trim();
                                        record.AbscissaAxisUnitsLabel = line.Substring(47, 20).Trim();
                                        break;
                                    }
                                    case 10: {
                                        record.OrdinateNumeratorSpecificDataType = (SpecificDataType)Convert.ToInt32(line.Substring(0, 10).Trim());
                                        record.OrdinateNumeratorLengthUnitsExponent = Convert.ToInt32(line.Substring(10, 5).Trim());
                                        record.OrdinateNumeratorForceUnitsExponent = Convert.ToInt32(line.Substring(15, 5).Trim());
                                        record.OrdinateNumeratorTempUnitsExponent = Convert.ToInt32(line.Substring(20, 5).Trim());
                                        record.OrdinateNumeratorAxisLabel = line.Substring(26, 20).Trim();
                                        record.OrdinateNumeratorAxisUnitsLabel = line.Substring(47, 20).Trim();
                                        break;
                                    }
                                    case 11: {
                                        record.OrdinateDenominatorSpecificDataType = (SpecificDataType)Convert.ToInt32(line.Substring(0, 10).Trim());
                                        record.OrdinateDenominatorLengthUnitsExponent = Convert.ToInt32(line.Substring(10, 5).Trim());
                                        record.OrdinateDenominatorForceUnitsExponent = Convert.ToInt32(line.Substring(15, 5).Trim());
                                        record.OrdinateDenominatorTempUnitsExponent = Convert.ToInt32(line.Substring(20, 5).Trim());
                                        record.OrdinateDenominatorAxisLabel = line.Substring(26, 20).Trim();
                                        record.OrdinateDenominatorAxisUnitsLabel = line.Substring(47, 20).Trim();
                                        break;
                                    }
                                    case 12: {
                                        record.ZAxisSpecificDataType = (SpecificDataType)Convert.ToInt32(line.Substring(0, 10).Trim());
                                        record.ZAxisLengthUnitsExponent = Convert.ToInt32(line.Substring(10, 5).Trim());
                                        record.ZAxisForceUnitsExponent = Convert.ToInt32(line.Substring(15, 5).Trim());
                                        record.ZAxisTempUnitsExponent = Convert.ToInt32(line.Substring(20, 5).Trim());
                                        record.ZAxisAxisLabel = line.Substring(26, 20).Trim();
                                        record.ZAxisAxisUnitsLabel = line.Substring(47, 20).Trim();

                                        // If in binary, then break-out of while loop and proceed to reading binary section,
                                        // otherwise continue with ascii reading.
                                        if (record.IsBinary) {
                                            // The while condition tests reading before calling
                                            // ReadLine, so no further line is consumed and the
                                            // stream stays at the first byte of the binary block.
                                            reading = false;
                                        }

                                        break;
                                    }
                                    default: {
                                        // ReadLine splits on '\n' only, so a line may keep a
                                        // trailing '\r'. It is trimmed before the terminator is
                                        // compared. Header cases get by because they Trim or cut
                                        // fixed columns.
                                        if (line.TrimEnd('\r').Equals("    -1", StringComparison.OrdinalIgnoreCase)) {
                                            // Escape reading loop if terminating character(s) is encountered.
                                            reading = false;
                                        } else {
                                            // Single-precision types, real or complex, fill Values
                                            // from 13-wide fields; complex single data therefore
                                            // stays as a flat list of floats with no pairing.
                                            if (record.OrdinateDataType == DataType.RealSinglePrecision ||
                                                record.OrdinateDataType == DataType.ComplexSinglePrecision) {
                                                // Split keeps only whole 13-character chunks: a
                                                // 78-character line gives 6 values, a 79-character
                                                // line with a trailing '\r' still gives 6, and a
                                                // 26-character last line gives 2.
                                                foreach (var val in Split(line, 13).ToList()) {
                                                    record.Values.Add(Convert.ToSingle(val, CultureInfo.InvariantCulture));
                                                    accumulator++;
                                                }
                                            } else {
                                                // Double-precision fields are 20 wide, so an
                                                // 80-character line yields 4 values and a trailing
                                                // '\r' falls into the dropped remainder.
                                                foreach (var val in Split(line, 20).ToList()) {
                                                    record.DoubleValues.Add(Convert.ToDouble(val, CultureInfo.InvariantCulture));
                                                    accumulator++;
                                                }

                                                if (record.OrdinateDataType == DataType.ComplexDoublePrecision &&
                                                    record.AbscissaSpacing != AbscissaSpacing.Uneven) {
                                                    // Pair each double not yet stored as a complex value.
                                                    for (int i = record.ComplexValues.Count * 2; i + 1 < accumulator; i += 2) {
                                                        record.ComplexValues.Add(new Complex(record.DoubleValues[i],
                                                                                             record.DoubleValues[i + 1]));
                                                    }
                                                }
                                            }
                                        }

                                        break;
                                    }
                                }

                                // index keeps growing past 12 on data lines, so every line after
                                // the header lands in the default case.
                                index++;
                            }

                            // If in binary mode, then move on to reading binary section.
                            if (record.IsBinary) {
                                // The block size is the byte count from the header's columns 31 to
                                // 42; it matches the data only because stopping after case 12
                                // leaves the stream at the start of the block.
                                byte[] buffer = new byte[numberBytes];

                                // One Read call must return the whole block, and a shorter count
                                // is treated as end of file. Bytes after the block, such as the
                                // closing delimiter, are left unread.
                                int totalbyteCount = reader.Read(buffer, 0, buffer.Length);
                                if (totalbyteCount != buffer.Length) {
                                    throw new InvalidOperationException("Encountered premature EOF (in binary section).");
                                }

                                if (record.OrdinateDataType == DataType.RealSinglePrecision ||
                                    record.OrdinateDataType == DataType.ComplexSinglePrecision) {
                                    // Bytes are grouped by index divided by four, bytes 0 to 3, 4
                                    // to 7 and so on, and each group becomes one float in the
                                    // machine byte order of BitConverter, the same order Write
                                    // uses with GetBytes. A block not divisible by four leaves a
                                    // short last group, which ToSingle rejects with
                                    // ArgumentException.
                                    foreach (var item in buffer
                                                         .Select((b, i) => new { b, i })
                                                         .GroupBy(x => x.i / 4)
                                                         .Select(g => g.Select(x => x.b).ToArray())) {
                                        record.Values.Add(BitConverter.ToSingle(item, 0));
                                    }
                                } else {
                                    // Only single-precision blocks are decoded; double types throw
                                    // here after the whole header has already been parsed.
                                    throw new NotImplementedException(string.Format("Reading {0} or {1} has NOT been implemented.",
                                                                                     DataType.RealDoublePrecision,
                                                                                     DataType.ComplexDoublePrecision));
                                }
                            }

                            reader.Close();
                        }
                    }
                } catch (Exception ex) {
                    System.Diagnostics.Trace.WriteLine("UFF.Read(" + fileName + ") threw an exception " + ex.Message + " " + ex.StackTrace);
                    throw;
                }

                return record;
            });
        }

        /// <summary>
        /// Writes every record to fileName, replacing any existing file. For each record the lines
        /// are built under the lock and then written through fresh streams: the first record
        /// creates the file and later ones append. With useBinary the data go as raw floats after
        /// the header lines instead of as text.
        /// </summary>
        public static void Write(List<UFFRecord> records, string fileName, bool useBinary = false) {
            try {
                if (File.Exists(fileName)) {
                    File.Delete(fileName);
                }

                for (int r = 0; r < records.Count; r++) {
                    List<string> lines;
                    lock (_linesLock) {
                        // PrepareItems only sets the static field, so the reference is copied
                        // while the lock is held and the file writing below runs outside the lock.
                        PrepareItems(records[r], useBinary);
                        lines = _uff58Lines;
                    }

                    if (lines == null) {
                        throw new NullReferenceException();
                    }

                    // Write the ASCII (and possibly BINARY) portion of UFF58 element.
                    using (FileStream fileStream = new FileStream(fileName, r == 0 ? FileMode.Create : FileMode.Append)) {
                        using (var streamWriter = new StreamWriter(fileStream)) {
                            foreach (var objLine in lines) {
                                streamWriter.WriteLine(objLine);
                            }
                        }
                    }

                    // If writing binary, open a binary writer for the BINARY portion of UFF58 element.
                    if (useBinary) {
                        using (FileStream fileStream = new FileStream(fileName, FileMode.Append)) {
                            using (BinaryWriter binaryWriter = new BinaryWriter(fileStream)) {
                                // Each float in Values becomes four bytes, while the header byte
                                // count came from DataPoints, so Values.Count must equal
                                // DataPoints for ReadAsync to read the whole block. DoubleValues
                                // and ComplexValues are not written in this mode.
                                foreach (float item in records[r].Values) {
                                    binaryWriter.Write(BitConverter.GetBytes(item));
                                }

                                // Writing the UTF-8 bytes rather than the string keeps the
                                // delimiter as plain text, since BinaryWriter.Write(string) would
                                // prefix it with a length.
                                binaryWriter.Write(Encoding.UTF8.GetBytes($"{_recordStartStop}{Environment.NewLine}"));
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                System.Diagnostics.Trace.WriteLine($"UFF.Write({records}, {fileName}) threw an exception {ex.Message} {ex.StackTrace}");
                throw;
            }
        }

        /// <summary>
        /// Produces the same file as Write, with the text lines written through WriteLineAsync;
        /// deleting the old file, PrepareItems and the binary block run synchronously, and the lock
        /// holds no await.
        /// </summary>
        public static async Task WriteAsync(List<UFFRecord> records, string fileName, bool useBinary = false) {
            try {
                if (File.Exists(fileName)) {
                    File.Delete(fileName);
                }

                for (int r = 0; r < records.Count; r++) {
                    // Lines are prepared under a lock shared with Write, and each call keeps its
                    // own list.
                    List<string> lines;
                    lock (_linesLock) {
                        PrepareItems(records[r], useBinary);
                        lines = _uff58Lines;
                    }

                    if (lines == null) {
                        throw new NullReferenceException();
                    }

                    // Write the ASCII (and possibly BINARY) portion of UFF58 element.
                    using (FileStream fileStream = new FileStream(fileName, r == 0 ? FileMode.Create : FileMode.Append)) {
                        using (var streamWriter = new StreamWriter(fileStream)) {
                            foreach (var objLine in lines) {
                                await streamWriter.WriteLineAsync(objLine);
                            }
                        }
                    }

                    // If writing binary, open a binary writer for the BINARY portion of UFF58 element.
                    if (useBinary) {
                        using (FileStream fileStream = new FileStream(fileName, FileMode.Append)) {
                            using (BinaryWriter binaryWriter = new BinaryWriter(fileStream)) {
                                foreach (float item in records[r].Values) {
                                    binaryWriter.Write(BitConverter.GetBytes(item));
                                }

                                binaryWriter.Write(Encoding.UTF8.GetBytes($"{_recordStartStop}{Environment.NewLine}"));
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                System.Diagnostics.Trace.WriteLine($"UFF.WriteAsync({records}, {fileName}) threw an exception {ex.Message} {ex.StackTrace}");
                throw;
            }
        }

        /// <summary>
        /// Builds all lines for one record into _uff58Lines: the delimiter, the binary or ASCII
        /// "58" line, five ID lines, six fixed-column header lines and, in ASCII mode, the data
        /// lines and a closing delimiter. Both callers hold _linesLock around the call.
        /// </summary>
        private static void PrepareItems(UFFRecord record, bool useBinary = false) {
            // Prepare lines for writing to file.
            _uff58Lines = new List<string> { _recordStartStop };
            _numberBytes = record.DataPoints * 4;

            // The binary header left-aligns "    58" in 6 columns, puts 'b' at column 6, then
            // fields 6, 6, 12 and 12 wide, the last holding _numberBytes, such as 2048 for 512
            // points; ASCII mode pads "    58" to 80 columns.
            _uff58Lines.Add(useBinary ? $"{"    58",-6}b{1,6}{2,6}{"11",12}{_numberBytes,12}{"0",6}{"0",6}{"0",12}{"0",12}" : $"{"    58",-80}");
            _uff58Lines.Add($"{record.Id1,-80}");
            _uff58Lines.Add($"{record.Id2,-80}");
            // With a timestamp the ID is written unpadded; otherwise it is padded to 80, and a
            // null becomes 80 blanks.
            _uff58Lines.Add(record.IsTimestampSet ? record.Id3 ?? "" : $"{record.Id3,-80}");
            _uff58Lines.Add($"{record.Id4,-80}");
            _uff58Lines.Add($"{record.Id5,-80}");
            // The single spaces after LoadCaseId and after the response direction put the entity
            // names at columns 31 and 56, where ReadAsync cuts them, for an 80-character line.
            _uff58Lines.Add($"{(int)record.FunctionType,5}{record.FunctionId,10}{record.VersionNumber,5}{record.LoadCaseId,10} " +
                $"{record.ResponseEntityName,10}{record.ResponseNode,10}{(int)record.ResponseDirection,4} " +
                $"{record.ReferenceEntityName,10}{record.ReferenceNode,10}{(int)record.ReferenceDirection,4}");
            // Three 13-wide numbers follow three 10-wide integers, giving the 69 columns case 8
            // reads.
            _uff58Lines.Add($"{(int)record.OrdinateDataType,10}{record.DataPoints,10}{(int)record.AbscissaSpacing,10}" +
                string.Format(CultureInfo.InvariantCulture, "{0,13:" + _dataFormat + "}", record.AbscissaMinimum) +
                string.Format(CultureInfo.InvariantCulture, "{0,13:" + _dataFormat + "}", record.AbscissaIncrement) +
                string.Format(CultureInfo.InvariantCulture, "{0,13:" + _dataFormat + "}", record.ZAxisValue));
            _uff58Lines.Add($"{(int)record.AbscissaSpecificDataType,10}{record.AbscissaLengthUnitsExponent,5}" +
                $"{record.AbscissaForceUnitsExponent,5}" +
                $"{record.AbscissaTempUnitsExponent,5} {record.AbscissaAxisLabel,-20} " +
                $"{record.AbscissaAxisUnitsLabel,-20}");
            _uff58Lines.Add($"{(int)record.OrdinateNumeratorSpecificDataType,10}{record.OrdinateNumeratorLengthUnitsExponent,5}" +
                $"{record.OrdinateNumeratorForceUnitsExponent,5}" +
                $"{record.OrdinateNumeratorTempUnitsExponent,5} {record.OrdinateNumeratorAxisLabel,-20} " +
                $"{record.OrdinateNumeratorAxisUnitsLabel,-20}");
            _uff58Lines.Add($"{(int)record.OrdinateDenominatorSpecificDataType,10}{record.OrdinateDenominatorLengthUnitsExponent,5}" +
                $"{record.OrdinateDenominatorForceUnitsExponent,5}" +
                $"{record.OrdinateDenominatorTempUnitsExponent,5} {record.OrdinateDenominatorAxisLabel,-20} " +
                $"{record.OrdinateDenominatorAxisUnitsLabel,-20}");
            _uff58Lines.Add($"{(int)record.ZAxisSpecificDataType,10}{record.ZAxisLengthUnitsExponent,5}" +
                $"{record.ZAxisForceUnitsExponent,5}" +
                $"{record.ZAxisTempUnitsExponent,5} {record.ZAxisAxisLabel,-20} " +
                $"{record.ZAxisAxisUnitsLabel,-20}");

            // Data values are written as ASCII lines only when not writing binary.
            if (!useBinary) {
                StringBuilder builder = new StringBuilder();

                // Eight values give one 78-character line of six and then, at the last item, a
                // 26-character line of two. When the count is a multiple of six, the 78 check
                // empties the builder first, so the last-item check adds no blank line.
                if (record.OrdinateDataType == DataType.RealSinglePrecision) {
                    for (int item = 0; item < record.Values.Count; item++) {
                        builder.Append($"{record.Values[item].ToString(_dataFormat, CultureInfo.InvariantCulture),13}");

                        // This bases the next line off the previous segment length.
                        if (builder.Length == 78) {      // Maximum 6 values per line, see enum table 2411:8-3.
                            _uff58Lines.Add(builder.ToString());
                            builder.Clear();
                        }

                        // If this is the last iteration then make sure no items are missed.
                        if (item == record.Values.Count - 1 && !string.IsNullOrEmpty(builder.ToString())) {
                            _uff58Lines.Add(builder.ToString());
                        }
                    }
                } else if (record.OrdinateDataType == DataType.RealDoublePrecision) {
                    // Five values give an 80-character line of four and then a 20-character line
                    // of one; the combined check flushes in either case.
                    for (int item = 0; item < record.DoubleValues.Count; item++) {
                        builder.Append($"{record.DoubleValues[item].ToString(_complexDataFormat, CultureInfo.InvariantCulture),20}");

                        // Maximum 4 values per line, the last line takes what is left.
                        if (builder.Length == 80 || item == record.DoubleValues.Count - 1) {
                            _uff58Lines.Add(builder.ToString());
                            builder.Clear();
                        }
                    }
                } else if (record.OrdinateDataType == DataType.ComplexDoublePrecision) {
                    // Each complex value takes 40 columns, real part then imaginary part, so two
                    // values fill one 80-column line.
                    if (record.AbscissaSpacing == AbscissaSpacing.Even) {
                        for (int item = 0; item < record.ComplexValues.Count; item++) {
                            builder.Append($"{record.ComplexValues[item].Real.ToString(_complexDataFormat, CultureInfo.InvariantCulture),20}{record.ComplexValues[item].Imaginary.ToString(_complexDataFormat, CultureInfo.InvariantCulture),20}");

                            // This bases the next line off the previous segment length.
                            if (builder.Length == 80) {      // Maximum 2 values per line, see enum table 2411:8-3.
                                _uff58Lines.Add(builder.ToString());
                                builder.Clear();
                            }

                            // If this is the last iteration then make sure no items are missed.
                            if (item == record.ComplexValues.Count - 1 && builder.Length > 0) {
                                _uff58Lines.Add(builder.ToString());
                            }
                        }
                    } else {
                        throw new NotImplementedException("AbscissaSpacing.Uneven has NOT been implemented.");
                    }
                }

                // In ASCII mode the closing delimiter is added here; in binary mode Write appends
                // it after the bytes instead.
                _uff58Lines.Add(_recordStartStop);
            }
        }

        /// <summary>
        /// Cuts str into Length / chunkSize whole chunks and drops any remainder, so a string
        /// shorter than chunkSize yields nothing.
        /// </summary>
        private static IEnumerable<string> Split(string str, int chunkSize) {
            return Enumerable.Range(0, str.Length / chunkSize).Select(i => str.Substring(i * chunkSize, chunkSize));
        }

        /// <summary>
        /// Returns the characters up to '\n' without it, keeping any '\r', or null at end of
        /// stream. Taking one char at a time leaves the underlying stream just past the newline, so
        /// raw bytes can be read next.
        /// </summary>
        internal static string ReadLine(this BinaryReader reader) {
            if (reader == null) {
                throw new ArgumentNullException(nameof(reader));
            }

            if (reader.IsEndOfStream()) {
                return null;
            }

            var sb = new StringBuilder();
            while (true) {
                char ch;
                if (!ReadChar(reader, out ch)) {
                    break;
                }

                if (ch == '\n') {
                    return sb.ToString();
                }

                sb.Append(ch);
            }

            // Reached only at end of stream: an unterminated last line is returned, and an empty
            // remainder gives null.
            return (sb.Length > 0 ? sb.ToString() : null);
        }

        /// <summary>
        /// Checking for end first makes end of stream return false instead of BinaryReader.ReadChar
        /// throwing EndOfStreamException.
        /// </summary>
        private static bool ReadChar(BinaryReader reader, out char c) {
            c = '\0';
            if (reader.IsEndOfStream()) {
                return false;
            }

            c = reader.ReadChar();
            return true;
        }

        /// <summary>
        /// Compares the base stream's Position with its Length, so the stream must support seeking,
        /// as a FileStream does.
        /// </summary>
        private static bool IsEndOfStream(this BinaryReader reader) {
            return reader.BaseStream.Position == reader.BaseStream.Length;
        }
    }
}
