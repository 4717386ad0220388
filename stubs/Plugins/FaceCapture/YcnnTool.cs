// Stand-in for the face-capture SDK's inference tool class (plugin stand-in). The SDK asks the graphics
// driver whether its TensorRT back end can run; here the answer comes from the engine stand-in's
// graphics device, which is the blank renderer ("Null Device"), so no TensorRT GPU is found.
using UnityEngine;

public static class YcnnTool
{
    /// <summary>
    /// True when the graphics device is an NVIDIA one, the only kind TensorRT runs on.
    /// </summary>
    public static bool CheckTensorrtGPUValid()
    {
        string gpu = SystemInfo.graphicsDeviceName ?? "";
        return gpu.ToUpperInvariant().Contains("NVIDIA");
    }
}
