/*
 * Defines a protobuf message for a rich-text action signal. It holds an ordered list of segments
 * plus an unsigned send-time value, and each segment holds at most one of a user-info part, a
 * plain-text part or an image part. Each class reads itself from a CodedInputStream by switching
 * on wire tags and writes itself back with WriteTo, and CalculateSize must stay in step with
 * WriteTo so that length prefixes come out right. Fields left at their default (zero, empty
 * string, null) are neither written nor hashed. Tags a class does not handle are kept in an
 * unknown-field set and written back out, so a parse-then-write round trip keeps them.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Fenrelin.Zt.Live.Interactive {

#region Messages
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
public sealed class CommonActionSignalRichText : pb::IMessage<CommonActionSignalRichText> {
  /// <summary>
  /// Shared parser whose factory builds an empty instance for each parse; the static Parser
  /// property hands it out, and other code uses it to read this message from bytes.
  /// </summary>
  private static readonly pb::MessageParser<CommonActionSignalRichText> _parser = new pb::MessageParser<CommonActionSignalRichText>(() => new CommonActionSignalRichText());
  /// <summary>
  /// Holds fields read from the wire under tags this class does not handle. It stays null until the
  /// first such field arrives, which is why the hash, write and size code test it for null before
  /// use.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;
  public static pb::MessageParser<CommonActionSignalRichText> Parser { get { return _parser; } }

  public static pbr::MessageDescriptor Descriptor {
    // Looks this message up by its position in the reflection descriptor's message list, so the
    // index must match the order of message types held there.
    get { return global::Fenrelin.Zt.Live.Interactive.ZtLiveActionSignalReflection.Descriptor.MessageTypes[6]; }
  }

  /// <summary>
  /// Explicit interface implementation so reflection-based code reached through IMessage gets the
  /// same static descriptor.
  /// </summary>
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  public CommonActionSignalRichText() {
  }

  /// <summary>
  /// Copy constructor behind Clone. The segment list is cloned rather than shared, along with the
  /// messages in it, so editing the copy's list or its segments leaves the original alone; the
  /// unknown fields are cloned too.
  /// </summary>
  public CommonActionSignalRichText(CommonActionSignalRichText other) : this() {
    segment_ = other.segment_.Clone();
    sendTimeMs_ = other.sendTimeMs_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  public CommonActionSignalRichText Clone() {
    return new CommonActionSignalRichText(this);
  }

  public const int SegmentFieldNumber = 1;
  /// <summary>
  /// Codec for the repeated segment field, built with wire tag 10, which is field number 1 shifted
  /// left three bits with wire type 2 (length-delimited): (1 &lt;&lt; 3) | 2 = 10. Each element is
  /// read with the RichTextSegment parser.
  /// </summary>
  private static readonly pb::FieldCodec<global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.RichTextSegment> _repeated_segment_codec
      = pb::FieldCodec.ForMessage(10, global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.RichTextSegment.Parser);
  private readonly pbc::RepeatedField<global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.RichTextSegment> segment_ = new pbc::RepeatedField<global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.RichTextSegment>();
  public pbc::RepeatedField<global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.RichTextSegment> Segment {
    get { return segment_; }
  }

  public const int SendTimeMsFieldNumber = 2;
  /// <summary>
  /// Unsigned 64-bit value whose default of 0 counts as not set: WriteTo, CalculateSize,
  /// GetHashCode and MergeFrom all skip it when it is 0.
  /// </summary>
  private ulong sendTimeMs_;
  public ulong SendTimeMs {
    get { return sendTimeMs_; }
    set {
      sendTimeMs_ = value;
    }
  }

  /// <summary>
  /// The as cast yields null for any other type, and the typed overload reports null as unequal.
  /// </summary>
  public override bool Equals(object other) {
    return Equals(other as CommonActionSignalRichText);
  }

  /// <summary>
  /// Compares the segment lists element by element in order, then the send time, then the unknown
  /// fields. Two messages that differ only in unknown data are therefore unequal.
  /// </summary>
  public bool Equals(CommonActionSignalRichText other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if(!segment_.Equals(other.segment_)) return false;
    if (SendTimeMs != other.SendTimeMs) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  /// <summary>
  /// Starts at 1 and XORs in each field's hash. A zero send time is skipped, matching how it is
  /// treated as absent elsewhere; messages that Equals treats as equal still hash alike.
  /// </summary>
  public override int GetHashCode() {
    int hash = 1;
    hash ^= segment_.GetHashCode();
    if (SendTimeMs != 0UL) hash ^= SendTimeMs.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  /// <summary>
  /// Produces the library's diagnostic JSON text for the message, meant for logs and debugging
  /// rather than for the wire.
  /// </summary>
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  /// <summary>
  /// Writes fields in field-number order. Every segment goes out as tag 10 plus a length-prefixed
  /// message. The send time follows under tag 16, (2 &lt;&lt; 3) | 0 for a varint, only when it is
  /// non-zero, and unknown fields come last exactly as they were read.
  /// </summary>
  public void WriteTo(pb::CodedOutputStream output) {
    segment_.WriteTo(output, _repeated_segment_codec);
    if (SendTimeMs != 0UL) {
      output.WriteRawTag(16);
      output.WriteUInt64(SendTimeMs);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  /// <summary>
  /// Must count exactly the bytes WriteTo emits. The send time costs one tag byte plus its varint
  /// length: SendTimeMs = 300 needs a 2-byte varint, adding 3 bytes in all, while 0 adds nothing
  /// because WriteTo skips it.
  /// </summary>
  public int CalculateSize() {
    int size = 0;
    size += segment_.CalculateSize(_repeated_segment_codec);
    if (SendTimeMs != 0UL) {
      size += 1 + pb::CodedOutputStream.ComputeUInt64Size(SendTimeMs);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  /// <summary>
  /// Merges another message into this one. Its segments are appended after the existing ones, its
  /// send time overwrites this one only when non-zero, and the unknown fields are combined; a null
  /// argument is ignored. Because of the non-zero test, a merge can never reset the send time to 0.
  /// </summary>
  public void MergeFrom(CommonActionSignalRichText other) {
    if (other == null) {
      return;
    }
    segment_.Add(other.segment_);
    if (other.SendTimeMs != 0UL) {
      SendTimeMs = other.SendTimeMs;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  /// <summary>
  /// Reads fields until ReadTag returns 0, which marks the end of the input or of the current
  /// length-limited message. Tag 10 appends a segment each time it appears, tag 16 overwrites the
  /// send time so the last value wins, and any other tag goes to the unknown-field set.
  /// </summary>
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          segment_.AddEntriesFrom(input, _repeated_segment_codec);
          break;
        }
        case 16: {
          SendTimeMs = input.ReadUInt64();
          break;
        }
      }
    }
  }

  /// <summary>Container for nested types declared in the CommonActionSignalRichText message type.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static class Types {
    /// <summary>
    /// Segment pairing a ZtLiveUserInfo message with a color string. The user stays null until it
    /// is set or read, and null counts as absent.
    /// </summary>
    public sealed class UserInfoSegment : pb::IMessage<UserInfoSegment> {
      private static readonly pb::MessageParser<UserInfoSegment> _parser = new pb::MessageParser<UserInfoSegment>(() => new UserInfoSegment());
      private pb::UnknownFieldSet _unknownFields;
      public static pb::MessageParser<UserInfoSegment> Parser { get { return _parser; } }

      public static pbr::MessageDescriptor Descriptor {
        // Position 0 among the parent's nested types; it must match the order in the reflection
        // descriptor.
        get { return global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Descriptor.NestedTypes[0]; }
      }

      pbr::MessageDescriptor pb::IMessage.Descriptor {
        get { return Descriptor; }
      }

      public UserInfoSegment() {
      }

      public UserInfoSegment(UserInfoSegment other) : this() {
        // Clones the user message so the copy does not share it with the original; a null user
        // stays null.
        user_ = other.user_ != null ? other.user_.Clone() : null;
        color_ = other.color_;
        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      }

      public UserInfoSegment Clone() {
        return new UserInfoSegment(this);
      }

      public const int UserFieldNumber = 1;
      private global::Fenrelin.Zt.Live.Interactive.ZtLiveUserInfo user_;
      public global::Fenrelin.Zt.Live.Interactive.ZtLiveUserInfo User {
        get { return user_; }
        set {
          user_ = value;
        }
      }

      public const int ColorFieldNumber = 2;
      private string color_ = "";
      public string Color {
        get { return color_; }
        set {
          // The setter throws on null. With the empty-string initializer and the copy constructor,
          // this keeps Color non-null, so the Length checks elsewhere can rely on it.
          color_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
      }

      public override bool Equals(object other) {
        return Equals(other as UserInfoSegment);
      }

      public bool Equals(UserInfoSegment other) {
        if (ReferenceEquals(other, null)) {
          return false;
        }
        if (ReferenceEquals(other, this)) {
          return true;
        }
        // object.Equals handles a null on either side, so two segments without a user compare
        // equal here.
        if (!object.Equals(User, other.User)) return false;
        if (Color != other.Color) return false;
        return Equals(_unknownFields, other._unknownFields);
      }

      public override int GetHashCode() {
        int hash = 1;
        // A null user and an empty color add nothing to the hash, matching how WriteTo treats them
        // as absent.
        if (user_ != null) hash ^= User.GetHashCode();
        if (Color.Length != 0) hash ^= Color.GetHashCode();
        if (_unknownFields != null) {
          hash ^= _unknownFields.GetHashCode();
        }
        return hash;
      }

      public override string ToString() {
        return pb::JsonFormatter.ToDiagnosticString(this);
      }

      /// <summary>
      /// The user is written under tag 10 whenever the reference is set, even if every field inside
      /// it is default. A set-but-empty user therefore still round-trips as present. Color follows
      /// under tag 18, (2 &lt;&lt; 3) | 2, only when non-empty.
      /// </summary>
      public void WriteTo(pb::CodedOutputStream output) {
        if (user_ != null) {
          output.WriteRawTag(10);
          output.WriteMessage(User);
        }
        if (Color.Length != 0) {
          output.WriteRawTag(18);
          output.WriteString(Color);
        }
        if (_unknownFields != null) {
          _unknownFields.WriteTo(output);
        }
      }

      public int CalculateSize() {
        int size = 0;
        if (user_ != null) {
          // ComputeMessageSize already includes the length prefix, so the added 1 covers only the
          // tag byte.
          size += 1 + pb::CodedOutputStream.ComputeMessageSize(User);
        }
        if (Color.Length != 0) {
          size += 1 + pb::CodedOutputStream.ComputeStringSize(Color);
        }
        if (_unknownFields != null) {
          size += _unknownFields.CalculateSize();
        }
        return size;
      }

      /// <summary>
      /// A user present in the other segment is merged field by field into this one's user rather
      /// than replacing it, and an empty user is created first if none exists. The color is copied
      /// only when non-empty, so a merge cannot clear it.
      /// </summary>
      public void MergeFrom(UserInfoSegment other) {
        if (other == null) {
          return;
        }
        if (other.user_ != null) {
          if (user_ == null) {
            user_ = new global::Fenrelin.Zt.Live.Interactive.ZtLiveUserInfo();
          }
          User.MergeFrom(other.User);
        }
        if (other.Color.Length != 0) {
          Color = other.Color;
        }
        _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
      }

      /// <summary>
      /// Tag 10 reads into the existing user message when there is one. Repeated occurrences of the
      /// field on the wire therefore merge together instead of the last replacing the first, while
      /// a repeated color tag simply overwrites.
      /// </summary>
      public void MergeFrom(pb::CodedInputStream input) {
        uint tag;
        while ((tag = input.ReadTag()) != 0) {
          switch(tag) {
            default:
              _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
              break;
            case 10: {
              if (user_ == null) {
                user_ = new global::Fenrelin.Zt.Live.Interactive.ZtLiveUserInfo();
              }
              input.ReadMessage(user_);
              break;
            }
            case 18: {
              Color = input.ReadString();
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Plain segment with Text, Color and TextKey strings, all defaulting to empty; an empty string
    /// counts as not set in every method below.
    /// </summary>
    public sealed class PlainSegment : pb::IMessage<PlainSegment> {
      private static readonly pb::MessageParser<PlainSegment> _parser = new pb::MessageParser<PlainSegment>(() => new PlainSegment());
      private pb::UnknownFieldSet _unknownFields;
      public static pb::MessageParser<PlainSegment> Parser { get { return _parser; } }

      public static pbr::MessageDescriptor Descriptor {
        get { return global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Descriptor.NestedTypes[1]; }
      }

      pbr::MessageDescriptor pb::IMessage.Descriptor {
        get { return Descriptor; }
      }

      public PlainSegment() {
      }

      /// <summary>
      /// Strings are immutable, so copying the references gives an independent copy.
      /// </summary>
      public PlainSegment(PlainSegment other) : this() {
        text_ = other.text_;
        color_ = other.color_;
        textKey_ = other.textKey_;
        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      }

      public PlainSegment Clone() {
        return new PlainSegment(this);
      }

      public const int TextFieldNumber = 1;
      public const int ColorFieldNumber = 2;
      public const int TextKeyFieldNumber = 3;
      private string text_ = "";
      private string color_ = "";
      private string textKey_ = "";

      public string Text {
        get { return text_; }
        set {
          text_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
      }

      public string Color {
        get { return color_; }
        set {
          color_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
      }

      public string TextKey {
        get { return textKey_; }
        set {
          textKey_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
      }

      public override bool Equals(object other) {
        return Equals(other as PlainSegment);
      }

      public bool Equals(PlainSegment other) {
        if (ReferenceEquals(other, null)) {
          return false;
        }
        if (ReferenceEquals(other, this)) {
          return true;
        }
        // Compares with string equality, so the comparison is ordinal and case-sensitive.
        if (Text != other.Text) return false;
        if (Color != other.Color) return false;
        if (TextKey != other.TextKey) return false;
        return Equals(_unknownFields, other._unknownFields);
      }

      public override int GetHashCode() {
        int hash = 1;
        // Only non-empty strings are hashed, consistent with empty meaning absent.
        if (Text.Length != 0) hash ^= Text.GetHashCode();
        if (Color.Length != 0) hash ^= Color.GetHashCode();
        if (TextKey.Length != 0) hash ^= TextKey.GetHashCode();
        if (_unknownFields != null) {
          hash ^= _unknownFields.GetHashCode();
        }
        return hash;
      }

      public override string ToString() {
        return pb::JsonFormatter.ToDiagnosticString(this);
      }

      /// <summary>
      /// Writes Text, Color and TextKey under tags 10, 18 and 26 (fields 1 to 3, each with wire
      /// type 2), skipping any string that is empty.
      /// </summary>
      public void WriteTo(pb::CodedOutputStream output) {
        if (Text.Length != 0) {
          output.WriteRawTag(10);
          output.WriteString(Text);
        }
        if (Color.Length != 0) {
          output.WriteRawTag(18);
          output.WriteString(Color);
        }
        if (TextKey.Length != 0) {
          output.WriteRawTag(26);
          output.WriteString(TextKey);
        }
        if (_unknownFields != null) {
          _unknownFields.WriteTo(output);
        }
      }

      /// <summary>
      /// Each non-empty string adds a tag byte, a length prefix and its UTF-8 bytes. For example, a
      /// Text of "hi" adds 1 + 1 + 2 = 4 bytes.
      /// </summary>
      public int CalculateSize() {
        int size = 0;
        if (Text.Length != 0) {
          size += 1 + pb::CodedOutputStream.ComputeStringSize(Text);
        }
        if (Color.Length != 0) {
          size += 1 + pb::CodedOutputStream.ComputeStringSize(Color);
        }
        if (TextKey.Length != 0) {
          size += 1 + pb::CodedOutputStream.ComputeStringSize(TextKey);
        }
        if (_unknownFields != null) {
          size += _unknownFields.CalculateSize();
        }
        return size;
      }

      /// <summary>
      /// Copies each string from the other segment only when it is non-empty, so merging can
      /// overwrite a field but never clear it.
      /// </summary>
      public void MergeFrom(PlainSegment other) {
        if (other == null) {
          return;
        }
        if (other.Text.Length != 0) {
          Text = other.Text;
        }
        if (other.Color.Length != 0) {
          Color = other.Color;
        }
        if (other.TextKey.Length != 0) {
          TextKey = other.TextKey;
        }
        _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
      }

      /// <summary>
      /// Each known tag overwrites its string, so when a field repeats on the wire the last value
      /// wins; unknown tags are kept for writing back.
      /// </summary>
      public void MergeFrom(pb::CodedInputStream input) {
        uint tag;
        while ((tag = input.ReadTag()) != 0) {
          switch(tag) {
            default:
              _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
              break;
            case 10: {
              Text = input.ReadString();
              break;
            }
            case 18: {
              Color = input.ReadString();
              break;
            }
            case 26: {
              TextKey = input.ReadString();
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Image segment holding a repeated list of ImageCdnNode messages plus AlternativeText,
    /// AlternativeColor and TextKey strings that default to empty.
    /// </summary>
    public sealed class ImageSegment : pb::IMessage<ImageSegment> {
      private static readonly pb::MessageParser<ImageSegment> _parser = new pb::MessageParser<ImageSegment>(() => new ImageSegment());
      private pb::UnknownFieldSet _unknownFields;
      public static pb::MessageParser<ImageSegment> Parser { get { return _parser; } }

      public static pbr::MessageDescriptor Descriptor {
        // Position 2 among the parent's nested types; it must match the descriptor order.
        get { return global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Descriptor.NestedTypes[2]; }
      }

      pbr::MessageDescriptor pb::IMessage.Descriptor {
        get { return Descriptor; }
      }

      public ImageSegment() {
      }

      public ImageSegment(ImageSegment other) : this() {
        // The node list is cloned rather than shared, so the copy's list can change without
        // touching the original.
        cdnNode_ = other.cdnNode_.Clone();
        alternativeText_ = other.alternativeText_;
        alternativeColor_ = other.alternativeColor_;
        textKey_ = other.textKey_;
        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      }

      public ImageSegment Clone() {
        return new ImageSegment(this);
      }

      public const int CdnNodeFieldNumber = 1;
      /// <summary>
      /// Codec for the repeated node field under tag 10, (1 &lt;&lt; 3) | 2, reading each element
      /// with the ImageCdnNode parser.
      /// </summary>
      private static readonly pb::FieldCodec<global::Fenrelin.Zt.Live.Interactive.ImageCdnNode> _repeated_cdnNode_codec
          = pb::FieldCodec.ForMessage(10, global::Fenrelin.Zt.Live.Interactive.ImageCdnNode.Parser);
      private readonly pbc::RepeatedField<global::Fenrelin.Zt.Live.Interactive.ImageCdnNode> cdnNode_ = new pbc::RepeatedField<global::Fenrelin.Zt.Live.Interactive.ImageCdnNode>();
      public pbc::RepeatedField<global::Fenrelin.Zt.Live.Interactive.ImageCdnNode> CdnNode {
        get { return cdnNode_; }
      }

      public const int AlternativeTextFieldNumber = 2;
      private string alternativeText_ = "";
      public string AlternativeText {
        get { return alternativeText_; }
        set {
          alternativeText_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
      }

      public const int AlternativeColorFieldNumber = 3;
      private string alternativeColor_ = "";
      public string AlternativeColor {
        get { return alternativeColor_; }
        set {
          alternativeColor_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
      }

      public const int TextKeyFieldNumber = 4;
      private string textKey_ = "";
      public string TextKey {
        get { return textKey_; }
        set {
          textKey_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
      }

      public override bool Equals(object other) {
        return Equals(other as ImageSegment);
      }

      public bool Equals(ImageSegment other) {
        if (ReferenceEquals(other, null)) {
          return false;
        }
        if (ReferenceEquals(other, this)) {
          return true;
        }
        // The node lists must match element by element in order; the three strings are then
        // compared ordinally.
        if(!cdnNode_.Equals(other.cdnNode_)) return false;
        if (AlternativeText != other.AlternativeText) return false;
        if (AlternativeColor != other.AlternativeColor) return false;
        if (TextKey != other.TextKey) return false;
        return Equals(_unknownFields, other._unknownFields);
      }

      public override int GetHashCode() {
        int hash = 1;
        // The node list is hashed even when empty, while empty strings are skipped.
        hash ^= cdnNode_.GetHashCode();
        if (AlternativeText.Length != 0) hash ^= AlternativeText.GetHashCode();
        if (AlternativeColor.Length != 0) hash ^= AlternativeColor.GetHashCode();
        if (TextKey.Length != 0) hash ^= TextKey.GetHashCode();
        if (_unknownFields != null) {
          hash ^= _unknownFields.GetHashCode();
        }
        return hash;
      }

      public override string ToString() {
        return pb::JsonFormatter.ToDiagnosticString(this);
      }

      public void WriteTo(pb::CodedOutputStream output) {
        // Nodes go first, as one tag-10 entry per element. The three strings follow under tags 18,
        // 26 and 34, where (4 << 3) | 2 = 34, each only when non-empty.
        cdnNode_.WriteTo(output, _repeated_cdnNode_codec);
        if (AlternativeText.Length != 0) {
          output.WriteRawTag(18);
          output.WriteString(AlternativeText);
        }
        if (AlternativeColor.Length != 0) {
          output.WriteRawTag(26);
          output.WriteString(AlternativeColor);
        }
        if (TextKey.Length != 0) {
          output.WriteRawTag(34);
          output.WriteString(TextKey);
        }
        if (_unknownFields != null) {
          _unknownFields.WriteTo(output);
        }
      }

      /// <summary>
      /// Sums the same parts WriteTo emits: the list codec counts a tag and length prefix per node,
      /// and each non-empty string adds one tag byte plus its encoded size.
      /// </summary>
      public int CalculateSize() {
        int size = 0;
        size += cdnNode_.CalculateSize(_repeated_cdnNode_codec);
        if (AlternativeText.Length != 0) {
          size += 1 + pb::CodedOutputStream.ComputeStringSize(AlternativeText);
        }
        if (AlternativeColor.Length != 0) {
          size += 1 + pb::CodedOutputStream.ComputeStringSize(AlternativeColor);
        }
        if (TextKey.Length != 0) {
          size += 1 + pb::CodedOutputStream.ComputeStringSize(TextKey);
        }
        if (_unknownFields != null) {
          size += _unknownFields.CalculateSize();
        }
        return size;
      }

      /// <summary>
      /// Nodes from the other segment are appended, so merging the same segment twice doubles them.
      /// The strings are copied only when non-empty.
      /// </summary>
      public void MergeFrom(ImageSegment other) {
        if (other == null) {
          return;
        }
        cdnNode_.Add(other.cdnNode_);
        if (other.AlternativeText.Length != 0) {
          AlternativeText = other.AlternativeText;
        }
        if (other.AlternativeColor.Length != 0) {
          AlternativeColor = other.AlternativeColor;
        }
        if (other.TextKey.Length != 0) {
          TextKey = other.TextKey;
        }
        _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
      }

      /// <summary>
      /// Each tag-10 occurrence appends one node in wire order, while the string tags overwrite so
      /// the last value wins.
      /// </summary>
      public void MergeFrom(pb::CodedInputStream input) {
        uint tag;
        while ((tag = input.ReadTag()) != 0) {
          switch(tag) {
            default:
              _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
              break;
            case 10: {
              cdnNode_.AddEntriesFrom(input, _repeated_cdnNode_codec);
              break;
            }
            case 18: {
              AlternativeText = input.ReadString();
              break;
            }
            case 26: {
              AlternativeColor = input.ReadString();
              break;
            }
            case 34: {
              TextKey = input.ReadString();
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// One element of the rich text, a oneof holding a UserInfoSegment, a PlainSegment, an
    /// ImageSegment, or nothing. The value lives in one object field and contentCase_ records its
    /// kind, so each typed getter casts only when the case matches and otherwise returns null.
    /// </summary>
    public sealed class RichTextSegment : pb::IMessage<RichTextSegment> {
      private static readonly pb::MessageParser<RichTextSegment> _parser = new pb::MessageParser<RichTextSegment>(() => new RichTextSegment());
      private pb::UnknownFieldSet _unknownFields;
      public static pb::MessageParser<RichTextSegment> Parser { get { return _parser; } }

      public static pbr::MessageDescriptor Descriptor {
        get { return global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Descriptor.NestedTypes[3]; }
      }

      pbr::MessageDescriptor pb::IMessage.Descriptor {
        get { return Descriptor; }
      }

      public RichTextSegment() {
      }

      /// <summary>
      /// Clones whichever member is active. With case None nothing is copied and the copy stays
      /// empty apart from its unknown fields.
      /// </summary>
      public RichTextSegment(RichTextSegment other) : this() {
        switch (other.ContentCase) {
          case ContentOneofCase.UserInfo:
            UserInfo = other.UserInfo.Clone();
            break;
          case ContentOneofCase.Plain:
            Plain = other.Plain.Clone();
            break;
          case ContentOneofCase.Image:
            Image = other.Image.Clone();
            break;
        }

        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      }

      public RichTextSegment Clone() {
        return new RichTextSegment(this);
      }

      public const int UserInfoFieldNumber = 1;
      public global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.UserInfoSegment UserInfo {
        get { return contentCase_ == ContentOneofCase.UserInfo ? (global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.UserInfoSegment) content_ : null; }
        // Assigning a value switches the case to UserInfo and drops any other member. Assigning
        // null clears the oneof entirely, even if a different member was the active one.
        set {
          content_ = value;
          contentCase_ = value == null ? ContentOneofCase.None : ContentOneofCase.UserInfo;
        }
      }

      public const int PlainFieldNumber = 2;
      public global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.PlainSegment Plain {
        get { return contentCase_ == ContentOneofCase.Plain ? (global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.PlainSegment) content_ : null; }
        set {
          content_ = value;
          contentCase_ = value == null ? ContentOneofCase.None : ContentOneofCase.Plain;
        }
      }

      public const int ImageFieldNumber = 3;
      public global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.ImageSegment Image {
        get { return contentCase_ == ContentOneofCase.Image ? (global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.ImageSegment) content_ : null; }
        set {
          content_ = value;
          contentCase_ = value == null ? ContentOneofCase.None : ContentOneofCase.Image;
        }
      }

      /// <summary>
      /// Single storage slot for the oneof. Every setter and ClearContent update it together with
      /// contentCase_, so its type matches the case whenever the case is not None.
      /// </summary>
      private object content_;
      /// <summary>Enum of possible cases for the "content" oneof.</summary>
      public enum ContentOneofCase {
        None = 0,
        UserInfo = 1,
        Plain = 2,
        Image = 3,
      }
      private ContentOneofCase contentCase_ = ContentOneofCase.None;
      public ContentOneofCase ContentCase {
        get { return contentCase_; }
      }

      /// <summary>
      /// Resets both the case and the stored value, leaving no member set; unknown fields are
      /// untouched.
      /// </summary>
      public void ClearContent() {
        contentCase_ = ContentOneofCase.None;
        content_ = null;
      }

      public override bool Equals(object other) {
        return Equals(other as RichTextSegment);
      }

      public bool Equals(RichTextSegment other) {
        if (ReferenceEquals(other, null)) {
          return false;
        }
        if (ReferenceEquals(other, this)) {
          return true;
        }
        // Inactive members read as null through the getters, so these checks compare only the
        // active members. The case is then compared, followed by the unknown fields.
        if (!object.Equals(UserInfo, other.UserInfo)) return false;
        if (!object.Equals(Plain, other.Plain)) return false;
        if (!object.Equals(Image, other.Image)) return false;
        if (ContentCase != other.ContentCase) return false;
        return Equals(_unknownFields, other._unknownFields);
      }

      public override int GetHashCode() {
        int hash = 1;
        // Only the active member's hash is mixed in, then the case number. An empty segment hashes
        // to 1 ^ 0 = 1 before any unknown fields.
        if (contentCase_ == ContentOneofCase.UserInfo) hash ^= UserInfo.GetHashCode();
        if (contentCase_ == ContentOneofCase.Plain) hash ^= Plain.GetHashCode();
        if (contentCase_ == ContentOneofCase.Image) hash ^= Image.GetHashCode();
        hash ^= (int) contentCase_;
        if (_unknownFields != null) {
          hash ^= _unknownFields.GetHashCode();
        }
        return hash;
      }

      public override string ToString() {
        return pb::JsonFormatter.ToDiagnosticString(this);
      }

      /// <summary>
      /// Writes at most one member as a length-prefixed message, under tag 10, 18 or 26 according
      /// to the case. An active member is written even when all its fields are default, so the case
      /// survives a round trip.
      /// </summary>
      public void WriteTo(pb::CodedOutputStream output) {
        if (contentCase_ == ContentOneofCase.UserInfo) {
          output.WriteRawTag(10);
          output.WriteMessage(UserInfo);
        }
        if (contentCase_ == ContentOneofCase.Plain) {
          output.WriteRawTag(18);
          output.WriteMessage(Plain);
        }
        if (contentCase_ == ContentOneofCase.Image) {
          output.WriteRawTag(26);
          output.WriteMessage(Image);
        }
        if (_unknownFields != null) {
          _unknownFields.WriteTo(output);
        }
      }

      /// <summary>
      /// Counts one tag byte plus the prefixed message size for the active member only; the checks
      /// mirror WriteTo.
      /// </summary>
      public int CalculateSize() {
        int size = 0;
        if (contentCase_ == ContentOneofCase.UserInfo) {
          size += 1 + pb::CodedOutputStream.ComputeMessageSize(UserInfo);
        }
        if (contentCase_ == ContentOneofCase.Plain) {
          size += 1 + pb::CodedOutputStream.ComputeMessageSize(Plain);
        }
        if (contentCase_ == ContentOneofCase.Image) {
          size += 1 + pb::CodedOutputStream.ComputeMessageSize(Image);
        }
        if (_unknownFields != null) {
          size += _unknownFields.CalculateSize();
        }
        return size;
      }

      /// <summary>
      /// If the other segment holds the same member kind, the two are merged field by field. If it
      /// holds a different kind, the getter here returns null, so a new empty member is assigned,
      /// replacing the current content, and then filled. Example: this holds Plain and other holds
      /// Image, so the Plain is dropped and the case becomes Image. A None case changes only
      /// unknown fields.
      /// </summary>
      public void MergeFrom(RichTextSegment other) {
        if (other == null) {
          return;
        }
        switch (other.ContentCase) {
          case ContentOneofCase.UserInfo:
            if (UserInfo == null) {
              UserInfo = new global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.UserInfoSegment();
            }
            UserInfo.MergeFrom(other.UserInfo);
            break;
          case ContentOneofCase.Plain:
            if (Plain == null) {
              Plain = new global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.PlainSegment();
            }
            Plain.MergeFrom(other.Plain);
            break;
          case ContentOneofCase.Image:
            if (Image == null) {
              Image = new global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.ImageSegment();
            }
            Image.MergeFrom(other.Image);
            break;
        }

        _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
      }

      /// <summary>
      /// For each member tag, a fresh segment is built and seeded with the current member only when
      /// that same case is already active; it is then filled from the wire and assigned. Repeated
      /// occurrences of one member therefore merge, while a tag for another member replaces the
      /// content, so the last member on the wire decides the case.
      /// </summary>
      public void MergeFrom(pb::CodedInputStream input) {
        uint tag;
        while ((tag = input.ReadTag()) != 0) {
          switch(tag) {
            default:
              _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
              break;
            case 10: {
              global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.UserInfoSegment subBuilder = new global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.UserInfoSegment();
              if (contentCase_ == ContentOneofCase.UserInfo) {
                subBuilder.MergeFrom(UserInfo);
              }
              input.ReadMessage(subBuilder);
              UserInfo = subBuilder;
              break;
            }
            case 18: {
              global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.PlainSegment subBuilder = new global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.PlainSegment();
              if (contentCase_ == ContentOneofCase.Plain) {
                subBuilder.MergeFrom(Plain);
              }
              input.ReadMessage(subBuilder);
              Plain = subBuilder;
              break;
            }
            case 26: {
              global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.ImageSegment subBuilder = new global::Fenrelin.Zt.Live.Interactive.CommonActionSignalRichText.Types.ImageSegment();
              if (contentCase_ == ContentOneofCase.Image) {
                subBuilder.MergeFrom(Image);
              }
              input.ReadMessage(subBuilder);
              Image = subBuilder;
              break;
            }
          }
        }
      }
    }

  }
}

#endregion

}
