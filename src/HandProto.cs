#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages
/// <summary>
/// Hand: one per hand, carried in KsProtoInfo as kslefthandproto (field 3) and ksrighthandproto
/// (field 4).
/// </summary>
public sealed class HandProto : pb::IMessage<HandProto> {
  private static readonly pb::MessageParser<HandProto> _parser = new pb::MessageParser<HandProto>(() => new HandProto());

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<HandProto> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 5 is the last message in KsProtoInfo.proto, after FaceProto (3) and BodyProto (4).
    get { return global::KsProtoInfoReflection.Descriptor.MessageTypes[5]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  /// <summary>
  /// valid tag: 1
  /// </summary>
  public const int ValidFieldNumber = 1;
  private float valid_;

  /// <summary>
  /// one_hand_gesture_type tag: 2
  /// </summary>
  public const int OneHandGestureTypeFieldNumber = 2;
  private int oneHandGestureType_;

  /// <summary>
  /// two_hand_gesture_type tag: 3
  /// </summary>
  public const int TwoHandGestureTypeFieldNumber = 3;
  private int twoHandGestureType_;

  /// <summary>
  /// two_hand_gesture_confidence tag: 4
  /// </summary>
  public const int TwoHandGestureConfidenceFieldNumber = 4;
  private float twoHandGestureConfidence_;

  /// <summary>
  /// hands_gesture_confidence tag: 5
  /// </summary>
  public const int HandsGestureConfidenceFieldNumber = 5;
  private float handsGestureConfidence_;

  /// <summary>
  /// rot tag: 6
  /// </summary>
  public const int RotFieldNumber = 6;
  private static readonly pb::FieldCodec<float> _repeated_rot_codec
      = pb::FieldCodec.ForFloat(50);
  private readonly pbc::RepeatedField<float> rot_ = new pbc::RepeatedField<float>();

  /// <summary>
  /// root_rot tag: 7
  /// </summary>
  public const int RootRotFieldNumber = 7;
  private static readonly pb::FieldCodec<float> _repeated_rootRot_codec
      = pb::FieldCodec.ForFloat(58);
  private readonly pbc::RepeatedField<float> rootRot_ = new pbc::RepeatedField<float>();

  /// <summary>
  /// root_pos tag: 8
  /// </summary>
  public const int RootPosFieldNumber = 8;
  private static readonly pb::FieldCodec<float> _repeated_rootPos_codec
      = pb::FieldCodec.ForFloat(66);
  private readonly pbc::RepeatedField<float> rootPos_ = new pbc::RepeatedField<float>();

  /// <summary>
  /// id tag: 9 (a repeated float in the schema, not an integer)
  /// </summary>
  public const int IdFieldNumber = 9;
  private static readonly pb::FieldCodec<float> _repeated_id_codec
      = pb::FieldCodec.ForFloat(74);
  private readonly pbc::RepeatedField<float> id_ = new pbc::RepeatedField<float>();

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public HandProto() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public HandProto(HandProto other) : this() {
    valid_ = other.valid_;
    oneHandGestureType_ = other.oneHandGestureType_;
    twoHandGestureType_ = other.twoHandGestureType_;
    twoHandGestureConfidence_ = other.twoHandGestureConfidence_;
    handsGestureConfidence_ = other.handsGestureConfidence_;
    rot_ = other.rot_.Clone();
    rootRot_ = other.rootRot_.Clone();
    rootPos_ = other.rootPos_.Clone();
    id_ = other.id_.Clone();
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public HandProto Clone() {
    return new HandProto(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public float Valid {
    get { return valid_; }
    set {
      valid_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int OneHandGestureType {
    get { return oneHandGestureType_; }
    set {
      oneHandGestureType_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int TwoHandGestureType {
    get { return twoHandGestureType_; }
    set {
      twoHandGestureType_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public float TwoHandGestureConfidence {
    get { return twoHandGestureConfidence_; }
    set {
      twoHandGestureConfidence_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public float HandsGestureConfidence {
    get { return handsGestureConfidence_; }
    set {
      handsGestureConfidence_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<float> Rot {
    get { return rot_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<float> RootRot {
    get { return rootRot_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<float> RootPos {
    get { return rootPos_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<float> Id {
    get { return id_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as HandProto);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(HandProto other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (Valid != other.Valid) return false;
    if (OneHandGestureType != other.OneHandGestureType) return false;
    if (TwoHandGestureType != other.TwoHandGestureType) return false;
    if (TwoHandGestureConfidence != other.TwoHandGestureConfidence) return false;
    if (HandsGestureConfidence != other.HandsGestureConfidence) return false;
    if(!rot_.Equals(other.rot_)) return false;
    if(!rootRot_.Equals(other.rootRot_)) return false;
    if(!rootPos_.Equals(other.rootPos_)) return false;
    if(!id_.Equals(other.id_)) return false;
    return true;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    int hash = 1;
    if (Valid != 0F) hash ^= Valid.GetHashCode();
    if (OneHandGestureType != 0) hash ^= OneHandGestureType.GetHashCode();
    if (TwoHandGestureType != 0) hash ^= TwoHandGestureType.GetHashCode();
    if (TwoHandGestureConfidence != 0F) hash ^= TwoHandGestureConfidence.GetHashCode();
    if (HandsGestureConfidence != 0F) hash ^= HandsGestureConfidence.GetHashCode();
    hash ^= rot_.GetHashCode();
    hash ^= rootRot_.GetHashCode();
    hash ^= rootPos_.GetHashCode();
    hash ^= id_.GetHashCode();
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    // 13, 37 and 45 are fields 1, 4 and 5 as fixed32 floats; 16 and 24 are fields 2 and 3 as
    // varints. Zero values are not written.
    if (Valid != 0F) {
      output.WriteRawTag(13);
      output.WriteFloat(Valid);
    }
    if (OneHandGestureType != 0) {
      output.WriteRawTag(16);
      output.WriteInt32(OneHandGestureType);
    }
    if (TwoHandGestureType != 0) {
      output.WriteRawTag(24);
      output.WriteInt32(TwoHandGestureType);
    }
    if (TwoHandGestureConfidence != 0F) {
      output.WriteRawTag(37);
      output.WriteFloat(TwoHandGestureConfidence);
    }
    if (HandsGestureConfidence != 0F) {
      output.WriteRawTag(45);
      output.WriteFloat(HandsGestureConfidence);
    }
    rot_.WriteTo(output, _repeated_rot_codec);
    rootRot_.WriteTo(output, _repeated_rootRot_codec);
    rootPos_.WriteTo(output, _repeated_rootPos_codec);
    id_.WriteTo(output, _repeated_id_codec);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (Valid != 0F) {
      size += 1 + 4;
    }
    if (OneHandGestureType != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(OneHandGestureType);
    }
    if (TwoHandGestureType != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(TwoHandGestureType);
    }
    if (TwoHandGestureConfidence != 0F) {
      size += 1 + 4;
    }
    if (HandsGestureConfidence != 0F) {
      size += 1 + 4;
    }
    size += rot_.CalculateSize(_repeated_rot_codec);
    size += rootRot_.CalculateSize(_repeated_rootRot_codec);
    size += rootPos_.CalculateSize(_repeated_rootPos_codec);
    size += id_.CalculateSize(_repeated_id_codec);
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(HandProto other) {
    if (other == null) {
      return;
    }
    if (other.Valid != 0F) {
      Valid = other.Valid;
    }
    if (other.OneHandGestureType != 0) {
      OneHandGestureType = other.OneHandGestureType;
    }
    if (other.TwoHandGestureType != 0) {
      TwoHandGestureType = other.TwoHandGestureType;
    }
    if (other.TwoHandGestureConfidence != 0F) {
      TwoHandGestureConfidence = other.TwoHandGestureConfidence;
    }
    if (other.HandsGestureConfidence != 0F) {
      HandsGestureConfidence = other.HandsGestureConfidence;
    }
    // Lists are appended, as in FaceProto and BodyProto.
    rot_.Add(other.rot_);
    rootRot_.Add(other.rootRot_);
    rootPos_.Add(other.rootPos_);
    id_.Add(other.id_);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          input.SkipLastField();
          break;
        case 13: {
          Valid = input.ReadFloat();
          break;
        }
        case 16: {
          OneHandGestureType = input.ReadInt32();
          break;
        }
        case 24: {
          TwoHandGestureType = input.ReadInt32();
          break;
        }
        case 37: {
          TwoHandGestureConfidence = input.ReadFloat();
          break;
        }
        case 45: {
          HandsGestureConfidence = input.ReadFloat();
          break;
        }
        // Each list accepts its packed tag (wire type 2) and its single-float tag (wire type 5).
        case 50:
        case 53: {
          rot_.AddEntriesFrom(input, _repeated_rot_codec);
          break;
        }
        case 58:
        case 61: {
          rootRot_.AddEntriesFrom(input, _repeated_rootRot_codec);
          break;
        }
        case 66:
        case 69: {
          rootPos_.AddEntriesFrom(input, _repeated_rootPos_codec);
          break;
        }
        case 74:
        case 77: {
          id_.AddEntriesFrom(input, _repeated_id_codec);
          break;
        }
      }
    }
  }
}

#endregion


#endregion Designer generated code
