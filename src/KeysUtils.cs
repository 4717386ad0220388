/*
 * Compares key codes while treating each top-row digit as equal to its keypad digit and left shift
 * as equal to right shift, and holds lookup tables from key labels to KeyCode values. Code can
 * also inject synthetic key presses. setKeyDown queues one in the shared manualCodes list,
 * getKeyDown reports it through isKeyEqual, and each frame() call ages every entry and drops it
 * once its count reaches zero.
 */
using UnityEngine;

/// <summary>
/// 获取用户输入
/// </summary>
public class KeysUtils
{

    /// <summary>
    /// Equality goes one step through key_secondary_mapping in either direction. For example,
    /// isKeyEqual(Keypad3, Alpha3) is true through the second lookup, while None only ever equals
    /// None.
    /// </summary>
    public static bool isKeyEqual(KeyCode key1, KeyCode key2)
    {
        if (key1 == key2)
        {
            return true;
        }
        if (key_secondary_mapping.ContainsKey(key1) && key2 == key_secondary_mapping[key1])
        {
            return true;
        }
        if (key_secondary_mapping.ContainsKey(key2) && key1 == key_secondary_mapping[key2])
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// The modifiers array lists only the first two labels here, so the right-shift entry has no
    /// label there.
    /// </summary>
    public static System.Collections.Generic.Dictionary<string, KeyCode> modifier_mapping = new System.Collections.Generic.Dictionary<string, KeyCode>()
	{
		{
			"无",
			KeyCode.None
		},
		{
			"shift",
			KeyCode.LeftShift
		},
		{
			"右shift",
			KeyCode.RightShift
		}
	};
    public static string[] modifiers = new string[]
	{
		"无",
		"shift"
	};
    public static string[] modifiers_kwailive = new string[]
	{
		"None",
		"shift"
	};
    public static System.Collections.Generic.Dictionary<string, KeyCode> key_mapping = new System.Collections.Generic.Dictionary<string, KeyCode>()
	{
		{
			"数字1",
			KeyCode.Alpha1
		},
		{
			"数字2",
			KeyCode.Alpha2
		},
		{
			"数字3",
			KeyCode.Alpha3
		},
		{
			"数字4",
			KeyCode.Alpha4
		},
		{
			"数字5",
			KeyCode.Alpha5
		},
		{
			"数字6",
			KeyCode.Alpha6
		},
		{
			"数字7",
			KeyCode.Alpha7
		},
		{
			"数字8",
			KeyCode.Alpha8
		},
		{
			"数字9",
			KeyCode.Alpha9
		},
		{
			"数字0",
			KeyCode.Alpha0
		},
		{
			"Q",
			KeyCode.Q
		},
		{
			"W",
			KeyCode.W
		},
		{
			"E",
			KeyCode.E
		},
		{
			"R",
			KeyCode.R
		},
		{
			"T",
			KeyCode.T
		},
		{
			"Y",
			KeyCode.Y
		},
		{
			"U",
			KeyCode.U
		},
		{
			"I",
			KeyCode.I
		},
		{
			"O",
			KeyCode.O
		},
		{
			"P",
			KeyCode.P
		},
		{
			"A",
			KeyCode.A
		},
		{
			"S",
			KeyCode.S
		},
		{
			"D",
			KeyCode.D
		},
		{
			"F",
			KeyCode.F
		},
		{
			"G",
			KeyCode.G
		},
		{
			"H",
			KeyCode.H
		},
		{
			"J",
			KeyCode.J
		},
		{
			"K",
			KeyCode.K
		},
		{
			"L",
			KeyCode.L
		},
		{
			"Z",
			KeyCode.Z
		},
		{
			"X",
			KeyCode.X
		},
		{
			"C",
			KeyCode.C
		},
		{
			"V",
			KeyCode.V
		},
		{
			"B",
			KeyCode.B
		},
		{
			"N",
			KeyCode.N
		},
		{
			"M",
			KeyCode.M
		},
		{
			"小键盘1",
			KeyCode.Keypad1
		},
		{
			"小键盘2",
			KeyCode.Keypad2
		},
		{
			"小键盘3",
			KeyCode.Keypad3
		},
		{
			"小键盘4",
			KeyCode.Keypad4
		},
		{
			"小键盘5",
			KeyCode.Keypad5
		},
		{
			"小键盘6",
			KeyCode.Keypad6
		},
		{
			"小键盘7",
			KeyCode.Keypad7
		},
		{
			"小键盘8",
			KeyCode.Keypad8
		},
		{
			"小键盘9",
			KeyCode.Keypad9
		},
		{
			"小键盘0",
			KeyCode.Keypad0
		}
	};
    /// <summary>
    /// The same 36 labels, in the same order, as the first part of key_mapping; the keypad labels
    /// are not included.
    /// </summary>
    public static string[] keys = new string[]
	{
		"数字1",
		"数字2",
		"数字3",
		"数字4",
		"数字5",
		"数字6",
		"数字7",
		"数字8",
		"数字9",
		"数字0",
		"Q",
		"W",
		"E",
		"R",
		"T",
		"Y",
		"U",
		"I",
		"O",
		"P",
		"A",
		"S",
		"D",
		"F",
		"G",
		"H",
		"J",
		"K",
		"L",
		"Z",
		"X",
		"C",
		"V",
		"B",
		"N",
		"M"
	};
    /// <summary>
    /// Same order and letters as keys, with plain digits as the first ten labels.
    /// </summary>
    public static string[] keys_kwailive = new string[]
	{
		"1",
		"2",
		"3",
		"4",
		"5",
		"6",
		"7",
		"8",
		"9",
		"0",
		"Q",
		"W",
		"E",
		"R",
		"T",
		"Y",
		"U",
		"I",
		"O",
		"P",
		"A",
		"S",
		"D",
		"F",
		"G",
		"H",
		"J",
		"K",
		"L",
		"Z",
		"X",
		"C",
		"V",
		"B",
		"N",
		"M"
	};
    public static System.Collections.Generic.Dictionary<KeyCode, KeyCode> key_secondary_mapping = new System.Collections.Generic.Dictionary<KeyCode, KeyCode>()
	{
		{
			KeyCode.Alpha1,
			KeyCode.Keypad1
		},
		{
			KeyCode.Alpha2,
			KeyCode.Keypad2
		},
		{
			KeyCode.Alpha3,
			KeyCode.Keypad3
		},
		{
			KeyCode.Alpha4,
			KeyCode.Keypad4
		},
		{
			KeyCode.Alpha5,
			KeyCode.Keypad5
		},
		{
			KeyCode.Alpha6,
			KeyCode.Keypad6
		},
		{
			KeyCode.Alpha7,
			KeyCode.Keypad7
		},
		{
			KeyCode.Alpha8,
			KeyCode.Keypad8
		},
		{
			KeyCode.Alpha9,
			KeyCode.Keypad9
		},
		{
			KeyCode.Alpha0,
			KeyCode.Keypad0
		},
		{
			KeyCode.LeftShift,
			KeyCode.RightShift
		}
	};
    public class ManualSetKeyCode
    {
        public KeyCode code;
        public KeyCode modifier;
        /// <summary>
        /// Number of frame() calls the entry survives. Removal tests for exactly zero, so a count
        /// must start at 1 or more to ever be dropped.
        /// </summary>
        public int lifecycles;
        public ManualSetKeyCode(KeyCode _code, KeyCode _modifier, int _lifecycles = 2)
        {
            code = _code;
            modifier = _modifier;
            lifecycles = _lifecycles;
        }
    }
    public class ManualSetKeyCodes
    {
        public System.Collections.Generic.List<ManualSetKeyCode> codes = new System.Collections.Generic.List<ManualSetKeyCode>();
        public void add(KeyCode code, KeyCode modifier = KeyCode.None)
        {
            codes.Add(new ManualSetKeyCode(code, modifier));
        }
        //X frame存活
        public void frame() 
        {
            // With the default count of 2, an entry added now is still present after the first
            // frame() and gone after the second. The list is replaced, not edited in place.
            var newCodes= new System.Collections.Generic.List<ManualSetKeyCode>();
            for (var i=0; i< codes.Count;i++)
            {
                codes[i].lifecycles -= 1;
                if (codes[i].lifecycles != 0)
                {
                    newCodes.Add(codes[i]);
                }
            }
            codes = newCodes;
        }
        public bool getKeyDown(KeyCode code, KeyCode modifier = KeyCode.None) {
            for ( int i=0;i<codes.Count;i++)
            {

                // Key and modifier must both match through isKeyEqual. An entry queued as (Alpha5,
                // LeftShift) answers a query for (Keypad5, RightShift), while a query with the
                // default None modifier matches only entries queued without one.
                if (isKeyEqual(codes[i].code,code) && isKeyEqual(codes[i].modifier, modifier))
                {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>
    /// Shared by all callers; entries expire only when frame() is called on it.
    /// </summary>
    public static ManualSetKeyCodes manualCodes = new ManualSetKeyCodes();

    public static void setKeyDown(KeyCode code, KeyCode modifier= KeyCode.None)
    {
        manualCodes.add(code, modifier);
    }
    /// <summary>
    /// Splits at the first underscore: "Q_shift" gives ["Q", "shift"] and "A_B_C" gives ["A",
    /// "B_C"]. With no underscore the modifier is the string "None", the same label
    /// modifiers_kwailive uses. A null argument throws at Contains.
    /// </summary>
    private static System.Collections.Generic.List<string> splitKeyAndModifier(string priveniaKey)
    {
        if (priveniaKey.Contains("_"))
        {
            int index = priveniaKey.IndexOf("_");
            var parts = new System.Collections.Generic.List<string>()
            {
                priveniaKey.Substring(0, index),
                priveniaKey.Substring(index+1, priveniaKey.Length - 1- index)
            };
            return parts;
        }
        return new System.Collections.Generic.List<string>()
        {
            priveniaKey,
            "None"
        };
    }
}
