// AppManager.cs imports this namespace but uses none of its types; it holds none yet.
namespace ConfigurationAsset
{
}
