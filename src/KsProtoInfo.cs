/*
 * Defines two message types for the Google.Protobuf runtime, together with a reflection holder
 * that builds one shared file descriptor from embedded serialized bytes. KsProtoMessage and
 * UserModelProto each implement IMessage. Their static Descriptor properties index into that
 * shared descriptor, so the holder's static constructor runs before either descriptor is first
 * read. Default values (empty strings, empty bytes, zero integers) are treated as absent
 * throughout: WriteTo, CalculateSize, GetHashCode and both MergeFrom overloads skip them, so a
 * default field costs no bytes on the wire.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

/// <summary>Holder for reflection information generated from KsProtoInfo.proto</summary>
public static partial class KsProtoInfoReflection {

  #region Descriptor
  /// <summary>File descriptor for KsProtoInfo.proto</summary>
  public static pbr::FileDescriptor Descriptor {
    get { return descriptor; }
  }
  private static pbr::FileDescriptor descriptor;

  /// <summary>
  /// Runs once, before the first access to Descriptor. The order of the type-info list must match
  /// the message order inside the descriptor, because each message's Descriptor property looks
  /// itself up by position. The empty dependency array means the descriptor imports no other files.
  /// </summary>
  static KsProtoInfoReflection() {
    // The serialized descriptor is kept as Base64 text and decoded to bytes here; the property
    // names listed below tie each descriptor field to a C# property, so both must stay in step.
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "ChFLc1Byb3RvSW5mby5wcm90byJJCg5Lc1Byb3RvTWVzc2FnZRIUCgxtZXNz",
          "YWdlX3R5cGUYASABKAkSDwoHcGF5bG9hZBgCIAEoDBIQCghoYXNoY29kZRgD",
          "IAEoBSI2Cg5Vc2VyTW9kZWxQcm90bxISCgptb2RlbF90eXBlGAEgASgJEhAK",
          "CG1vZGVsX2lkGAIgASgJIrIBCgtLc1Byb3RvSW5mbxIfCgtrc2ZhY2Vwcm90",
          "bxgBIAEoCzIKLkZhY2VQcm90bxIfCgtrc2JvZHlwcm90bxgCIAEoCzIKLkJv",
          "ZHlQcm90bxIjCg9rc2xlZnRoYW5kcHJvdG8YAyABKAsyCi5IYW5kUHJvdG8S",
          "JAoQa3NyaWdodGhhbmRwcm90bxgEIAEoCzIKLkhhbmRQcm90bxIWCg5kZWJ1",
          "Z1RpbWVzdGFtcBgFIAEoCSKcAQoJRmFjZVByb3RvEhAKCHRyYWNrX2lkGAEg",
          "ASgFEhMKC2V4cHJlc3Npb25zGAIgAygCEg0KBXBpdGNoGAMgASgCEgsKA3lh",
          "dxgEIAEoAhIMCgRyb2xsGAUgASgCEhAKCGhlYWRfcm90GAYgAygCEhkKEVBz",
          "ZFBpbmxpYW5FeWVEYXRhGAcgAygCEhEKCVZybUV5ZVJvdBgIIAMoAiJLCglC",
          "b2R5UHJvdG8SDQoFdmFsaWQYASABKAISCwoDcm90GAIgAygCEg0KBWtwczJE",
          "GAMgAygCEhMKC3RyYW5zbGF0aW9uGAQgAygCItwBCglIYW5kUHJvdG8SDQoF",
          "dmFsaWQYASABKAISHQoVb25lX2hhbmRfZ2VzdHVyZV90eXBlGAIgASgFEh0K",
          "FXR3b19oYW5kX2dlc3R1cmVfdHlwZRgDIAEoBRIjCht0d29faGFuZF9nZXN0",
          "dXJlX2NvbmZpZGVuY2UYBCABKAISIAoYaGFuZHNfZ2VzdHVyZV9jb25maWRl",
          "bmNlGAUgASgCEgsKA3JvdBgGIAMoAhIQCghyb290X3JvdBgHIAMoAhIQCghy",
          "b290X3BvcxgIIAMoAhIKCgJpZBgJIAMoAkICSANiBnByb3RvMw=="));
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { },
        new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::KsProtoMessage), global::KsProtoMessage.Parser, new[]{ "MessageType", "Payload", "Hashcode" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::UserModelProto), global::UserModelProto.Parser, new[]{ "ModelType", "ModelId" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::KsProtoInfo), global::KsProtoInfo.Parser, new[]{ "Ksfaceproto", "Ksbodyproto", "Kslefthandproto", "Ksrighthandproto", "DebugTimestamp" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::FaceProto), global::FaceProto.Parser, new[]{ "TrackId", "Expressions", "Pitch", "Yaw", "Roll", "HeadRot", "PsdWelteriaEyeData", "VrmEyeRot" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::BodyProto), global::BodyProto.Parser, new[]{ "Valid", "Rot", "Kps2D", "Translation" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::HandProto), global::HandProto.Parser, new[]{ "Valid", "OneHandGestureType", "TwoHandGestureType", "TwoHandGestureConfidence", "HandsGestureConfidence", "Rot", "RootRot", "RootPos", "Id" }, null, null, null)
        }));
  }
  #endregion

}
#region Messages
public sealed partial class KsProtoMessage : pb::IMessage<KsProtoMessage> {
  /// <summary>
  /// One parser is shared by all callers, and its factory returns a fresh instance for every parse,
  /// so parsed messages never share state.
  /// </summary>
  private static readonly pb::MessageParser<KsProtoMessage> _parser = new pb::MessageParser<KsProtoMessage>(() => new KsProtoMessage());
  public static pb::MessageParser<KsProtoMessage> Parser { get { return _parser; } }

  public static pbr::MessageDescriptor Descriptor {
    // Position 0 matches KsProtoMessage's place in the reflection type list.
    get { return KsProtoInfoReflection.Descriptor.MessageTypes[0]; }
  }

  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  public KsProtoMessage() {
    OnConstruction();
  }

  partial void OnConstruction();

  /// <summary>
  /// Copies field by field; strings and ByteString are immutable, so sharing the references still
  /// gives a copy that edits cannot affect.
  /// </summary>
  public KsProtoMessage(KsProtoMessage other) : this() {
    messageType_ = other.messageType_;
    payload_ = other.payload_;
    hashcode_ = other.hashcode_;
  }

  public KsProtoMessage Clone() {
    return new KsProtoMessage(this);
  }

  /// <summary>Field number for the "message_type" field.</summary>
  public const int MessageTypeFieldNumber = 1;
  private string messageType_ = "";
  public string MessageType {
    get { return messageType_; }
    set {
      // CheckNotNull throws ArgumentNullException on null, keeping the string non-null so that the
      // Length checks in the other members never fail.
      messageType_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "payload" field.</summary>
  public const int PayloadFieldNumber = 2;
  /// <summary>
  /// Starts as ByteString.Empty rather than null for the same reason, since the other members read
  /// Payload.Length directly.
  /// </summary>
  private pb::ByteString payload_ = pb::ByteString.Empty;
  public pb::ByteString Payload {
    get { return payload_; }
    set {
      payload_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "hashcode" field.</summary>
  public const int HashcodeFieldNumber = 3;
  private int hashcode_;
  public int Hashcode {
    get { return hashcode_; }
    set {
      hashcode_ = value;
    }
  }

  public override bool Equals(object other) {
    return Equals(other as KsProtoMessage);
  }

  public bool Equals(KsProtoMessage other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (MessageType != other.MessageType) return false;
    // ByteString's equality operator compares contents, so two payloads holding the same bytes
    // count as equal even when they are different objects.
    if (Payload != other.Payload) return false;
    if (Hashcode != other.Hashcode) return false;
    return true;
  }

  public override int GetHashCode() {
    // Starts at 1 and XORs in only non-default fields, so messages that Equals treats as equal
    // also hash alike; a message with every field at its default hashes to 1.
    int hash = 1;
    if (MessageType.Length != 0) hash ^= MessageType.GetHashCode();
    if (Payload.Length != 0) hash ^= Payload.GetHashCode();
    if (Hashcode != 0) hash ^= Hashcode.GetHashCode();
    return hash;
  }

  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  public void WriteTo(pb::CodedOutputStream output) {
    if (MessageType.Length != 0) {
      // Tag 10 is field 1 with wire type 2 (length-delimited), that is (1 << 3) | 2; likewise 18
      // is (2 << 3) | 2 and 24 is (3 << 3) | 0 for a varint.
      output.WriteRawTag(10);
      output.WriteString(MessageType);
    }
    if (Payload.Length != 0) {
      output.WriteRawTag(18);
      output.WriteBytes(Payload);
    }
    // Zero is the default and is not written; a negative value takes ten bytes on the wire,
    // because int32 varints are sign-extended to 64 bits.
    if (Hashcode != 0) {
      output.WriteRawTag(24);
      output.WriteInt32(Hashcode);
    }
  }

  public int CalculateSize() {
    // Each present field adds one tag byte plus its encoded size. For example, MessageType "abc"
    // adds 1 + (1 length byte + 3) = 5, and Hashcode 300 adds 1 + 2 = 3. WriteTo must emit exactly
    // these bytes, field for field.
    int size = 0;
    if (MessageType.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(MessageType);
    }
    if (Payload.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeBytesSize(Payload);
    }
    if (Hashcode != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(Hashcode);
    }
    return size;
  }

  public void MergeFrom(KsProtoMessage other) {
    // A null source does nothing. Only non-default source fields overwrite this message's fields,
    // so a merge can never reset a field back to empty or zero.
    if (other == null) {
      return;
    }
    if (other.MessageType.Length != 0) {
      MessageType = other.MessageType;
    }
    if (other.Payload.Length != 0) {
      Payload = other.Payload;
    }
    if (other.Hashcode != 0) {
      Hashcode = other.Hashcode;
    }
  }

  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of the input, which ends the loop. Unknown tags are skipped
    // rather than rejected, and a field that appears more than once keeps its last value.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          input.SkipLastField();
          break;
        case 10: {
          MessageType = input.ReadString();
          break;
        }
        case 18: {
          Payload = input.ReadBytes();
          break;
        }
        case 24: {
          Hashcode = input.ReadInt32();
          break;
        }
      }
    }
  }

}

public sealed partial class UserModelProto : pb::IMessage<UserModelProto> {
  private static readonly pb::MessageParser<UserModelProto> _parser = new pb::MessageParser<UserModelProto>(() => new UserModelProto());
  public static pb::MessageParser<UserModelProto> Parser { get { return _parser; } }

  public static pbr::MessageDescriptor Descriptor {
    // Position 1 matches UserModelProto's place in the reflection type list.
    get { return KsProtoInfoReflection.Descriptor.MessageTypes[1]; }
  }

  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  public UserModelProto() {
    OnConstruction();
  }

  partial void OnConstruction();

  public UserModelProto(UserModelProto other) : this() {
    modelType_ = other.modelType_;
    modelId_ = other.modelId_;
  }

  public UserModelProto Clone() {
    return new UserModelProto(this);
  }

  /// <summary>Field number for the "model_type" field.</summary>
  public const int ModelTypeFieldNumber = 1;
  private string modelType_ = "";
  public string ModelType {
    get { return modelType_; }
    set {
      modelType_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "model_id" field.</summary>
  public const int ModelIdFieldNumber = 2;
  private string modelId_ = "";
  public string ModelId {
    get { return modelId_; }
    set {
      modelId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  public override bool Equals(object other) {
    return Equals(other as UserModelProto);
  }

  public bool Equals(UserModelProto other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (ModelType != other.ModelType) return false;
    if (ModelId != other.ModelId) return false;
    return true;
  }

  public override int GetHashCode() {
    int hash = 1;
    // Uses the same XOR scheme as KsProtoMessage: an empty string adds nothing, which matches
    // Equals treating empty as the default.
    if (ModelType.Length != 0) hash ^= (ModelType).GetHashCode();
    if (ModelId.Length != 0) hash ^= (ModelId).GetHashCode();
    return hash;
  }

  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  public void WriteTo(pb::CodedOutputStream output) {
    if (ModelType.Length != 0) {
      output.WriteRawTag(10);
      output.WriteString(ModelType);
    }
    if (ModelId.Length != 0) {
      // Both fields are strings, so both use wire type 2; this one is field 2, giving tag 18.
      output.WriteRawTag(18);
      output.WriteString(ModelId);
    }
  }

  public int CalculateSize() {
    // For example, ModelType "ab" with an empty ModelId gives 1 + (1 + 2) = 4 bytes.
    int size = 0;
    if (ModelType.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(ModelType);
    }
    if (ModelId.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(ModelId);
    }
    return size;
  }

  public void MergeFrom(UserModelProto other) {
    if (other == null) {
      return;
    }
    // An empty source string leaves the current value unchanged.
    if (other.ModelType.Length != 0) {
      ModelType = other.ModelType;
    }
    if (other.ModelId.Length != 0) {
      ModelId = other.ModelId;
    }
  }

  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // Reads until the end of the input; field numbers other than 1 and 2 are skipped.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          input.SkipLastField();
          break;
        case 10: {
          ModelType = input.ReadString();
          break;
        }
        case 18: {
          ModelId = input.ReadString();
          break;
        }
      }
    }
  }
}
#endregion

#endregion Designer generated code
