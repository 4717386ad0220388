// Stand-in for LibMMD's Unity-side settings (plugin stand-in): whether the model casts and receives shadows, which
// the scripts force on. The engine stand-in's renderer is blank, so nothing reads the settings.
namespace LibMMD.Unity3D
{
    public enum MmdConfigSwitch
    {
        ForceTrue,
    }

    public class MmdUnityConfig
    {
        public MmdConfigSwitch EnableDrawSelfShadow;
        public MmdConfigSwitch EnableCastShadow;
    }
}
