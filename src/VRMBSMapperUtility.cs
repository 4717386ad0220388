using System.Collections.Generic;
using System.Text.RegularExpressions;
using AppMain;

/// <summary>
/// Automatic expression mapping of a VRM model: each tracked channel (one line of Others/Animoji.txt, in channel
/// order, the channel's name in its second field) is mapped onto the model's blend shape whose name ends with
/// that name, case and separators ignored. The VRM counterpart of Live2DBSMapperUtility.
/// </summary>
public class VRMBSMapperUtility
{
    public static void AutoMapperAnimoji(RuntimeConfig config)
    {
        string[] lines = TxtUtility.ReadTxtLine(FilePath.AssetsPath + "Others/Animoji.txt");
        if (lines == null)
        {
            return;
        }
        for (int i = 0; i < lines.Length && i < config.bsMapper.Count; i++)
        {
            string[] fields = lines[i].Split(' ');
            if (fields.Length < 2 || string.IsNullOrEmpty(fields[1]))
            {
                continue;
            }
            string key = Normalize(fields[1]);
            BsQudongElement match = config.bsInfo.Find(f => !string.IsNullOrEmpty(f.bs_name) && Normalize(f.bs_name).EndsWith(key));
            if (match != null)
            {
                config.bsMapper[i].mapMetas = new List<BSMapMeta> { new BSMapMeta(match) };
            }
        }
    }

    static string Normalize(string name)
    {
        return Regex.Replace(name, "[^A-Za-z0-9]", "").ToLowerInvariant();
    }
}
