using System;

/// <summary>
/// One PSD animation or build file of the downloaded packs (PsdAnim/*anim*.json, *build*.json), read by
/// PsdAnimDownloadManager through JsonUtility. No caller reads a field of it yet.
/// </summary>
[Serializable]
public class AnimInfo
{
}
