/// <summary>
/// The emotions the face capture scores, in the order of KsFaceInfo.emotions.
/// </summary>
public enum EmotionType
{
    happy,
    sad,
    surprise,
    angry,
}
