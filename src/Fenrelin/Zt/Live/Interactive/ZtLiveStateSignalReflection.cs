/*
 * Builds and exposes the protobuf file descriptor for the live-room state signal messages, such as
 * display counts, top users, red packets, wish sheets, feature states and author pause or resume.
 * A static constructor decodes an embedded base64 descriptor and links it to the common-model and
 * action-signal descriptors it depends on. It then binds each message to its CLR type, parser and
 * property names. Nothing else in the class holds state, and reading Descriptor is the only way
 * in, so the first read triggers this whole setup exactly once.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Fenrelin.Zt.Live.Interactive {

  /// <summary>Holder for reflection information generated from zt_live_state_signal.proto</summary>
  public static class ZtLiveStateSignalReflection {

    #region Descriptor
    /// <summary>
    /// Assigned only inside the static constructor, so any code that can read it sees it already
    /// set. If that constructor throws, the runtime raises a TypeInitializationException on this
    /// access and on every later one, instead of returning null.
    /// </summary>
    private static pbr::FileDescriptor descriptor;
    /// <summary>
    /// Read-only access to the shared descriptor. Reading it first forces the static constructor to
    /// finish, and that constructor in turn reads the Descriptor properties of the two dependency
    /// holders. Those holders are therefore initialized before this one completes.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }

    /// <summary>
    /// The CLR runs a static constructor at most once per type, and it blocks other threads until
    /// it is done. The decoding, parsing and type binding below therefore happen a single time,
    /// even under concurrent first access.
    /// </summary>
    static ZtLiveStateSignalReflection() {
      // The base64 text is split across many literals only to keep each source line short.
      // string.Concat rejoins them before decoding, so the chunk order must be kept. A changed or
      // truncated chunk makes FromBase64String throw a FormatException, or yields bytes the
      // descriptor parser rejects, and either way the type fails to initialize.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Chp6dF9saXZlX3N0YXRlX3NpZ25hbC5wcm90bxIca3VhaXNob3UuenQubGl2",
            "ZS5pbnRlcmFjdGl2ZRoaenRfbGl2ZV9jb21tb25fbW9kZWwucHJvdG8aG3p0",
            "X2xpdmVfYWN0aW9uX3NpZ25hbC5wcm90byJeChxDb21tb25TdGF0ZVNpZ25h",
            "bERpc3BsYXlJbmZvEhYKDndhdGNoaW5nX2NvdW50GAEgASgJEhIKCmxpa2Vf",
            "Y291bnQYAiABKAkSEgoKbGlrZV9kZWx0YRgDIAEoDSKTAgoZQ29tbW9uU3Rh",
            "dGVTaWduYWxUb3BVc2VycxJRCgh0b3BfdXNlchgBIAMoCzI/Lmt1YWlzaG91",
            "Lnp0LmxpdmUuaW50ZXJhY3RpdmUuQ29tbW9uU3RhdGVTaWduYWxUb3BVc2Vy",
            "cy5Ub3BVc2VyGqIBCgdUb3BVc2VyEj8KCXVzZXJfaW5mbxgBIAEoCzIsLmt1",
            "YWlzaG91Lnp0LmxpdmUuaW50ZXJhY3RpdmUuWnRMaXZlVXNlckluZm8SIQoZ",
            "Y3VzdG9tX3dhdGNoaW5nX2xpc3RfZGF0YRgDIAEoCRIbChNkaXNwbGF5X3Nl",
            "bmRfYW1vdW50GAQgASgJEhYKDmFub255bW91c191c2VyGAUgASgIImoKHkNv",
            "bW1vblN0YXRlU2lnbmFsUmVjZW50Q29tbWVudBJICgdjb21tZW50GAEgAygL",
            "Mjcua3VhaXNob3UuenQubGl2ZS5pbnRlcmFjdGl2ZS5Db21tb25BY3Rpb25T",
            "aWduYWxDb21tZW50ImoKIUNvbW1vblN0YXRlU2lnbmFsRmVhdHVyZVN0YXRl",
            "U3luYxJFCg1mZWF0dXJlX3N0YXRlGAEgAygLMi4ua3VhaXNob3UuenQubGl2",
            "ZS5pbnRlcmFjdGl2ZS5MaXZlRmVhdHVyZVN0YXRlIrsECiNDb21tb25TdGF0",
            "ZVNpZ25hbEN1cnJlbnRSZWRwYWNrTGlzdBJaCgdyZWRwYWNrGAEgAygLMkku",
            "a3VhaXNob3UuenQubGl2ZS5pbnRlcmFjdGl2ZS5Db21tb25TdGF0ZVNpZ25h",
            "bEN1cnJlbnRSZWRwYWNrTGlzdC5SZWRwYWNrGu4CCgdSZWRwYWNrEjwKBnNl",
            "bmRlchgBIAEoCzIsLmt1YWlzaG91Lnp0LmxpdmUuaW50ZXJhY3RpdmUuWnRM",
            "aXZlVXNlckluZm8SbgoOZGlzcGxheV9zdGF0dXMYAiABKA4yVi5rdWFpc2hv",
            "dS56dC5saXZlLmludGVyYWN0aXZlLkNvbW1vblN0YXRlU2lnbmFsQ3VycmVu",
            "dFJlZHBhY2tMaXN0LlJlZHBhY2tEaXNwbGF5U3RhdHVzEhoKEmdyYWJfYmVn",
            "aW5fdGltZV9tcxgDIAEoBBIgChhnZXRfdG9rZW5fbGF0ZXN0X3RpbWVfbXMY",
            "BCABKAQSEgoKcmVkcGFja19pZBgFIAEoCRIYChByZWRwYWNrX2Jpel91bml0",
            "GAYgASgJEhYKDnJlZHBhY2tfYW1vdW50GAcgASgEEhkKEXNldHRsZV9iZWdp",
            "bl90aW1lGAggASgEEhYKDmNyZWF0ZV90aW1lX21zGAkgASgEIkcKFFJlZHBh",
            "Y2tEaXNwbGF5U3RhdHVzEggKBFNIT1cQABINCglHRVRfVE9LRU4QARIICgRH",
            "UkFCEAISDAoIRklOSVNIRUQQAyLNAgomQ29tbW9uU3RhdGVTaWduYWxXaXNo",
            "U2hlZXRDdXJyZW50U3RhdGUSFQoNd2lzaF9zaGVldF9pZBgBIAEoCRJrCgx3",
            "aXNoX2N1cnJlbnQYAiADKAsyVS5rdWFpc2hvdS56dC5saXZlLmludGVyYWN0",
            "aXZlLkNvbW1vblN0YXRlU2lnbmFsV2lzaFNoZWV0Q3VycmVudFN0YXRlLldp",
            "c2hDdXJyZW50U3RhdGUangEKEFdpc2hDdXJyZW50U3RhdGUSDwoHd2lzaF9p",
            "ZBgBIAEoCRIPCgdnaWZ0X2lkGAIgASgEEhQKDGV4cGVjdF9jb3VudBgDIAEo",
            "BBIVCg1jdXJyZW50X2NvdW50GAQgASgEEhwKFGRpc3BsYXlfZXhwZWN0X2Nv",
            "dW50GAUgASgJEh0KFWRpc3BsYXlfY3VycmVudF9jb3VudBgGIAEoCSLLAgoQ",
            "TGl2ZUZlYXR1cmVTdGF0ZRJNCgR0eXBlGAEgASgOMj8ua3VhaXNob3UuenQu",
            "bGl2ZS5pbnRlcmFjdGl2ZS5MaXZlRmVhdHVyZVN0YXRlLkZlYXR1cmVTdGF0",
            "ZVR5cGUSSgoFc3RhdGUYAiABKA4yOy5rdWFpc2hvdS56dC5saXZlLmludGVy",
            "YWN0aXZlLkxpdmVGZWF0dXJlU3RhdGUuRmVhdHVyZVN0YXRlIj4KEEZlYXR1",
            "cmVTdGF0ZVR5cGUSEwoPRkVBVFVSRV9VTktOT1dOEAASFQoRTEFORFNDQVBF",
            "X0NPTU1FTlQQASJcCgxGZWF0dXJlU3RhdGUSGQoVRkVBVFVSRV9TVEFURV9V",
            "TktOT1dOEAASFwoTRkVBVFVSRV9TVEFURV9PUEVORBABEhgKFEZFQVRVUkVf",
            "U1RBVEVfQ0xPU0VEEAIibQocQ29tbW9uU3RhdGVTaWduYWxBdXRob3JQYXVz",
            "ZRIRCgl0aW1lc3RhbXAYASABKAQSHgoWZGVmYXVsdF9ub3RpZnlfY29udGV4",
            "dBgCIAEoCRIaChJub3RpZnlfY29udGV4dF9rZXkYAyABKAkiMgodQ29tbW9u",
            "U3RhdGVTaWduYWxBdXRob3JSZXN1bWUSEQoJdGltZXN0YW1wGAEgASgEIlMK",
            "GkNvbW1vblN0YXRlU2lnbmFsTGl2ZVN0YXRlEhcKD2xpdmVfc3RhdGVfdHlw",
            "ZRgBIAEoDRINCgVzdGF0ZRgCIAEoDRINCgVleHRyYRgDIAEoCSKHAQonQ29t",
            "bW9uU3RhdGVTaWduYWxBckxpdmVUcmVhc3VyZUJveFN0YXRlEhsKE3RvdGFs",
            "X2NvbW1lbnRfY291bnQYASABKAQSGwoTc3BlY2lmaWNfZ2lmdF9jb3VudBgC",
            "IAEoBBIiChp2aXJ0dWFsX2dpZnRfc2VuZF9jdXJyZW5jeRgDIAEoBEJJCiZj",
            "b20ua3VhaXNob3UucHJvdG9idWYuenQubGl2ZS5wcm90b2NvbEIWWnRMaXZl",
            "U3RhdGVTaWduYWxQcm90b1ABogIES1NNV2IGcHJvdG8z"));
      // FromGeneratedCode parses the decoded bytes and resolves their imports against the
      // dependency array, so that array must hold descriptors for every file the bytes import. The
      // outer type-info takes null for file-level enums and a list of eleven message entries,
      // which must follow the order in which the descriptor declares those messages. Each entry
      // gives the CLR type, its static parser, property names in field order, oneof names, nested
      // enum types and nested message entries. The oneof slot is null in all eleven entries.
      // CommonStateSignalCurrentRedpackList, for example, passes its RedpackDisplayStatus enum and
      // a nested Redpack entry with nine property names. LiveFeatureState passes two nested enums
      // and no nested messages. If the names or order drift from the descriptor, binding fails or
      // maps fields to the wrong properties.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Fenrelin.Zt.Live.Interactive.ZtLiveCommonModelReflection.Descriptor, global::Fenrelin.Zt.Live.Interactive.ZtLiveActionSignalReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonStateSignalDisplayInfo), global::Fenrelin.Zt.Live.Interactive.CommonStateSignalDisplayInfo.Parser, new[]{ "WatchingCount", "LikeCount", "LikeDelta" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonStateSignalTopUsers), global::Fenrelin.Zt.Live.Interactive.CommonStateSignalTopUsers.Parser, new[]{ "TopUser" }, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonStateSignalTopUsers.Types.TopUser), global::Fenrelin.Zt.Live.Interactive.CommonStateSignalTopUsers.Types.TopUser.Parser, new[]{ "UserInfo", "CustomWatchingListData", "DisplaySendAmount", "AnonymousUser" }, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonStateSignalRecentComment), global::Fenrelin.Zt.Live.Interactive.CommonStateSignalRecentComment.Parser, new[]{ "Comment" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonStateSignalFeatureStateSync), global::Fenrelin.Zt.Live.Interactive.CommonStateSignalFeatureStateSync.Parser, new[]{ "FeatureState" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonStateSignalCurrentRedpackList), global::Fenrelin.Zt.Live.Interactive.CommonStateSignalCurrentRedpackList.Parser, new[]{ "Redpack" }, null, new[]{ typeof(global::Fenrelin.Zt.Live.Interactive.CommonStateSignalCurrentRedpackList.Types.RedpackDisplayStatus) }, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonStateSignalCurrentRedpackList.Types.Redpack), global::Fenrelin.Zt.Live.Interactive.CommonStateSignalCurrentRedpackList.Types.Redpack.Parser, new[]{ "Sender", "DisplayStatus", "GrabBeginTimeMs", "GetTokenLatestTimeMs", "RedpackId", "RedpackBizUnit", "RedpackAmount", "SettleBeginTime", "CreateTimeMs" }, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonStateSignalWishSheetCurrentState), global::Fenrelin.Zt.Live.Interactive.CommonStateSignalWishSheetCurrentState.Parser, new[]{ "WishSheetId", "WishCurrent" }, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonStateSignalWishSheetCurrentState.Types.WishCurrentState), global::Fenrelin.Zt.Live.Interactive.CommonStateSignalWishSheetCurrentState.Types.WishCurrentState.Parser, new[]{ "WishId", "GiftId", "ExpectCount", "CurrentCount", "DisplayExpectCount", "DisplayCurrentCount" }, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.LiveFeatureState), global::Fenrelin.Zt.Live.Interactive.LiveFeatureState.Parser, new[]{ "Type", "State" }, null, new[]{ typeof(global::Fenrelin.Zt.Live.Interactive.LiveFeatureState.Types.FeatureStateType), typeof(global::Fenrelin.Zt.Live.Interactive.LiveFeatureState.Types.FeatureState) }, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonStateSignalAuthorPause), global::Fenrelin.Zt.Live.Interactive.CommonStateSignalAuthorPause.Parser, new[]{ "Timestamp", "DefaultNotifyContext", "NotifyContextKey" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonStateSignalAuthorResume), global::Fenrelin.Zt.Live.Interactive.CommonStateSignalAuthorResume.Parser, new[]{ "Timestamp" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonStateSignalLiveState), global::Fenrelin.Zt.Live.Interactive.CommonStateSignalLiveState.Parser, new[]{ "LiveStateType", "State", "Extra" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fenrelin.Zt.Live.Interactive.CommonStateSignalArLiveTreasureBoxState), global::Fenrelin.Zt.Live.Interactive.CommonStateSignalArLiveTreasureBoxState.Parser, new[]{ "TotalCommentCount", "SpecificGiftCount", "VirtualGiftSendCurrency" }, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
