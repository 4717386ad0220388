/*
 * Parses and compares application version numbers of up to four dot-separated parts, or rebuilds
 * one from a packed integer. The string constructor validates the text, then derives a packed
 * integer (major*10000 + minor*100 + patch) and a normalized four-part string. Equality, hashing,
 * CompareTo and the relational operators look only at the first three parts, so the sub-patch
 * never affects ordering. Both constructors throw ArgumentException on bad input.
 */
using UnityEngine;

namespace ObsaTo
{
    public class AppVersion : System.IComparable<AppVersion>
    {
        private static AppVersion s_Empty = new AppVersion("0.0.0");
        public static AppVersion Empty => s_Empty;
        public string AppVersionStr { get; private set; }
        public int AppVersionInt { get; private set; }
        /// <summary>
        /// Major and minor packed without the patch, e.g. 1.2.3 gives 10200; only the string
        /// constructor sets it.
        /// </summary>
        public int AppVersionExceptPatchVersion { get; private set; }

        public int ChiefVersion { get; private set; }    //主版本号

        public int SecondaryVersion { get; private set; } //次版本号

        public int PatchVersion { get; private set; }  //补丁版本号       
        /// <summary>
        /// Fourth segment; it is the only part with no upper limit, and it is left out of
        /// AppVersionInt, equality and ordering.
        /// </summary>
        public int SubPatchVersion { get; private set; }  //子补丁版本号

        private const int ChiefVersionMaxValue = 99;
        private const int SecondaryVersionMaxValue = 99;
        private const int PatchVersionMaxValue = 99;
        /// <summary>
        /// Packing multipliers: major times 10000 plus minor times 100 plus patch. This stays
        /// unambiguous because each of the three parts is capped at 99.
        /// </summary>
        private const int ChiefVersionMod = 10000;
        private const int SecondaryVersionMod = 100;
        private const int PatchVersionMd = 100;

        /// <summary>
        /// Missing trailing parts default to 0, so "1.2" becomes 1.2.0.0.
        /// </summary>
        public AppVersion(string appVersionStr)
        {
            int chief, secondary, patch, subPatch;
            if (!TryParseStringVersionToInts(appVersionStr, out chief, out secondary, out patch, out subPatch))
            {
                throw new System.ArgumentException("Illegal version string:" + appVersionStr);
            }

            ChiefVersion = chief;
            SecondaryVersion = secondary;
            PatchVersion = patch;
            SubPatchVersion = subPatch;

            AppVersionInt = ChiefVersionMod * ChiefVersion + SecondaryVersionMod * SecondaryVersion + PatchVersion;
            AppVersionExceptPatchVersion = ChiefVersionMod * ChiefVersion + SecondaryVersionMod * SecondaryVersion;
            AppVersionStr = string.Format("{0}.{1}.{2}.{3}", ChiefVersion, SecondaryVersion, PatchVersion, SubPatchVersion);
            Debug.Log("AppVersion:" + appVersionStr+","+AppVersionStr);
        }

        /// <summary>
        /// Unpacks the AppVersionInt form; SubPatchVersion and AppVersionExceptPatchVersion stay 0,
        /// and the string has three parts.
        /// </summary>
        public AppVersion(int appVersionInt)
        {
            if (appVersionInt < 0)
            {
                throw new System.ArgumentException("Illegal version integer.");
            }

            int major = appVersionInt / ChiefVersionMod;
            if (major > 99)
            {
                throw new System.ArgumentException("Illegal version integer.");
            }
            // Example: 10203 gives major 1, minor (10203 % 10000) / 100 = 2, patch 3, and the
            // string "1.2.3".
            int minor = (appVersionInt % ChiefVersionMod) / 100;
            int patch = appVersionInt % 100;

            ChiefVersion = major;
            SecondaryVersion = minor;
            PatchVersion = patch;

            AppVersionInt = appVersionInt;
            AppVersionStr = string.Format("{0}.{1}.{2}", ChiefVersion, SecondaryVersion, PatchVersion);
        }

        //打印AppVersion用
        public override string ToString()
        {
            return AppVersionStr;
        }

        /// <summary>
        /// XOR of the same three fields Equals compares, so equal versions hash alike; 1.2.3 and
        /// 3.2.1 both hash to 0, which is allowed.
        /// </summary>
        public override int GetHashCode()
        {
            return ChiefVersion ^ SecondaryVersion ^ PatchVersion;
        }

        public override bool Equals(object obj)
        {
            AppVersion rhs = obj as AppVersion;
            if ((object)rhs == null)
            {
                return false;
            }

            return (ChiefVersion == rhs.ChiefVersion && SecondaryVersion == rhs.SecondaryVersion && PatchVersion == rhs.PatchVersion);
        }


