/*
 * Holds one shared, writable static string set to a single backslash.
 */
using UnityEngine;

public class PlatformUtil
{
    public static string Sprit = @"\";
}
