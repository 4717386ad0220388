/// <summary>
/// The block shared between the view and the menu: the last status string the view wrote (answers to the menu's
/// calls) and the last camera frame. The program runs as one process here, so the block is a plain in-process
/// store; Clear empties it when the program quits.
/// </summary>
public static class MemoryMapper
{
    static readonly object s_lock = new object();
    static string s_string;
    static FaceImage s_image;
    static bool s_has_image;

    public static void WriteString(string value)
    {
        lock (s_lock)
        {
            s_string = value;
        }
    }

    /// <summary>
    /// Keeps a copy of the frame, so the writer may reuse its buffer.
    /// </summary>
    public static void Write(FaceImage image)
    {
        lock (s_lock)
        {
            int length = image.width * image.height * 3;
            if (s_image.bytes == null || s_image.bytes.Length != length)
            {
                s_image.bytes = new byte[length];
            }
            System.Array.Copy(image.bytes, s_image.bytes, length);
            s_image.width = image.width;
            s_image.height = image.height;
            s_has_image = true;
        }
    }

    /// <summary>
    /// The last frame written, copied into image; false when there is none.
    /// </summary>
    public static bool Read(ref FaceImage image)
    {
        lock (s_lock)
        {
            if (!s_has_image)
            {
                return false;
            }
            if (image.bytes == null || image.bytes.Length != s_image.bytes.Length)
            {
                image.bytes = new byte[s_image.bytes.Length];
            }
            System.Array.Copy(s_image.bytes, image.bytes, s_image.bytes.Length);
            image.width = s_image.width;
            image.height = s_image.height;
            return true;
        }
    }

    public static void Clear()
    {
        lock (s_lock)
        {
            s_string = null;
            s_image = new FaceImage();
            s_has_image = false;
        }
    }
}
