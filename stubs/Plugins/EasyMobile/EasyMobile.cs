// Stand-in for the EasyMobile plugin: SlgCamera.cs imports its namespace but uses none of its types.
namespace EasyMobile
{
}
