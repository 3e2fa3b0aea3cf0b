/*
 * Holds a protobuf request with two text fields and one unsigned integer field, and converts it to
 * and from the protobuf wire format. Writing and size calculation both skip any field still at its
 * default (empty string or 0), so the two must agree on which fields appear. Parsing reads tags
 * until the input ends, stores the three known fields, and keeps every other field in an
 * unknown-field set so it is written back out unchanged. Merging copies only the non-default
 * values from the other message, and equality compares those unknown fields as well.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;
namespace IxveTo.grpc {

  #region Messages
  [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
  public sealed class SetDateTimeRequest : pb::IMessage<SetDateTimeRequest>
      , pb::IBufferMessage
    {
    /// <summary>
    /// Shared by the static Parser property; the factory gives each parse a fresh empty instance to
    /// fill.
    /// </summary>
    private static readonly pb::MessageParser<SetDateTimeRequest> _parser = new pb::MessageParser<SetDateTimeRequest>(() => new SetDateTimeRequest());
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "timezone_id" field.</summary>
    public const int TimezoneIdFieldNumber = 1;

    /// <summary>Field number for the "utc_offset" field.</summary>
    public const int UtcOffsetFieldNumber = 2;

    /// <summary>Field number for the "unix_time_seconds" field.</summary>
    public const int UnixTimeSecondsFieldNumber = 3;
    private uint unixTimeSeconds_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<SetDateTimeRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 6 selects this message's descriptor from the reflection class's list of message
      // types, so it depends on the message's position in that list.
      get { return global::IxveTo.grpc.CamServerReflection.Descriptor.MessageTypes[6]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    private string timezoneId_ = "";
    private string utcOffset_ = "";
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SetDateTimeRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SetDateTimeRequest(SetDateTimeRequest other) : this() {
      timezoneId_ = other.timezoneId_;
      utcOffset_ = other.utcOffset_;
      unixTimeSeconds_ = other.unixTimeSeconds_;
      // Strings are immutable and can be shared, but the unknown-field set is cloned so later
      // changes to the copy leave the source untouched.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SetDateTimeRequest Clone() {
      return new SetDateTimeRequest(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string TimezoneId {
      get { return timezoneId_; }
      set {
        // Null is rejected with an exception; assign an empty string to clear the field, which
        // also leaves it off the wire.
        timezoneId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string UtcOffset {
      get { return utcOffset_; }
      set {
        utcOffset_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint UnixTimeSeconds {
      get { return unixTimeSeconds_; }
      set {
        unixTimeSeconds_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as SetDateTimeRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(SetDateTimeRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (TimezoneId != other.TimezoneId) return false;
      if (UtcOffset != other.UtcOffset) return false;
      if (UnixTimeSeconds != other.UnixTimeSeconds) return false;
      // Fields not recognised while parsing also count, so two messages with the same known values
      // can still be unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // Default values add nothing to the hash, which stays consistent with Equals because equal
      // messages share the same defaults.
      if (TimezoneId.Length != 0) hash ^= TimezoneId.GetHashCode();
      if (UtcOffset.Length != 0) hash ^= UtcOffset.GetHashCode();
      if (UnixTimeSeconds != 0) hash ^= UnixTimeSeconds.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Returns the JSON diagnostic form, which the DebuggerDisplay attribute on the class also
      // shows.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (TimezoneId.Length != 0) {
        // Tag 10 is (field 1 << 3) | wire type 2, meaning a length-prefixed value.
        output.WriteRawTag(10);
        output.WriteString(TimezoneId);
      }
      if (UtcOffset.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(UtcOffset);
      }
      if (UnixTimeSeconds != 0) {
        // Tag 24 is (field 3 << 3) | wire type 0, a varint; values from 1 to 127 take a single
        // byte.
        output.WriteRawTag(24);
        output.WriteUInt32(UnixTimeSeconds);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (TimezoneId.Length != 0) {
        // One byte for the tag plus the length prefix and UTF-8 bytes; for "UTC" that is 1 + 1 + 3
        // = 5 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(TimezoneId);
      }
      if (UtcOffset.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(UtcOffset);
      }
      if (UnixTimeSeconds != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(UnixTimeSeconds);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      // An all-default message with no unknown fields has size 0 and writes no bytes.
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(SetDateTimeRequest other) {
      // A null source is ignored rather than treated as an error.
      if (other == null) {
        return;
      }
      // Empty strings and 0 are not copied, so merging can never reset a field back to its
      // default.
      if (other.TimezoneId.Length != 0) {
        TimezoneId = other.TimezoneId;
      }
      if (other.UtcOffset.Length != 0) {
        UtcOffset = other.UtcOffset;
      }
      if (other.UnixTimeSeconds != 0) {
        UnixTimeSeconds = other.UnixTimeSeconds;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 marks the end of a group.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // Unrecognised tags are stored and not dropped, so fields this class does not know
            // about survive a parse and write round trip.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // If the same field occurs more than once, each read overwrites the previous value, so
            // the last one wins.
            TimezoneId = input.ReadString();
            break;
          }
          case 18: {
            UtcOffset = input.ReadString();
            break;
          }
          case 24: {
            UnixTimeSeconds = input.ReadUInt32();
            break;
          }
        }
      }
    }
  }

  #endregion Messages

}
#endregion Designer generated code
