// Stand-in for the SimpleJSON library: MainScreen_View.cs imports its namespace but uses none of its types.
namespace SimpleJSON
{
}
