// App.cs imports this namespace; the facade it starts, MyFacade, is global (AppMain.cs names it from namespace
// AppMain without this import), so the namespace holds none of the types in src.
namespace HS
{
}
