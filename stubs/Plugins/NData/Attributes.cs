// Stand-in for NData's attributes that mark bound members for its editor; they change nothing at run time.
using System;

namespace EZData
{
	public enum DataContextEditor
	{
		Basic,
	}

	[AttributeUsage(AttributeTargets.All)]
	public class DataContextAttribute : Attribute
	{
		public string DisplayName { get; set; }
		public DataContextEditor Editor { get; set; }
		public bool Constant { get; set; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public class PropertyAttribute : Attribute
	{
	}
}
