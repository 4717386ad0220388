// Stand-in for the OPS obfuscator's attribute namespace (plugin stand-in): the scripts only import it
// (PanelTalkingHeadMediator.cs, UIRootMediator.cs) and apply none of its attributes, so it holds one internal
// placeholder.
namespace OPS.Obfuscator.Attribute
{
    internal static class Placeholder
    {
    }
}
