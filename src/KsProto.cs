/*
 * Two protobuf messages are defined here: FaceProto holds an int track id, three float angles and
 * four float lists, and BodyProto holds one float and three float lists. Each class has three
 * paths that must agree on the same wire tags: MergeFrom(CodedInputStream) reads, WriteTo writes
 * and CalculateSize predicts the byte count. Scalars equal to zero are skipped when writing,
 * sizing, hashing and merging from another message, so a zero value cannot be told apart from an
 * unset one. Both classes look up their descriptor in KsProtoInfoReflection by position.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages
/// <summary>
/// 表情
/// </summary>
public sealed class FaceProto : pb::IMessage<FaceProto> {
  /// <summary>
  /// The parser's factory makes a fresh empty FaceProto for each parse, and the parser then fills
  /// it through MergeFrom(CodedInputStream).
  /// </summary>
  private static readonly pb::MessageParser<FaceProto> _parser = new pb::MessageParser<FaceProto>(() => new FaceProto());

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<FaceProto> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 3 is this message's position in the KsProtoInfoReflection file descriptor, so
    // reordering messages in that schema makes this return the wrong type.
    get { return global::KsProtoInfoReflection.Descriptor.MessageTypes[3]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  /// <summary>
  /// 人脸 tag: 1
  /// </summary>
  public const int TrackIdFieldNumber = 1;
  private int trackId_;

  /// <summary>
  /// 表情系数 tag: 2
  /// </summary>
  public const int ExpressionsFieldNumber = 2;
  /// <summary>
  /// Tag 18 is field 2 shifted left three bits with wire type 2, so the floats are written as one
  /// packed, length-prefixed block rather than one tag per value.
  /// </summary>
  private static readonly pb::FieldCodec<float> _repeated_expressions_codec
      = pb::FieldCodec.ForFloat(18);
  private readonly pbc::RepeatedField<float> expressions_ = new pbc::RepeatedField<float>();

  /// <summary>
  /// 欧拉角-Pitch tag: 3
  /// </summary>
  public const int PitchFieldNumber = 3;
  private float pitch_;

  /// <summary>
  /// 欧拉角-yaw tag: 4
  /// </summary>
  public const int YawFieldNumber = 4;
  private float yaw_;

  /// <summary>
  /// 欧拉角-roll tag: 5
  /// </summary>
  public const int RollFieldNumber = 5;
  private float roll_;

  /// <summary>
  /// 头部四元数 tag: 6
  /// </summary>
  public const int HeadRotFieldNumber = 6;
  /// <summary>
  /// Tag 50 is (6 &lt;&lt; 3) | 2, which is field 6 written packed.
  /// </summary>
  private static readonly pb::FieldCodec<float> _repeated_headRot_codec
      = pb::FieldCodec.ForFloat(50);
  private readonly pbc::RepeatedField<float> headRot_ = new pbc::RepeatedField<float>();

  /// <summary>
  /// 眼球数据 tag: 7
  /// </summary>
  public const int PsdWelteriaEyeDataFieldNumber = 7;
  /// <summary>
  /// Tag 58 is (7 &lt;&lt; 3) | 2, which is field 7 written packed.
  /// </summary>
  private static readonly pb::FieldCodec<float> _repeated_psdWelteriaEyeData_codec
      = pb::FieldCodec.ForFloat(58);
  private readonly pbc::RepeatedField<float> psdWelteriaEyeData_ = new pbc::RepeatedField<float>();

  /// <summary>
  /// VRM 眼球旋转数据 tag: 8
  /// </summary>
  public const int VrmEyeRotFieldNumber = 8;
  /// <summary>
  /// Tag 66 is (8 &lt;&lt; 3) | 2, which is field 8 written packed.
  /// </summary>
  private static readonly pb::FieldCodec<float> _repeated_vrmEyeRot_codec
      = pb::FieldCodec.ForFloat(66);
  private readonly pbc::RepeatedField<float> vrmEyeRot_ = new pbc::RepeatedField<float>();

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public FaceProto() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public FaceProto(FaceProto other) : this() {
    trackId_ = other.trackId_;
    // Cloning each list gives the copy its own storage, so adding to or clearing the copy's lists
    // leaves the source's lists unchanged.
    expressions_ = other.expressions_.Clone();
    pitch_ = other.pitch_;
    yaw_ = other.yaw_;
    roll_ = other.roll_;
    headRot_ = other.headRot_.Clone();
    psdWelteriaEyeData_ = other.psdWelteriaEyeData_.Clone();
    vrmEyeRot_ = other.vrmEyeRot_.Clone();
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public FaceProto Clone() {
    return new FaceProto(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int TrackId {
    get { return trackId_; }
    set {
      trackId_ = value;
    }
  }

  /// <summary>
  /// The list has no setter, so callers change its contents in place with Add or Clear and cannot
  /// replace the instance.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<float> Expressions {
    get { return expressions_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public float Pitch {
    get { return pitch_; }
    set {
      pitch_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public float Yaw {
    get { return yaw_; }
    set {
      yaw_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public float Roll {
    get { return roll_; }
    set {
      roll_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<float> HeadRot {
    get { return headRot_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<float> PsdWelteriaEyeData {
    get { return psdWelteriaEyeData_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<float> VrmEyeRot {
    get { return vrmEyeRot_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    // The as cast yields null for any other type, and the typed Equals returns false for null.
    return Equals(other as FaceProto);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(FaceProto other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (TrackId != other.TrackId) return false;
    if(!expressions_.Equals(other.expressions_)) return false;
    // The angles are compared with !=, so a NaN in either message makes them unequal unless both
    // are the same instance.
    if (Pitch != other.Pitch) return false;
    if (Yaw != other.Yaw) return false;
    if (Roll != other.Roll) return false;
    if(!headRot_.Equals(other.headRot_)) return false;
    if(!psdWelteriaEyeData_.Equals(other.psdWelteriaEyeData_)) return false;
    if(!vrmEyeRot_.Equals(other.vrmEyeRot_)) return false;
    return true;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    int hash = 1;
    // Zero scalars are left out of the hash, which matches WriteTo skipping them on the wire.
    if (TrackId != 0) hash ^= TrackId.GetHashCode();
    hash ^= expressions_.GetHashCode();
    if (Pitch != 0F) hash ^= Pitch.GetHashCode();
    if (Yaw != 0F) hash ^= Yaw.GetHashCode();
    if (Roll != 0F) hash ^= Roll.GetHashCode();
    hash ^= headRot_.GetHashCode();
    hash ^= psdWelteriaEyeData_.GetHashCode();
    hash ^= vrmEyeRot_.GetHashCode();
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    // Tag 8 is field 1 as a varint; a zero TrackId writes nothing, and reading the message back
    // still yields 0.
    if (TrackId != 0) {
      output.WriteRawTag(8);
      output.WriteInt32(TrackId);
    }
    // An empty list writes no bytes at all, not even a tag.
    expressions_.WriteTo(output, _repeated_expressions_codec);
    if (Pitch != 0F) {
      // Tag 29 is (3 << 3) | 5, a fixed 4-byte float; -0F also equals 0F here, so negative zero is
      // dropped on write.
      output.WriteRawTag(29);
      output.WriteFloat(Pitch);
    }
    if (Yaw != 0F) {
      output.WriteRawTag(37);
      output.WriteFloat(Yaw);
    }
    if (Roll != 0F) {
      output.WriteRawTag(45);
      output.WriteFloat(Roll);
    }
    headRot_.WriteTo(output, _repeated_headRot_codec);
    psdWelteriaEyeData_.WriteTo(output, _repeated_psdWelteriaEyeData_codec);
    vrmEyeRot_.WriteTo(output, _repeated_vrmEyeRot_codec);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (TrackId != 0) {
      // The cost is one tag byte plus the varint length; for example, 300 takes 2 bytes for a
      // total of 3, and any negative value takes 10.
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(TrackId);
    }
    size += expressions_.CalculateSize(_repeated_expressions_codec);
    if (Pitch != 0F) {
      // Each nonzero angle costs one tag byte plus four fixed bytes, 5 in all.
      size += 1 + 4;
    }
    if (Yaw != 0F) {
      size += 1 + 4;
    }
    if (Roll != 0F) {
      size += 1 + 4;
    }
    size += headRot_.CalculateSize(_repeated_headRot_codec);
    size += psdWelteriaEyeData_.CalculateSize(_repeated_psdWelteriaEyeData_codec);
    size += vrmEyeRot_.CalculateSize(_repeated_vrmEyeRot_codec);
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(FaceProto other) {
    // Merging from null leaves this message unchanged.
    if (other == null) {
      return;
    }
    // Zero scalars in the other message do not overwrite this one's values, while lists are
    // appended; for example, expressions [1, 2] merged with [3] gives [1, 2, 3].
    if (other.TrackId != 0) {
      TrackId = other.TrackId;
    }
    expressions_.Add(other.expressions_);
    if (other.Pitch != 0F) {
      Pitch = other.Pitch;
    }
    if (other.Yaw != 0F) {
      Yaw = other.Yaw;
    }
    if (other.Roll != 0F) {
      Roll = other.Roll;
    }
    headRot_.Add(other.headRot_);
    psdWelteriaEyeData_.Add(other.psdWelteriaEyeData_);
    vrmEyeRot_.Add(other.vrmEyeRot_);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of the input or of the current length limit, which ends the
    // loop.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Unknown tags are skipped past and their data is dropped, since no unknown-field set is
          // kept.
          input.SkipLastField();
          break;
        case 8: {
          // If field 1 appears more than once, each read overwrites the last, so the final value
          // wins.
          TrackId = input.ReadInt32();
          break;
        }
        case 18:
        // Tag 21 is (2 << 3) | 5, one unpacked float, so both packed and single-value encodings of
        // field 2 add to the list.
        case 21: {
          expressions_.AddEntriesFrom(input, _repeated_expressions_codec);
          break;
        }
        case 29: {
          Pitch = input.ReadFloat();
          break;
        }
        case 37: {
          Yaw = input.ReadFloat();
          break;
        }
        case 45: {
          Roll = input.ReadFloat();
          break;
        }
        case 50:
        // Tag 53 is the unpacked form of field 6 and also appends.
        case 53: {
          headRot_.AddEntriesFrom(input, _repeated_headRot_codec);
          break;
        }
        case 58:
        // Tag 61 is the unpacked form of field 7.
        case 61: {
          psdWelteriaEyeData_.AddEntriesFrom(input, _repeated_psdWelteriaEyeData_codec);
          break;
        }
        case 66:
        // Tag 69 is the unpacked form of field 8.
        case 69: {
          vrmEyeRot_.AddEntriesFrom(input, _repeated_vrmEyeRot_codec);
          break;
        }
      }
    }
  }
}

/// <summary>
/// 骨骼
/// </summary>
public sealed class BodyProto : pb::IMessage<BodyProto> {
  /// <summary>
  /// A fresh BodyProto is made per parse and then filled by MergeFrom(CodedInputStream).
  /// </summary>
  private static readonly pb::MessageParser<BodyProto> _parser = new pb::MessageParser<BodyProto>(() => new BodyProto());

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<BodyProto> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 4 is this message's position in the same file descriptor and must follow any
    // reordering of the schema.
    get { return global::KsProtoInfoReflection.Descriptor.MessageTypes[4]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  /// <summary>
  /// tag: 1
  /// </summary>
  public const int ValidFieldNumber = 1;
  /// <summary>
  /// Valid is a float field, not a bool, and it is written only when it is nonzero.
  /// </summary>
  private float valid_;

  /// <summary>
  /// rot
  /// </summary>
  public const int RotFieldNumber = 2;
  private static readonly pb::FieldCodec<float> _repeated_rot_codec
      = pb::FieldCodec.ForFloat(18);
  private readonly pbc::RepeatedField<float> rot_ = new pbc::RepeatedField<float>();

  /// <summary>
  /// kps2d
  /// </summary>
  public const int Kps2DFieldNumber = 3;
  /// <summary>
  /// Tag 26 is (3 &lt;&lt; 3) | 2, which is field 3 written packed.
  /// </summary>
  private static readonly pb::FieldCodec<float> _repeated_kps2D_codec
      = pb::FieldCodec.ForFloat(26);
  private readonly pbc::RepeatedField<float> kps2D_ = new pbc::RepeatedField<float>();

  /// <summary>
  /// translation
  /// </summary>
  public const int TranslationFieldNumber = 4;
  /// <summary>
  /// Tag 34 is (4 &lt;&lt; 3) | 2, which is field 4 written packed.
  /// </summary>
  private static readonly pb::FieldCodec<float> _repeated_translation_codec
      = pb::FieldCodec.ForFloat(34);
  private readonly pbc::RepeatedField<float> translation_ = new pbc::RepeatedField<float>();

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public BodyProto() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public BodyProto(BodyProto other) : this() {
    valid_ = other.valid_;
    // Each list is cloned so that the copy's lists are independent of the source's.
    rot_ = other.rot_.Clone();
    kps2D_ = other.kps2D_.Clone();
    translation_ = other.translation_.Clone();
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public BodyProto Clone() {
    return new BodyProto(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public float Valid {
    get { return valid_; }
    set {
      valid_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<float> Rot {
    get { return rot_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<float> Kps2D {
    get { return kps2D_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<float> Translation {
    get { return translation_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as BodyProto);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(BodyProto other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Valid is compared with !=, so a NaN Valid makes two distinct instances unequal.
    if (Valid != other.Valid) return false;
    if(!rot_.Equals(other.rot_)) return false;
    if(!kps2D_.Equals(other.kps2D_)) return false;
    if(!translation_.Equals(other.translation_)) return false;
    return true;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    int hash = 1;
    if (Valid != 0F) hash ^= Valid.GetHashCode();
    hash ^= rot_.GetHashCode();
    hash ^= kps2D_.GetHashCode();
    hash ^= translation_.GetHashCode();
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    if (Valid != 0F) {
      // Tag 13 is (1 << 3) | 5, a fixed 4-byte float; zero and negative zero are not written.
      output.WriteRawTag(13);
      output.WriteFloat(Valid);
    }
    rot_.WriteTo(output, _repeated_rot_codec);
    kps2D_.WriteTo(output, _repeated_kps2D_codec);
    translation_.WriteTo(output, _repeated_translation_codec);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (Valid != 0F) {
      // One tag byte plus four float bytes are counted, matching the fixed32 write above.
      size += 1 + 4;
    }
    size += rot_.CalculateSize(_repeated_rot_codec);
    size += kps2D_.CalculateSize(_repeated_kps2D_codec);
    size += translation_.CalculateSize(_repeated_translation_codec);
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(BodyProto other) {
    if (other == null) {
      return;
    }
    if (other.Valid != 0F) {
      Valid = other.Valid;
    }
    // Lists are appended rather than replaced, so merging the same message twice doubles their
    // entries.
    rot_.Add(other.rot_);
    kps2D_.Add(other.kps2D_);
    translation_.Add(other.translation_);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          input.SkipLastField();
          break;
        // Tags are scoped to each message, so 29 here means a Kps2D entry while in FaceProto it
        // means Pitch.
        case 13: {
          Valid = input.ReadFloat();
          break;
        }
        case 18:
        // Tag 21 is the unpacked single-float form of field 2 and appends like the packed form.
        case 21: {
          rot_.AddEntriesFrom(input, _repeated_rot_codec);
          break;
        }
        case 26:
        // Tag 29 is the unpacked form of field 3.
        case 29: {
          kps2D_.AddEntriesFrom(input, _repeated_kps2D_codec);
          break;
        }
        case 34:
        // Tag 37 is the unpacked form of field 4.
        case 37: {
          translation_.AddEntriesFrom(input, _repeated_translation_codec);
          break;
        }
      }
    }
  }
}

#endregion


#endregion Designer generated code
