/// <summary>
/// One camera frame as the view hands it to the menu through MemoryMapper: width x height RGB pixels, three bytes
/// each, rows from the top.
/// </summary>
public struct FaceImage
{
    public int width;
    public int height;
    public byte[] bytes;
}
