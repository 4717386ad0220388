/*
 * Builds, once, the protobuf file descriptor for zt_live_cs_cmds.proto and ties each of its
 * messages to a C# type. The static constructor decodes the embedded base64 text into the
 * serialized descriptor. It then registers that descriptor, listing for every message its CLR
 * type, its parser and its property names. Message classes that read Descriptor.MessageTypes[n]
 * rely on the order of this list matching the message order inside the serialized data.
 */
#pragma warning disable 1591, 0612, 3021
#region 设计器生成的代码

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Fenrelin.Zt.Live.Interactive {

  /// <summary>Holder for reflection information generated from zt_live_cs_cmds.proto</summary>
  public static class ZtLiveCsCmdsReflection {

    #region Descriptor
    /// <summary>File descriptor for zt_live_cs_cmds.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Set only by the static constructor, which the runtime runs before the first access to
    /// Descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static ZtLiveCsCmdsReflection() {
      // If the joined text is not valid base64, FromBase64String throws, the type initializer
      // fails, and the class cannot be used afterwards.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChV6dF9saXZlX2NzX2NtZHMucHJvdG8SHGt1YWlzaG91Lnp0LmxpdmUuaW50",
            "ZXJhY3RpdmUiUQoLWnRMaXZlQ3NDbWQSEAoIY21kX3R5cGUYASABKAkSDwoH",
            "cGF5bG9hZBgCIAEoDBIOCgZ0aWNrZXQYAyABKAkSDwoHbGl2ZV9pZBgEIAEo",
            "CSJeCg5adExpdmVDc0NtZEFjaxIUCgxjbWRfYWNrX3R5cGUYASABKAkSEgoK",
            "ZXJyb3JfY29kZRgCIAEoBBIRCgllcnJvcl9tc2cYAyABKAkSDwoHcGF5bG9h",
            "ZBgEIAEoDCKUAQoRWnRMaXZlQ3NFbnRlclJvb20SEQoJaXNfYXV0aG9yGAEg",
            "ASgIEhcKD3JlY29ubmVjdF9jb3VudBgCIAEoDRIXCg9sYXN0X2Vycm9yX2Nv",
            "ZGUYAyABKA0SGQoRZW50ZXJfcm9vbV9hdHRhY2gYBCABKAkSHwoXY2xpZW50",
            "X2xpdmVfc2RrX3ZlcnNpb24YBSABKAkiNQoUWnRMaXZlQ3NFbnRlclJvb21B",
            "Y2sSHQoVaGVhcnRiZWF0X2ludGVydmFsX21zGAEgASgEIhIKEFp0TGl2ZUNz",
            "VXNlckV4aXQiFQoTWnRMaXZlQ3NVc2VyRXhpdEFjayJCChFadExpdmVDc0hl",
            "YXJ0YmVhdBIbChNjbGllbnRfdGltZXN0YW1wX21zGAEgASgEEhAKCHNlcXVl",
            "bmNlGAIgASgEImkKFFp0TGl2ZUNzSGVhcnRiZWF0QWNrEhsKE3NlcnZlcl90",
            "aW1lc3RhbXBfbXMYASABKAQSGwoTY2xpZW50X3RpbWVzdGFtcF9tcxgCIAEo",
            "BBIXCg9jbGllbnRfc2VxdWVuY2UYAyABKARCRwomY29tLmt1YWlzaG91LnBy",
            "b3RvYnVmLnp0LmxpdmUucHJvdG9jb2xCFFp0TGl2ZUNzQ29tbWFuZFByb3Rv",
            "UAGiAgRLU01XYgZwcm90bzM="));
      // The empty array means this file depends on no other proto file, and the null first
      // argument means it declares no top-level enums. Each entry lists property names in field
      // order for reflection. The two exit messages pass null because they have no fields. The
      // trailing nulls in every entry mean there are no oneofs, nested enums or nested messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.ZtLiveCsCmd), global::Fenrelin.Zt.Live.Interactive.ZtLiveCsCmd.Parser, new[]{ "CmdType", "Payload", "Ticket", "LiveId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.ZtLiveCsCmdAck), global::Fenrelin.Zt.Live.Interactive.ZtLiveCsCmdAck.Parser, new[]{ "CmdAckType", "ErrorCode", "ErrorMsg", "Payload" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.ZtLiveCsEnterRoom), global::Fenrelin.Zt.Live.Interactive.ZtLiveCsEnterRoom.Parser, new[]{ "IsAuthor", "ReconnectCount", "LastErrorCode", "EnterRoomAttach", "ClientLiveSdkVersion" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.ZtLiveCsEnterRoomAck), global::Fenrelin.Zt.Live.Interactive.ZtLiveCsEnterRoomAck.Parser, new[]{ "HeartbeatIntervalMs" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.ZtLiveCsUserExit), global::Fenrelin.Zt.Live.Interactive.ZtLiveCsUserExit.Parser, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.ZtLiveCsUserExitAck), global::Fenrelin.Zt.Live.Interactive.ZtLiveCsUserExitAck.Parser, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.ZtLiveCsHeartbeat), global::Fenrelin.Zt.Live.Interactive.ZtLiveCsHeartbeat.Parser, new[]{ "ClientTimestampMs", "Sequence" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.ZtLiveCsHeartbeatAck), global::Fenrelin.Zt.Live.Interactive.ZtLiveCsHeartbeatAck.Parser, new[]{ "ServerTimestampMs", "ClientTimestampMs", "ClientSequence" }, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
