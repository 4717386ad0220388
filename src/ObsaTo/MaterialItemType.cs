namespace ObsaTo
{
    /// <summary>
    /// Which file of a material is downloaded: its icon or the resource itself. Saved as a number
    /// in MaterialInfoSet.json (MaterialDBInfo.itemType).
    /// </summary>
    public enum MaterialItemType
    {
        ICON,
        RES,
    }
}
