namespace LipSync
{
    /// <summary>
    /// One viseme (mouth shape of a speech sound): its name and the expression values (VCFExpressionIndex order)
    /// that show it.
    /// </summary>
    public class VismeInfo
    {
        public string name;
        public float[] exp;
    }

    /// <summary>
    /// The visemes one lip-sync drive can show.
    /// </summary>
    public class VismeStore
    {
        public VismeInfo[] vismes;
    }
}
