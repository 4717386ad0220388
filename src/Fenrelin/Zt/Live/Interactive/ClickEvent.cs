/*
 * Holds a click action as a protobuf message with three fields: a url string, a UrlType enum and a
 * float height percentage. WriteTo and MergeFrom(CodedInputStream) must agree on the wire tags for
 * each field. Fields left at their default value are skipped on output. Tags that are not
 * recognised are kept in _unknownFields, so they survive a parse-and-write round trip.
 */
#pragma warning disable 1591, 0612, 3021
#region 设计器生成的代码

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Fenrelin.Zt.Live.Interactive {

  #region Messages

  /// <summary>
  /// 点击事件
  /// </summary>
  public sealed class ClickEvent : pb::IMessage<ClickEvent> {
    public static pb::MessageParser<ClickEvent> Parser { get { return _parser; } }
    /// <summary>
    /// Shared by all parse calls, and each parse starts from a fresh empty instance made by the
    /// lambda.
    /// </summary>
    private static readonly pb::MessageParser<ClickEvent> _parser = new pb::MessageParser<ClickEvent>(() => new ClickEvent());

    public static pbr::MessageDescriptor Descriptor {
      // Index 5 is this message's position among the message types of the shared descriptor, so it
      // must match the order there or reflection would describe another message.
      get { return global::Fenrelin.Zt.Live.Interactive.ZtLiveCommonModelReflection.Descriptor.MessageTypes[5]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    private pb::UnknownFieldSet _unknownFields;

    public ClickEvent() {
    }

    public ClickEvent(ClickEvent other) : this() {
      url_ = other.url_;
      urlType_ = other.urlType_;
      heightPercent_ = other.heightPercent_;
      // Strings, enums and floats are immutable, so plain assignment copies them, and only the
      // unknown-field set needs its own clone.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public ClickEvent Clone() {
      return new ClickEvent(this);
    }

    /// <summary>Field number for the "url" field.</summary>
    public const int UrlFieldNumber = 1;
    private string url_ = "";
    public string Url {
      get { return url_; }
      set {
        // Null is rejected here, which keeps Url non-null so the Length checks in the other
        // methods cannot throw.
        url_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "urlType" field.</summary>
    public const int UrlTypeFieldNumber = 2;
    private global::Fenrelin.Zt.Live.Interactive.UrlType urlType_ = 0;
    public global::Fenrelin.Zt.Live.Interactive.UrlType UrlType {
      get { return urlType_; }
      set {
        urlType_ = value;
      }
    }

    /// <summary>Field number for the "heightPercent" field.</summary>
    public const int HeightPercentFieldNumber = 3;
    private float heightPercent_;
    public float HeightPercent {
      get { return heightPercent_; }
      set {
        heightPercent_ = value;
      }
    }

    public override bool Equals(object other) {
      return Equals(other as ClickEvent);
    }

    public bool Equals(ClickEvent other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Url != other.Url) return false;
      if (UrlType != other.UrlType) return false;
      // Compares float bit patterns, so two NaN values with the same bits count as equal while 0
      // and -0 do not.
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(HeightPercent, other.HeightPercent)) return false;
      if (!Equals(_unknownFields, other._unknownFields)) {
        return false;
      }
      return true;
    }

    public override int GetHashCode() {
      int hash = 1;
      // Default values are left out of the hash, matching how WriteTo skips them.
      if (Url.Length != 0) hash ^= Url.GetHashCode();
      if (UrlType != 0) hash ^= UrlType.GetHashCode();
      if (HeightPercent != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(HeightPercent);
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      if (Url.Length != 0) {
        // Tag 10 is field 1 with wire type 2 (length-delimited): (1 << 3) | 2.
        output.WriteRawTag(10);
        output.WriteString(Url);
      }
      if (UrlType != 0) {
        // Tag 16 is (2 << 3) | 0, field 2 as a varint.
        output.WriteRawTag(16);
        output.WriteEnum((int) UrlType);
      }
      if (HeightPercent != 0F) {
        // Tag 29 is (3 << 3) | 5, field 3 as a fixed 32-bit value.
        output.WriteRawTag(29);
        output.WriteFloat(HeightPercent);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    public int CalculateSize() {
      int size = 0;
      if (Url.Length != 0) {
        // This counts one tag byte plus the length prefix and the UTF-8 bytes, so Url "ab" gives 1
        // + 1 + 2 = 4.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Url);
      }
      if (UrlType != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) UrlType);
      }
      if (HeightPercent != 0F) {
        // This counts one tag byte plus the fixed four bytes of the float.
        size += 1 + 4;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    public void MergeFrom(ClickEvent other) {
      if (other == null) {
        return;
      }
      if (other.Url.Length != 0) {
        Url = other.Url;
      }
      if (other.UrlType != 0) {
        UrlType = other.UrlType;
      }
      if (other.HeightPercent != 0F) {
        HeightPercent = other.HeightPercent;
      }
      // Scalars from other replace ours only when non-default, while unknown fields from both
      // sides are combined.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            Url = input.ReadString();
            break;
          }
          case 16: {
            // The value is stored straight into the field, so a number outside the declared enum
            // values is still kept as the cast value.
            urlType_ = (global::Fenrelin.Zt.Live.Interactive.UrlType) input.ReadEnum();
            break;
          }
          case 29: {
            HeightPercent = input.ReadFloat();
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion Designer generated code
