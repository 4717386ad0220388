/*
 * Frame-rate choices for the menu, indexed by SettingData.FPSIndex.
 */
namespace AppMain
{
    public class ConstantConfig
    {
        public static int[] fpsOfMenu = { 30, 27, 24 };
    }
}