        //比较相等关系
        public static bool operator ==(AppVersion x, AppVersion y)
        {
            // Reference checks through object handle nulls here without recursing into this
            // operator; two nulls are equal, one null is not.
            if ((object)x == null && (object)y == null)
            {
                return true;
            }
            else if ((object)x == null || (object)y == null)
            {
                return false;
            }

            return x.Equals(y);
        }
        //比较不相等关系
        public static bool operator !=(AppVersion x, AppVersion y)
        {
            return !(x == y);
        }

        //接口实现,CompareTo方法
        public int CompareTo(AppVersion other)
        {
            // Compares major, then minor, then patch, e.g. 1.10.0 is greater than 1.9.5 because 10
            // > 9 at the minor level; other must not be null.
            if (this.ChiefVersion != other.ChiefVersion)
            {
                return this.ChiefVersion.CompareTo(other.ChiefVersion);
            }

            if (this.SecondaryVersion != other.SecondaryVersion)
            {
                return this.SecondaryVersion.CompareTo(other.SecondaryVersion);
            }

            return this.PatchVersion.CompareTo(other.PatchVersion);
        }

        //比较小于关系
        public static bool operator <(AppVersion x, AppVersion y)
        {
            // These == checks use the overloaded operator, which handles null without
            // dereferencing, so any null operand throws ArgumentNullException.
            if (x == null || y == null)
            {
                throw new System.ArgumentNullException("Cannot compare with null.");
            }

            return x.CompareTo(y) < 0;
        }

        //比较大于关系
        public static bool operator >(AppVersion x, AppVersion y)
        {
            if (x == null || y == null)
            {
                throw new System.ArgumentNullException("Cannot compare with null.");
            }

            return x.CompareTo(y) > 0;
        }

        //比较小于等于关系
        public static bool operator <=(AppVersion x, AppVersion y)
        {
            if (x == null || y == null)
            {
                throw new System.ArgumentNullException("Cannot compare with null.");
            }

            return x.CompareTo(y) <= 0;
        }

        //比较大于等于关系
        public static bool operator >=(AppVersion x, AppVersion y)
        {
            if (x == null || y == null)
            {
                throw new System.ArgumentNullException("Cannot compare with null.");
            }

            return x.CompareTo(y) >= 0;
        }

        /// <summary>
        /// Checks the segments in order and returns true as soon as they run out, leaving later
        /// outputs at 0; the first three must be 0–99, and each failure is logged before returning
        /// false.
        /// </summary>
        private static bool TryParseStringVersionToInts(string appVersionStr, out int chief, out int secondary, out int patch, out int subPatch)
        {
            chief = secondary = patch = subPatch = 0;
            // Split always yields at least one element, so "" becomes one empty segment that
            // int.TryParse rejects.
            string[] segments = appVersionStr.Split('.');
            if (segments.Length > 4 || segments.Length < 1)
            {
                Debug.LogError("AppVersion Parse String segments.Length is invalid :" + segments.Length);
                return false;
            }

            if (!int.TryParse(segments[0], out chief) || chief < 0 || chief > 99)
            {
                Debug.LogError("AppVersion Parse String chief is not int:" + segments[0]);
                return false;
            }

            if (segments.Length == 1)
            {
                return true;
            }
            if (!int.TryParse(segments[1], out secondary) || secondary < 0 || secondary > 99)
            {
                Debug.LogError("AppVersion Parse String secondary is not int:" + segments[1]);
                return false;
            }
            if (segments.Length == 2)
            {
                return true;
            }
            if (!int.TryParse(segments[2], out patch) || patch<0 || patch> 99)
            {
                Debug.LogError("AppVersion Parse String patch is not int:" + segments[2]);
                return false;
            }
            if (segments.Length == 3)
            {
                return true;
            }
            // There is no upper bound here, so "1.2.3.12345" is valid; a fifth segment was already
            // rejected by the length test.
            if (!int.TryParse(segments[3], out subPatch) || subPatch < 0)
            {
                Debug.LogError("AppVersion Parse String patch is not int:" + segments[3]);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts only digit groups joined by dots (at least two) and folds each part into code,
        /// separately from the constructors' parsing.
        /// </summary>
        private bool ParseVersionString(string version, out System.Collections.Generic.Queue<int> queVersion, out int code, int perCodeLength = 2)
        {
            version = version.Trim();
            queVersion = new System.Collections.Generic.Queue<int>();
            code = 0;
            if (System.Text.RegularExpressions.Regex.IsMatch(version, @"^([0-9]+\.)+[0-9]+$"))
            {
                string[] arr = version.Split('.');
                foreach (var item in arr)
                {
                    // A segment longer than perCodeLength stops the loop, but the method still
                    // returns true with the parts read so far, e.g. "1.234.5" yields queue [1] and
                    // code 1.
                    if (item.Length > perCodeLength)
                        break;

                    int value = int.Parse(item);
                    queVersion.Enqueue(value);

                    // Shifts by 100 per part regardless of perCodeLength: "1.2.3" gives 1, then
                    // 102, then 10203.
                    code = value + code * 100;
                }
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
