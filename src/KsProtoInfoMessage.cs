/*
 * Holds a protobuf message with four optional sub-messages (a face, a body and two hands) and a
 * timestamp string. Parser builds instances and fills them through MergeFrom(CodedInputStream),
 * while WriteTo and CalculateSize turn an instance back into wire bytes and must agree byte for
 * byte. A null sub-message means the field is absent and is skipped by equality, hashing, writing
 * and merging, while the string field is never null and counts as absent when empty. Clone
 * deep-copies each sub-message, so a copy can be changed without affecting the source.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages
public sealed class KsProtoInfo : pb::IMessage<KsProtoInfo> {
  /// <summary>
  /// Shared factory; each parse starts from a fresh empty instance made by the lambda.
  /// </summary>
  private static readonly pb::MessageParser<KsProtoInfo> _parser = new pb::MessageParser<KsProtoInfo>(() => new KsProtoInfo());

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<KsProtoInfo> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 2 picks the third message type declared in the KsProtoInfoReflection descriptor, so it
    // must follow the declaration order there.
    get { return global::KsProtoInfoReflection.Descriptor.MessageTypes[2]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public KsProtoInfo() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public KsProtoInfo(KsProtoInfo other) : this() {
    // Each present sub-message is cloned rather than shared, so later changes to the copy leave
    // other untouched; absent ones stay null.
    Ksfaceproto = other.ksfaceproto_ != null ? other.Ksfaceproto.Clone() : null;
    Ksbodyproto = other.ksbodyproto_ != null ? other.Ksbodyproto.Clone() : null;
    Kslefthandproto = other.kslefthandproto_ != null ? other.Kslefthandproto.Clone() : null;
    Ksrighthandproto = other.ksrighthandproto_ != null ? other.Ksrighthandproto.Clone() : null;
    // Strings are immutable, so copying the reference is enough.
    debugTimestamp_ = other.debugTimestamp_;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public KsProtoInfo Clone() {
    return new KsProtoInfo(this);
  }

  /// <summary>Field number for the "ksfaceproto" field.</summary>
  public const int KsfaceprotoFieldNumber = 1;
  private FaceProto ksfaceproto_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public FaceProto Ksfaceproto {
    get { return ksfaceproto_; }
    // Null is accepted and means the field is absent on the wire.
    set {
      ksfaceproto_ = value;
    }
  }

  /// <summary>Field number for the "ksbodyproto" field.</summary>
  public const int KsbodyprotoFieldNumber = 2;
  private BodyProto ksbodyproto_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public BodyProto Ksbodyproto {
    get { return ksbodyproto_; }
    set {
      ksbodyproto_ = value;
    }
  }

  /// <summary>Field number for the "kslefthandproto" field.</summary>
  public const int KslefthandprotoFieldNumber = 3;
  private HandProto kslefthandproto_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public HandProto Kslefthandproto {
    get { return kslefthandproto_; }
    set {
      kslefthandproto_ = value;
    }
  }

  /// <summary>Field number for the "ksrighthandproto" field.</summary>
  public const int KsrighthandprotoFieldNumber = 4;
  private HandProto ksrighthandproto_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public HandProto Ksrighthandproto {
    get { return ksrighthandproto_; }
    set {
      ksrighthandproto_ = value;
    }
  }

  /// <summary>Field number for the "DebugTimestamp" field.</summary>
  public const int DebugTimestampFieldNumber = 5;
  /// <summary>
  /// Starts empty so DebugTimestamp is never null; an empty value is treated as unset.
  /// </summary>
  private string debugTimestamp_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string DebugTimestamp {
    get { return debugTimestamp_; }
    set {
      // Null throws ArgumentNullException, which keeps the never-null rule that WriteTo,
      // CalculateSize and GetHashCode depend on when they read Length.
      debugTimestamp_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as KsProtoInfo);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(KsProtoInfo other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // object.Equals treats two nulls as equal and a null versus a present sub-message as unequal,
    // then defers to the sub-message's own Equals.
    if (!object.Equals(Ksfaceproto, other.Ksfaceproto)) return false;
    if (!object.Equals(Ksbodyproto, other.Ksbodyproto)) return false;
    if (!object.Equals(Kslefthandproto, other.Kslefthandproto)) return false;
    if (!object.Equals(Ksrighthandproto, other.Ksrighthandproto)) return false;
    if (DebugTimestamp != other.DebugTimestamp) return false;
    return true;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // Starts at 1 and XORs in only present fields, so equal messages hash alike; XOR ignores field
    // order, so two messages that differ only by swapped equal-hash hands can collide.
    int hash = 1;
    if (ksfaceproto_ != null) hash ^= Ksfaceproto.GetHashCode();
    if (ksbodyproto_ != null) hash ^= Ksbodyproto.GetHashCode();
    if (kslefthandproto_ != null) hash ^= Kslefthandproto.GetHashCode();
    if (ksrighthandproto_ != null) hash ^= Ksrighthandproto.GetHashCode();
    if (DebugTimestamp.Length != 0) hash ^= DebugTimestamp.GetHashCode();
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    if (ksfaceproto_ != null) {
      // Tag 10 is (field 1 << 3) | wire type 2 (length-delimited); likewise 18, 26, 34 and 42 are
      // fields 2 to 5, e.g. (5 << 3) | 2 = 42.
      output.WriteRawTag(10);
      output.WriteMessage(Ksfaceproto);
    }
    if (ksbodyproto_ != null) {
      output.WriteRawTag(18);
      output.WriteMessage(Ksbodyproto);
    }
    if (kslefthandproto_ != null) {
      output.WriteRawTag(26);
      output.WriteMessage(Kslefthandproto);
    }
    if (ksrighthandproto_ != null) {
      output.WriteRawTag(34);
      output.WriteMessage(Ksrighthandproto);
    }
    if (DebugTimestamp.Length != 0) {
      output.WriteRawTag(42);
      output.WriteString(DebugTimestamp);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (ksfaceproto_ != null) {
      // Each tag is below 128, so it fits in one varint byte, hence the 1; ComputeMessageSize
      // includes the length prefix as well as the body.
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Ksfaceproto);
    }
    if (ksbodyproto_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Ksbodyproto);
    }
    if (kslefthandproto_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Kslefthandproto);
    }
    if (ksrighthandproto_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Ksrighthandproto);
    }
    if (DebugTimestamp.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(DebugTimestamp);
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(KsProtoInfo other) {
    // A null source is a no-op rather than an error.
    if (other == null) {
      return;
    }
    if (other.ksfaceproto_ != null) {
      if (ksfaceproto_ == null) {
        Ksfaceproto = new global::FaceProto();
      }
      // Present sub-messages are merged into the existing one field by field rather than replacing
      // it, so values already set here and absent in other survive.
      Ksfaceproto.MergeFrom(other.Ksfaceproto);
    }
    if (other.ksbodyproto_ != null) {
      if (ksbodyproto_ == null) {
        Ksbodyproto = new global::BodyProto();
      }
      Ksbodyproto.MergeFrom(other.Ksbodyproto);
    }
    if (other.kslefthandproto_ != null) {
      if (kslefthandproto_ == null) {
        Kslefthandproto = new global::HandProto();
      }
      Kslefthandproto.MergeFrom(other.Kslefthandproto);
    }
    if (other.ksrighthandproto_ != null) {
      if (ksrighthandproto_ == null) {
        Ksrighthandproto = new global::HandProto();
      }
      Ksrighthandproto.MergeFrom(other.Ksrighthandproto);
    }
    // An empty string in other cannot clear a value here; only a non-empty one overwrites.
    if (other.DebugTimestamp.Length != 0) {
      DebugTimestamp = other.DebugTimestamp;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of input, which ends the loop.
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        default:
          // Unrecognised fields are skipped and not kept, so a later WriteTo does not emit them.
          input.SkipLastField();
          break;
        case 10: {
          // The field is created before ReadMessage fills it in place; if the same tag appears
          // again, its bytes merge into that existing instance.
          if (ksfaceproto_ == null) {
            Ksfaceproto = new global::FaceProto();
          }
          input.ReadMessage(ksfaceproto_);
          break;
        }
        case 18: {
          if (ksbodyproto_ == null) {
            Ksbodyproto = new global::BodyProto();
          }
          input.ReadMessage(ksbodyproto_);
          break;
        }
        case 26: {
          if (kslefthandproto_ == null) {
            Kslefthandproto = new global::HandProto();
          }
          input.ReadMessage(kslefthandproto_);
          break;
        }
        case 34: {
          if (ksrighthandproto_ == null) {
            Ksrighthandproto = new global::HandProto();
          }
          input.ReadMessage(ksrighthandproto_);
          break;
        }
        case 42: {
          // When the tag repeats, the last string read wins.
          DebugTimestamp = input.ReadString();
          break;
        }
      }
    }
  }

}

#endregion
