using System.IO;
using System.Text;

/// <summary>
/// Plain text files read by line.
/// </summary>
public static class TxtUtility
{
    /// <summary>
    /// Every line of the file, blank ones included, without their line ends; null when the file does not exist.
    /// </summary>
    public static string[] ReadTxtLine(string path)
    {
        if (!File.Exists(path))
        {
            return null;
        }
        return File.ReadAllLines(path, Encoding.UTF8);
    }
}
