/// <summary>
/// Enums that configure texture atlas packing: trimming, border mode and size, result codes, and
/// square atlas sizes.
/// </summary>
public enum SGT_PackerTrim
{
	None,
	Transparent,
	Colour,
	Auto
}

public enum SGT_PackerBorder
{
	Transparent,
	Clamp,
	Repeat
}

public enum SGT_PackerBorderSize
{
	None,
	OnePixel,
	TenPercent,
	TwentyPercent,
	ThirtyPercent,
	FourtyPercent,
	FiftyPercent
}

public enum SGT_PackerResult
{
	Success,
	AtlasTooSmall,
	NotEnoughAtlases,
	Unknown
}

public enum SGT_SquareSize
{
	/// <summary>
	/// Each value equals its side length in pixels, so Square256 casts to 256.
	/// </summary>
	Square32   = 32,
	Square64   = 64,
	Square128  = 128,
	Square256  = 256,
	Square512  = 512,
	Square1024 = 1024,
	Square2048 = 2048
}
