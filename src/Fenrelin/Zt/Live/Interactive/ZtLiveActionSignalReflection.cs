/*
 * Defines the protobuf schema plumbing for live-room action signals and one message type, a "like"
 * signal carrying a user-info sub-message and a 64-bit unsigned send time. The reflection class
 * decodes an embedded serialized file descriptor, links it to the common-model descriptor it
 * depends on, and registers each CLR message type with its parser and property names.
 * CommonActionSignalLike finds its own descriptor by index into that file descriptor, so reading
 * it runs the reflection class's static constructor first. Instances are filled by MergeFrom,
 * written by WriteTo, and sized by CalculateSize, and all three agree on the same tags and
 * default-skipping rules.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Fenrelin.Zt.Live.Interactive {

  /// <summary>
  /// Holds the single file-level descriptor shared by every message type registered below; the
  /// message classes reach their schema only through it.
  /// </summary>
  public static class ZtLiveActionSignalReflection {

    #region Descriptor
    /// <summary>
    /// Reading this property is what triggers the static constructor, so callers never see an
    /// uninitialized descriptor.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned exactly once, in the static constructor, and never changed afterwards.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Builds the descriptor in two steps: the Base64 text is decoded into serialized descriptor
    /// bytes, and those bytes are combined with the dependency descriptors and CLR type table
    /// passed to FromGeneratedCode.
    /// </summary>
    static ZtLiveActionSignalReflection() {
      // The concatenated chunks form one Base64 payload, and the schema it encodes must match the
      // type table below in message order and field names, or reflection lookups will resolve to
      // the wrong members.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cht6dF9saXZlX2FjdGlvbl9zaWduYWwucHJvdG8SHGt1YWlzaG91Lnp0Lmxp",
            "dmUuaW50ZXJhY3RpdmUaGnp0X2xpdmVfY29tbW9uX21vZGVsLnByb3RvIoMB",
            "ChlDb21tb25BY3Rpb25TaWduYWxDb21tZW50Eg8KB2NvbnRlbnQYASABKAkS",
            "FAoMc2VuZF90aW1lX21zGAIgASgEEj8KCXVzZXJfaW5mbxgDIAEoCzIsLmt1",
            "YWlzaG91Lnp0LmxpdmUuaW50ZXJhY3RpdmUuWnRMaXZlVXNlckluZm8ibwoW",
            "Q29tbW9uQWN0aW9uU2lnbmFsTGlrZRI/Cgl1c2VyX2luZm8YASABKAsyLC5r",
            "dWFpc2hvdS56dC5saXZlLmludGVyYWN0aXZlLlp0TGl2ZVVzZXJJbmZvEhQK",
            "DHNlbmRfdGltZV9tcxgCIAEoBCJ4Ch9Db21tb25BY3Rpb25TaWduYWxVc2Vy",
            "RW50ZXJSb29tEj8KCXVzZXJfaW5mbxgBIAEoCzIsLmt1YWlzaG91Lnp0Lmxp",
            "dmUuaW50ZXJhY3RpdmUuWnRMaXZlVXNlckluZm8SFAoMc2VuZF90aW1lX21z",
            "GAIgASgEInsKIkNvbW1vbkFjdGlvblNpZ25hbFVzZXJGb2xsb3dBdXRob3IS",
            "PwoJdXNlcl9pbmZvGAEgASgLMiwua3VhaXNob3UuenQubGl2ZS5pbnRlcmFj",
            "dGl2ZS5adExpdmVVc2VySW5mbxIUCgxzZW5kX3RpbWVfbXMYAiABKAQirwIK",
            "H0NvbW1vbkFjdGlvblNpZ25hbFVzZXJTaGFyZUxpdmUSPwoJdXNlcl9pbmZv",
            "GAEgASgLMiwua3VhaXNob3UuenQubGl2ZS5pbnRlcmFjdGl2ZS5adExpdmVV",
            "c2VySW5mbxIWCg5zaGFyZV9wbGF0Zm9ybRgCIAEoBRIbChNzaGFyZV9wbGF0",
            "Zm9ybV9pY29uGAMgASgJEhUKDXNoYXJlX3RpbWVfbXMYBCABKAQifwoNU2hh",
            "cmVQbGF0Zm9ybRILCgdVTktOT1dOEAASDgoKUVFfRlJJRU5EUxABEgsKB1FR",
            "X1pPTkUQAhIJCgVXRUlCTxADEhIKDldFQ0hBVF9GUklFTkRTEAQSEgoOV0VD",
            "SEFUX01PTUVOVFMQBRIRCg1BQ0ZVTl9NT01FTlRTEAYizgIKFkNvbW1vbkFj",
            "dGlvblNpZ25hbEdpZnQSPwoJdXNlcl9pbmZvGAEgASgLMiwua3VhaXNob3Uu",
            "enQubGl2ZS5pbnRlcmFjdGl2ZS5adExpdmVVc2VySW5mbxIUCgxzZW5kX3Rp",
            "bWVfbXMYAiABKAQSDwoHZ2lmdF9pZBgDIAEoBBISCgpiYXRjaF9zaXplGAQg",
            "ASgNEhMKC2NvbWJvX2NvdW50GAUgASgNEgwKBHJhbmsYBiABKAQSEQoJY29t",
            "Ym9fa2V5GAcgASgJEiAKGHNsb3RfZGlzcGxheV9kdXJhdGlvbl9tcxgIIAEo",
            "BBIaChJleHBpcmVfZHVyYXRpb25fbXMYCSABKAQSRAoOZHJhd19naWZ0X2lu",
            "Zm8YCiABKAsyLC5rdWFpc2hvdS56dC5saXZlLmludGVyYWN0aXZlLlp0RHJh",
            "d0dpZnRJbmZvIu4FChpDb21tb25BY3Rpb25TaWduYWxSaWNoVGV4dBJZCgdz",
            "ZWdtZW50GAEgAygLMkgua3VhaXNob3UuenQubGl2ZS5pbnRlcmFjdGl2ZS5D",
            "b21tb25BY3Rpb25TaWduYWxSaWNoVGV4dC5SaWNoVGV4dFNlZ21lbnQSFAoM",
            "c2VuZF90aW1lX21zGAIgASgEGlwKD1VzZXJJbmZvU2VnbWVudBI6CgR1c2Vy",
            "GAEgASgLMiwua3VhaXNob3UuenQubGl2ZS5pbnRlcmFjdGl2ZS5adExpdmVV",
            "c2VySW5mbxINCgVjb2xvchgCIAEoCRo9CgxQbGFpblNlZ21lbnQSDAoEdGV4",
            "dBgBIAEoCRINCgVjb2xvchgCIAEoCRIQCgh0ZXh0X2tleRgDIAEoCRqTAQoM",
            "SW1hZ2VTZWdtZW50EjwKCGNkbl9ub2RlGAEgAygLMioua3VhaXNob3UuenQu",
            "bGl2ZS5pbnRlcmFjdGl2ZS5JbWFnZUNkbk5vZGUSGAoQYWx0ZXJuYXRpdmVf",
            "dGV4dBgCIAEoCRIZChFhbHRlcm5hdGl2ZV9jb2xvchgDIAEoCRIQCgh0ZXh0",
            "X2tleRgEIAEoCRqrAgoPUmljaFRleHRTZWdtZW50El0KCXVzZXJfaW5mbxgB",
            "IAEoCzJILmt1YWlzaG91Lnp0LmxpdmUuaW50ZXJhY3RpdmUuQ29tbW9uQWN0",
            "aW9uU2lnbmFsUmljaFRleHQuVXNlckluZm9TZWdtZW50SAASVgoFcGxhaW4Y",
            "AiABKAsyRS5rdWFpc2hvdS56dC5saXZlLmludGVyYWN0aXZlLkNvbW1vbkFj",
            "dGlvblNpZ25hbFJpY2hUZXh0LlBsYWluU2VnbWVudEgAElYKBWltYWdlGAMg",
            "ASgLMkUua3VhaXNob3UuenQubGl2ZS5pbnRlcmFjdGl2ZS5Db21tb25BY3Rp",
            "b25TaWduYWxSaWNoVGV4dC5JbWFnZVNlZ21lbnRIAEIJCgdjb250ZW50QkoK",
            "JmNvbS5rdWFpc2hvdS5wcm90b2J1Zi56dC5saXZlLnByb3RvY29sQhdadExp",
            "dmVBY3Rpb25TaWduYWxQcm90b1ABogIES1NNV2IGcHJvdG8z"));
      // The dependency array reads ZtLiveCommonModelReflection.Descriptor, which initializes that
      // file first so shared types such as ZtLiveUserInfo can be resolved. The type table order
      // sets the MessageTypes indexes: Comment is 0, Like is 1, UserEnterRoom is 2, and so on. It
      // also names the oneof "Content" of RichTextSegment and the nested SharePlatform enum, and
      // lists the four segment types nested under RichText.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Fenrelin.Zt.Live.Interactive.ZtLiveCommonModelReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonActionSignalComment), global::Fenrelin.Zt.Live.Interactive.CommonActionSignalComment.Parser, new[]{ "Content", "SendTimeMs", "UserInfo" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonActionSignalLike), global::Fenrelin.Zt.Live.Interactive.CommonActionSignalLike.Parser, new[]{ "UserInfo", "SendTimeMs" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonActionSignalUserEnterRoom), global::Fenrelin.Zt.Live.Interactive.CommonActionSignalUserEnterRoom.Parser, new[]{ "UserInfo", "SendTimeMs" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonActionSignalUserFollowAuthor), global::Fenrelin.Zt.Live.Interactive.CommonActionSignalUserFollowAuthor.Parser, new[]{ "UserInfo", "SendTimeMs" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonActionSignalUserShareLive), global::Fenrelin.Zt.Live.Interactive.CommonActionSignalUserShareLive.Parser, new[]{ "UserInfo", "SharePlatform", "SharePlatformIcon", "ShareTimeMs" }, null, new[]{ typeof(global::Fenrelin.Zt.Live.Interactive.CommonActionSignalUserShareLive.Types.SharePlatform) }, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonActionSignalGift), global::Fenrelin.Zt.Live.Interactive.CommonActionSignalGift.Parser, new[]{ "UserInfo", "SendTimeMs", "GiftId", "BatchSize", "ComboCount", "Rank", "ComboKey", "SlotDisplayDurationMs", "ExpireDurationMs", "DrawGiftInfo" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText), global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Parser, new[]{ "Segment", "SendTimeMs" }, null, null, new pbr::GeneratedClrTypeInfo[] {
              new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.UserInfoSegment), global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.UserInfoSegment.Parser, new[]{ "User", "Color" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.PlainSegment), global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.PlainSegment.Parser, new[]{ "Text", "Color", "TextKey" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.ImageSegment), global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.ImageSegment.Parser, new[]{ "CdnNode", "AlternativeText", "AlternativeColor", "TextKey" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.RichTextSegment), global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.RichTextSegment.Parser, new[]{ "UserInfo", "Plain", "Image" }, new[]{ "Content" }, null, null)})
          }));
    }
    #endregion

  }
#region Messages
/// <summary>
/// A "like" action signal with two optional-by-default fields: a user-info sub-message (field 1)
/// and an unsigned send time (field 2). Unrecognized fields are kept and written back out.
/// </summary>
public sealed class CommonActionSignalLike : pb::IMessage<CommonActionSignalLike>
{
  /// <summary>
  /// Parse calls on this parser create an empty instance through the lambda and then fill it via
  /// MergeFrom(CodedInputStream).
  /// </summary>
  private static readonly pb::MessageParser<CommonActionSignalLike> _parser = new pb::MessageParser<CommonActionSignalLike>(() => new CommonActionSignalLike());
  /// <summary>
  /// Stays null until an unrecognized tag is read or merged in; every method treats null as an
  /// empty set.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  /// <summary>Field number for the "user_info" field.</summary>
  public const int UserInfoFieldNumber = 1;
  /// <summary>
  /// Null means the field is absent, and in that case it is neither written nor counted in the
  /// size.
  /// </summary>
  private global::Fenrelin.Zt.Live.Interactive.ZtLiveUserInfo userInfo_;
  /// <summary>Field number for the "send_time_ms" field.</summary>
  public const int SendTimeMsFieldNumber = 2;
  /// <summary>
  /// Zero is the proto3 default, so a zero value is treated as unset and is not serialized.
  /// </summary>
  private ulong sendTimeMs_;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<CommonActionSignalLike> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 1 matches this type's position in the type table passed to FromGeneratedCode;
    // reordering that table without updating this index would return another message's descriptor.
    get { return global::Fenrelin.Zt.Live.Interactive.ZtLiveActionSignalReflection.Descriptor.MessageTypes[1]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public CommonActionSignalLike() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public CommonActionSignalLike(CommonActionSignalLike other) : this() {
    // Makes a deep copy: the nested user info and the unknown fields are cloned, so later edits to
    // the copy never reach the source object.
    userInfo_ = other.userInfo_ != null ? other.userInfo_.Clone() : null;
    sendTimeMs_ = other.sendTimeMs_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public CommonActionSignalLike Clone() {
    return new CommonActionSignalLike(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Fenrelin.Zt.Live.Interactive.ZtLiveUserInfo UserInfo {
    get { return userInfo_; }
    set {
      userInfo_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ulong SendTimeMs {
    get { return sendTimeMs_; }
    set {
      sendTimeMs_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    // The as-cast yields null for any other type, and the typed overload then returns false.
    return Equals(other as CommonActionSignalLike);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(CommonActionSignalLike other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // object.Equals covers the case where one or both sides have no user info; otherwise it defers
    // to the nested message's own value equality.
    if (!object.Equals(UserInfo, other.UserInfo)) return false;
    if (SendTimeMs != other.SendTimeMs) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // Starts at 1 and XORs in only fields that differ from their defaults, so two messages that
    // Equals treats as equal also hash the same.
    int hash = 1;
    if (userInfo_ != null) hash ^= UserInfo.GetHashCode();
    if (SendTimeMs != 0UL) hash ^= SendTimeMs.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    if (userInfo_ != null) {
      // Tag 10 is (1 << 3) | 2, meaning field 1 with the length-delimited wire type; WriteMessage
      // then writes the length prefix followed by the body.
      output.WriteRawTag(10);
      output.WriteMessage(UserInfo);
    }
    if (SendTimeMs != 0UL) {
      // Tag 16 is (2 << 3) | 0, meaning field 2 as a varint.
      output.WriteRawTag(16);
      output.WriteUInt64(SendTimeMs);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (userInfo_ != null) {
      // Each present field costs one tag byte plus its encoded size. For example, SendTimeMs = 300
      // alone encodes as a 2-byte varint, giving a total of 3 bytes, which matches what WriteTo
      // emits.
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(UserInfo);
    }
    if (SendTimeMs != 0UL) {
      size += 1 + pb::CodedOutputStream.ComputeUInt64Size(SendTimeMs);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(CommonActionSignalLike other) {
    if (other == null) {
      return;
    }
    // An incoming user info is merged field by field into the existing one rather than replacing
    // it; a fresh instance is created only when this side has none.
    if (other.userInfo_ != null) {
      if (userInfo_ == null) {
        UserInfo = new global::Fenrelin.Zt.Live.Interactive.ZtLiveUserInfo();
      }
      UserInfo.MergeFrom(other.UserInfo);
    }
    // Because only non-zero values are copied, merging a message whose time is zero can never
    // clear a time that is already set.
    if (other.SendTimeMs != 0UL) {
      SendTimeMs = other.SendTimeMs;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of the input, which ends the loop; a length-limited nested read
    // stops the same way at its limit.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Unrecognized tags are stored rather than skipped, so a parse followed by WriteTo keeps
          // fields this type does not know about.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          // If field 1 appears more than once in the input, each later occurrence is merged into
          // the same instance, following protobuf's rule for repeated embedded messages.
          if (userInfo_ == null) {
            UserInfo = new global::Fenrelin.Zt.Live.Interactive.ZtLiveUserInfo();
          }
          input.ReadMessage(UserInfo);
          break;
        }
        case 16: {
          // For a repeated scalar field, the last value read wins.
          SendTimeMs = input.ReadUInt64();
          break;
        }
      }
    }
  }

}
#endregion

}

#endregion Designer generated code
