	/// <summary>
	/// String constants: tag values for collider, obstacle, building, building base, player, unit,
	/// effect and turret base objects, plus key strings for a user id and name in regular and
	/// temporary pairs.
	/// </summary>
	public class Tag
	{
		public static string TAG_COLLIDER = "collider";
		public const string TAG_OBSTACLE = "TAG_OBSTACLE";
		public const string TAG_BLD = "TAG_BLD";
		public const string TAG_BLD_BASE = "TAG_BLD_BASE";
		public const string TAG_PLAYER = "Player";
		public const string TAG_UNIT = "UNIT";
		public static string TAG_EFFECT = "EFFECT";
		public const string TAG_TURRET_BASE = "TBASE";
	
		public static string USER_ID = "APPLE_USER_ID";
		public static string USER_NAME = "APPLE_USER_NAME";
		
		public static string TMP_USER_ID = "TMP_USER_ID";
		public static string TMP_USER_NAME = "TMP_USER_NAME";
	}
