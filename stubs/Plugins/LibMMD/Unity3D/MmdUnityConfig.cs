// Stand-in for LibMMD's Unity-side settings (plugin stand-in): whether the model casts and receives shadows,
// forced on or off or as its materials say. The engine stand-in's renderer is blank, so the settings are kept
// by the MmdGameObject and draw nothing.
namespace LibMMD.Unity3D
{
    public enum MmdConfigSwitch
    {
        AsModel,
        ForceTrue,
        ForceFalse,
    }

    public class MmdUnityConfig
    {
        public MmdConfigSwitch EnableDrawSelfShadow = MmdConfigSwitch.AsModel;
        public MmdConfigSwitch EnableCastShadow = MmdConfigSwitch.AsModel;
    }
}
