/*
 * Exposes one static, writable path string that other code can read or change.
 */
using UnityEngine;

public class TalkingHeadDataConfig
{
    public static string CREATE_ROLE_PATH = "/TalkingHead/";
}
