// Stand-in for the face-capture SDK's inference tool class (plugin stand-in). The SDK asks the graphics
// driver whether its TensorRT back end can run; here the answer comes from the engine stand-in's
// graphics device, which is the blank renderer ("Null Device"), so no TensorRT GPU is found, and the network
// type is the CPU one.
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

    /// <summary>
    /// The network the SDK runs: 0 TensorRT on an NVIDIA GPU, 1 the general GPU network (a graphics device with
    /// memory of its own), 2 the CPU network. Body and hand tracking need 0 or 1.
    /// </summary>
    public static int GetYCNNNetType()
    {
        if (CheckTensorrtGPUValid()) return 0;
        return SystemInfo.graphicsMemorySize > 0 ? 1 : 2;
    }
}
