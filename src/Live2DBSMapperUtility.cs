/*
 * Fills a runtime config's blendshape mappings automatically, in two passes over `config.bsInfo`.
 * The keyword pass reads the standard names from `Animoji.txt`. It splits each name into words and
 * widens those words with the synonym groups from `AniMojiRegex.txt`. It then links each model
 * blendshape to the best-matching standard slot in `config.bsMapper`. The second pass makes sure
 * the list of combined expressions exists, building it if empty. It then binds fixed Live2D
 * parameter names to fixed slots of that list, so those slot positions must stay as
 * `CombiExpression` creates them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using AppMain;
using static TxtUtility;

/// <summary>
/// live2d blendshape的自动映射工具
/// </summary>
public class Live2DBSMapperUtility
{
    /// <summary>
    /// Runs the keyword pass before the Live2D pass, passing `role.json` as the model path; both
    /// passes write into `role.runtimeConfigInfo`.
    /// </summary>
    public static void AutoMapperAnimoji(AppMain.Live2DRole role)
    {
        AutoMapperWithKeyWords(role.runtimeConfigInfo);
        AutoMapperWithLive2DPlugin(role.runtimeConfigInfo, role.json);
    }

    public static void AutoMapperAnimoji(AppMain.RuntimeConfig config, string modelPath)
    {
        AutoMapperWithKeyWords(config);
        AutoMapperWithLive2DPlugin(config, modelPath);
    }

    private static void AutoMapperWithKeyWords(AppMain.RuntimeConfig config)
    {
        string[] defaultBsNames = ReadTxtLine(FilePath.AssetsPath + "Others/Animoji.txt");
        // Slot `i` matches line `i` of the file and index `i` of `config.bsMapper`; lines with
        // fewer than three space-separated tokens leave their slot null, and `GetStringMatching`
        // skips null slots.
        List<string>[] defaultBsNameList = new List<string>[defaultBsNames.Length];

        List<string>[] matchList = GetMatchingKeyWords();
        //对部分Blendshape名字进行预处理
        for (int i = 0; i < defaultBsNames.Length; i++)
        {
            string[] temp = defaultBsNames[i].Split(' ');
            if (temp.Length >= 3)
            {
                //按照大写字母拆分成关键字并加入到匹配队列中
                string pattern = "(?<!^)(?=[A-Z])";
                // Splits before each capital letter except at the start, so a token like
                // "EyeBlinkLeft" gives "Eye", "Blink", "Left"; the list then holds the whole token
                // followed by these parts.
                string[] splitStr = Regex.Split(temp[1], pattern);
                defaultBsNameList[i] = new List<string> { temp[1] };
                defaultBsNameList[i].AddRange(splitStr);
                defaultBsNameList[i] = GetMatchingList(defaultBsNameList[i], matchList);
            }
        }

        for (int i = 0; i < config.bsInfo.Count; i++)
        {
            BsQudongElement temp = config.bsInfo[i];
            // Digits are stripped from the blendshape name before matching, so the index found is
            // used directly as a `bsMapper` slot.
            int index = GetStringMatching(defaultBsNameList, temp.bs_name);
            if (index != -1)
            {
                BSMapperList elem = config.bsMapper[index];
                // Replaces any earlier mapping, so when two blendshapes match the same slot, the
                // later one in `bsInfo` wins.
                elem.mapMetas = new List<BSMapMeta>() { new BSMapMeta(config.bsInfo[i]) };
            }
        }
    }

    /// <summary>
    /// 获取最符合字符串搜索结果
    /// </summary>
    /// <param name="matchList"></param>
    /// <param name="str"></param>
    /// <returns>匹配度最高的匹配列表中的索引</returns>
    private static int GetStringMatching(List<string>[] matchList, string str)
    {
        // `max` starts below zero, so if the underscore pass never runs or never matches, the
        // threshold below returns -1.
        int result = -1;
        int count = 0;
        float max = -1;
        if (!string.IsNullOrEmpty(str))
        {
            //去除数字
            str = Regex.Replace(str, @"[0-9]", "", RegexOptions.IgnoreCase);
            for (int i = 0; i < matchList.Length; i++)
            {
                if (matchList[i] != null && matchList[i].Contains(str))
                {
                    // A whole-name hit returns the first such slot at once, skipping the 0.5
                    // threshold check at the end.
                    return i;
                }
            }

            //部分需要按下划线分开进行匹配
            if (str.Contains('_'))
            {
                // Each part is checked against every slot, and a slot's score is the share of
                // parts it contains; empty parts from doubled underscores still count in the
                // total.
                string[] strs = str.Split('_');
                for (int i = 0; i < matchList.Length; i++)
                {
                    count = 0;
                    foreach (var item in strs)
                    {
                        if (matchList[i] != null && matchList[i].Contains(item))
                        {
                            count++;
                            // The comparison is strictly greater, so on a tie the earlier slot
                            // keeps the result.
                            if ((float)count / strs.Length > max)
                            {
                                max = (float)count / strs.Length;
                                result = i;
                            }
                        }
                    }
                }
            }
        }
        // For example, "Eye_Blink_L" with "Eye" and "Blink" in one slot scores 2/3 and is
        // accepted; a 1-of-2 match scores exactly 0.5 and is also accepted.
        if (max < 0.5f)
        {
            return -1;
        }
        else
        {
            return result;
        }
    }

    /// <summary>
    /// 修改后的关键词 用于匹配Blendshape
    /// </summary>
    /// <returns></returns>
    private static List<string>[] GetMatchingKeyWords()
    {
        string[] defaultBsNames = ReadTxtLine(FilePath.AssetsPath + "Others/AniMojiRegex.txt");
        List<string>[] defaultBsNameList = new List<string>[defaultBsNames.Length];
        for (int i = 0; i < defaultBsNames.Length; i++)
        {
            // Each line becomes one group of words that count as equivalent.
            string[] temp = defaultBsNames[i].Split(' ');
            // `Split` always returns at least one element, so every entry is filled; a blank line
            // gives a group holding one empty string.
            if (temp.Length != 0)
            {
                defaultBsNameList[i] = temp.ToList();
            }
        }
        return defaultBsNameList;
    }

    /// <summary>
    /// 根据关键字映射生成List
    /// </summary>
    /// <param name="list"></param>
    /// <param name="keyWords"></param>
    /// <returns></returns>
    private static List<string> GetMatchingList(List<string> list, List<string>[] keyWords)
    {
        // Extra words are collected apart and added after the loop, because `list` cannot change
        // while `foreach` walks it.
        List<string> result = new List<string>();

        foreach (string str in list)
        {
            for (int i = 0; i < keyWords.Length; i++)
                if (keyWords[i].Contains(str))
                {
                    // Any group holding the word exactly adds its other words in lower case,
                    // skipping those that contain the word as a substring; with a group "Blink
                    // close shut", the word "Blink" adds "close" and "shut". The same word may be
                    // added more than once.
                    result.AddRange(keyWords[i].Where(x => !x.Contains(str)).Select(x => x.ToLower()));
                }
        }
        if (result.Count > 0)
        {
            // Changes the list passed in and returns that same instance.
            list.AddRange(result);
        }

        return list;
    }

    /// <summary>
    /// 通过Live2d版将BS自动映射为表情
    /// </summary>
    /// <param name="config"></param>
    /// <param name="modelPath"></param>
    private static void AutoMapperWithLive2DPlugin(RuntimeConfig config, string modelPath)
    {
        // The slots used below exist only in the layout `CombiExpression` builds; a non-empty list
        // built another way with fewer than 14 entries makes the indexing below throw.
        if (config.expExpandList.Count == 0)
        {
            CombiExpression(config);
        }

        //表情表达式组合
        for (int i = 0; i < config.bsInfo.Count; i++)
        {
            BsQudongElement temp = config.bsInfo[i];
            // Each parameter is accepted in both spellings, the CamelCase "Param…" form and the
            // upper-case "PARAM_…" form.
            if (temp.bs_name == "ParamEyeROpen" || temp.bs_name == "PARAM_EYE_R_OPEN")
            {
                //眨眼
                ExpExpansion eyeOpenExp = config.expExpandList[0];
                // The slot's map is replaced with only this blendshape, so a later duplicate
                // parameter overwrites an earlier one.
                eyeOpenExp.map = new List<BSMapMeta> { new BSMapMeta(temp) };
            }
            else if (temp.bs_name == "ParamEyeLOpen" || temp.bs_name == "PARAM_EYE_L_OPEN")
            {
                //眨眼
                ExpExpansion eyeOpenExp = config.expExpandList[1];
                eyeOpenExp.map = new List<BSMapMeta> { new BSMapMeta(temp) };
            }
            else if (temp.bs_name == "ParamBrowRY" || temp.bs_name == "PARAM_BROW_R_Y")
            {
                //挑眉
                ExpExpansion browY = config.expExpandList[2];
                browY.map = new List<BSMapMeta> { new BSMapMeta(temp) };
            }
            else if (temp.bs_name == "ParamBrowLY" || temp.bs_name == "PARAM_BROW_L_Y")
            {
                //挑眉
                ExpExpansion browY = config.expExpandList[3];
                browY.map = new List<BSMapMeta> { new BSMapMeta(temp) };
            }
            else if (temp.bs_name == "ParamEyeBallX" || temp.bs_name == "PARAM_EYE_BALL_X")
            {
                //眼球
                ExpExpansion eyeBallX = config.expExpandList[4];
                eyeBallX.map = new List<BSMapMeta> { new BSMapMeta(temp) };
            }
            else if (temp.bs_name == "ParamEyeBallY" || temp.bs_name == "PARAM_EYE_BALL_Y")
            {
                //眼球
                ExpExpansion eyeBallY = config.expExpandList[5];
                eyeBallY.map = new List<BSMapMeta> { new BSMapMeta(temp) };
            }
            else if (temp.bs_name == "ParamMouthOpenY"|| temp.bs_name == "PARAM_MOUTH_OPEN_Y")
            {
                //张嘴
                ExpExpansion mouthOpenY = config.expExpandList[13];
                // The mouth-open parameter goes to slot 13, the last entry `CombiExpression`
                // appends, and not to the next slot in sequence.
                mouthOpenY.map = new List<BSMapMeta> { new BSMapMeta(temp) };
            }
            else if (temp.bs_name == "ParamMouthForm" || temp.bs_name == "PARAM_MOUTH_FORM")
            {
                //咧嘴
                ExpExpansion mouthForm = config.expExpandList[6];
                mouthForm.map = new List<BSMapMeta> { new BSMapMeta(temp) };
            }
            else if (temp.bs_name == "ParamAngleX" || temp.bs_name == "PARAM_ANGLE_X")
            {
                //角度
                ExpExpansion angleX = config.expExpandList[7];
                angleX.map = new List<BSMapMeta> { new BSMapMeta(temp) };
            }
            else if (temp.bs_name == "ParamAngleY" || temp.bs_name == "PARAM_ANGLE_Y")
            {
                //角度
                ExpExpansion angleY = config.expExpandList[8];
                angleY.map = new List<BSMapMeta> { new BSMapMeta(temp) };
            }
            else if (temp.bs_name == "ParamAngleZ" || temp.bs_name == "PARAM_ANGLE_Z")
            {
                //角度
                ExpExpansion angleZ = config.expExpandList[9];
                angleZ.map = new List<BSMapMeta> { new BSMapMeta(temp) };
            }
            else if (temp.bs_name == "ParamBodyAngleX" || temp.bs_name == "PARAM_BODY_ANGLE_X")
            {
                //身体角度
                ExpExpansion bodyAngleX = config.expExpandList[10];
                bodyAngleX.map = new List<BSMapMeta> { new BSMapMeta(temp) };
            }
            else if (temp.bs_name == "ParamBodyAngleY" || temp.bs_name == "PARAM_BODY_ANGLE_Y")
            {
                //身体角度
                ExpExpansion bodyAngleY = config.expExpandList[11];
                bodyAngleY.map = new List<BSMapMeta> { new BSMapMeta(temp) };
            }
            else if (temp.bs_name == "ParamBodyAngleZ" || temp.bs_name == "PARAM_BODY_ANGLE_Z")
            {
                //身体角度
                ExpExpansion bodyAngleZ = config.expExpandList[12];
                bodyAngleZ.map = new List<BSMapMeta> { new BSMapMeta(temp) };
            }
        }
    }

    /// <summary>
    /// 组合表情
    /// </summary>
    /// <param name="config"></param>
    public static void CombiExpression(RuntimeConfig config)
    {
        #region Expression 相关 组合表情

        #region bs组合成表情
        //浇筑上眼睑
        config.expExpandList.Add(new ExpExpansion { name = "组合表情" + (config.expExpandList.Count + 1), cal = "1.0 - {0}", type = ExpType.Normal, expIndex = new List<int> { 8 } });
        // `CombiExpression` appends 14 entries in a fixed order: slots 0–6 combine tracking inputs
        // listed in `expIndex`, slots 7–12 convert angles, and slot 13 doubles a value. The names
        // are numbered from the current count, so on an empty list they run from 1 to 14. If the
        // list is not empty, these entries land after the existing ones, away from the fixed slots
        // the Live2D pass uses.
        config.expExpandList.Add(new ExpExpansion { name = "组合表情" + (config.expExpandList.Count + 1), cal = "1.0 - {0}", type = ExpType.Normal, expIndex = new List<int> { 9 } });
        //浇筑眼睛睁开
        config.expExpandList.Add(new ExpExpansion { name = "组合表情" + (config.expExpandList.Count + 1), cal = "1.0 - (-{0} + {1} + {2})", type = ExpType.Normal, expIndex = new List<int> { 1, 2, 4 } });
        // Each `cal` has as many placeholders, {0}, {1} and so on, as its `expIndex` list has
        // entries.
        config.expExpandList.Add(new ExpExpansion { name = "组合表情" + (config.expExpandList.Count + 1), cal = "1.0 - (-{0} + {1} + {2})", type = ExpType.Normal, expIndex = new List<int> { 0, 2, 3 } });

        //浇筑开嘴
        config.expExpandList.Add(new ExpExpansion { name = "组合表情" + (config.expExpandList.Count + 1), cal = "{0} - {1}", type = ExpType.Normal, expIndex = new List<int> { 14, 12 } });
        config.expExpandList.Add(new ExpExpansion { name = "组合表情" + (config.expExpandList.Count + 1), cal = "{0} - {1}", type = ExpType.Normal, expIndex = new List<int> { 16, 10 } });

        //浇筑挑眉，收缩会弄到开嘴表情
        config.expExpandList.Add(new ExpExpansion { name = "组合表情" + (config.expExpandList.Count + 1), cal = "({0} + {1}) * 0.8 - ({2} + {3})", type = ExpType.Normal, expIndex = new List<int> { 43, 44, 29, 30 } });
        #endregion

        #region 线性过度
        //弧度转角度
        config.expExpandList.Add(new ExpExpansion { name = "组合表情" + (config.expExpandList.Count + 1), cal = $"57.29 * {{0}}", type = ExpType.Expand, expIndex = new List<int> { 0 } });
        // The doubled braces in the interpolated string produce a literal "{0}", so `cal` reads
        // "57.29 * {0}"; an input of 0.5 gives about 28.6.
        config.expExpandList.Add(new ExpExpansion { name = "组合表情" + (config.expExpandList.Count + 1), cal = $"57.29 * {{0}}", type = ExpType.Expand, expIndex = new List<int> { 1 } });
        config.expExpandList.Add(new ExpExpansion { name = "组合表情" + (config.expExpandList.Count + 1), cal = $"57.29 * {{0}}", type = ExpType.Expand, expIndex = new List<int> { 2 } });

        //弧度转角度并缩放
        config.expExpandList.Add(new ExpExpansion { name = "组合表情" + (config.expExpandList.Count + 1), cal = $"57.29 * {{0}} * 0.3", type = ExpType.Expand, expIndex = new List<int> { 0 } });
        // Adds the 0.3 factor on top of the degree conversion, so an input of 0.5 gives about 8.6
        // instead of 28.6.
        config.expExpandList.Add(new ExpExpansion { name = "组合表情" + (config.expExpandList.Count + 1), cal = $"57.29 * {{0}} * 0.3", type = ExpType.Expand, expIndex = new List<int> { 1 } });
        // Slots 10–12 use inputs 0, 1 and 2, the same inputs as slots 7–9.
        config.expExpandList.Add(new ExpExpansion { name = "组合表情" + (config.expExpandList.Count + 1), cal = $"57.29 * {{0}} * 0.3", type = ExpType.Expand, expIndex = new List<int> { 2 } });

        //张嘴
        config.expExpandList.Add(new ExpExpansion { name = "组合表情" + (config.expExpandList.Count + 1), cal = $"{{0}} * 2", type = ExpType.Normal, expIndex = new List<int> { 24 } });
        #endregion 线性过度
        #endregion
    }

    
}
