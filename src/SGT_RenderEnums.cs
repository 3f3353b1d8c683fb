/// <summary>There are two possible surface configurations.</summary>
public enum SGT_SurfaceConfiguration
{
	Sphere,
	Cube
}

/// <summary>Some layers support an optional separate sun shine mode (e.g. night lights). This enum lets you choose it.</summary>
public enum SGT_ShaderUsage
{
	NeverEnabled,
	SometimesEnabled,
	AlwaysEnabled
}

/// <summary>Shadow casters usually are either a sphere (Planet), or a ring (Ring), this enum lets you choose.</summary>
public enum SGT_ShadowOccluder
{
	Ring,
	Planet
}

public enum SGT_StarfieldDistribution
{
	OnSphere,
	OnDome,
	OnCircle,
	OnCube,
	InSphere,
	InDome,
	InCircle,
	InCube,
	EllipticalGalaxy
}
