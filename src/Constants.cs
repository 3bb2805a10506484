/// <summary>
/// Collects the game's shared fixed values in one place as compile-time constants. These cover tag
/// and layer names looked up at run time, keys under which settings are stored, scoring and star
/// thresholds, power-up timings and strengths, display text, shader names and service identifiers.
/// The strings for tags, layers, scenes and shaders must match the names set up in the Unity
/// project exactly. Settings keys must stay unchanged once players have stored data under them, or
/// that data can no longer be found.
/// </summary>
public class Constants {

    // Tags
    public const string TAG_PLAYER						= "Player";
	/// <summary>
	/// Tag strings must match tags defined in the project's tag list; a Unity lookup such as
	/// GameObject.FindWithTag raises an error for a tag that is not defined.
	/// </summary>
	public const string TAG_FALLING_PLATFORMS			= "FallingPlatforms";
	public const string TAG_ITEM_EQUIPMENT_LOCATION_CENTRE	= "ItemEquipmentLocationCentre";
	public const string TAG_ITEM_EQUIPMENT_LOCATION_BACK = "ItemEquipmentLocationBack";
	public const string TAG_MADU						= "Madu";
	public const string TAG_LEVEL_AREAS					= "LevelAreas";
	public const string TAG_MAIN_UI_CAMERA				= "MainUICamera";

	// Layer
	public const string LAYER_BANDAGES 					= "Bandages";
	/// <summary>
	/// Layer names resolve to layer numbers through LayerMask.NameToLayer, which returns -1 for a
	/// name not defined in the project, so a misspelt name here matches no layer without any error.
	/// </summary>
	public const string LAYER_PLATFORMS 				= "Platforms";
	public const string LAYER_IGNORE_ALL_COLLISIONS		= "IgnoreAllCollisions";
	public const string LAYER_LEVEL_AREAS 				= "LevelAreas";
	public const string LAYER_UI						= "UI";
	public const string LAYER_ENEMIES					= "Enemies";
	public const string LAYER_PLAYER					= "Player";
	public const string LAYER_PICKUP_OBJECTS			= "PickUpObjects";
	public const string LAYER_POLES						= "Poles";
	public const string LAYER_TRAPS 					= "Traps";
	public const string LAYER_SLIPPERY_OBJECTS			= "SlipperyObjects";
	public const string LAYER_BANDAGE_IGNORE_ALL        = "BandageIgnoreAll";

	// Scenes
	public const string SCENE_MAIN_MENU					= "MainMenu";

    // Google Game Services Authentication Constants
    public const string CLIENT_ID						= "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com";
    public const string CLIENT_SECRET					= "YOUR_GOOGLE_CLIENT_SECRET";

    public const string PASSWORD_HASH					= "YOUR_PASSWORD_HASH";

    // Settings
    public const string SETTING_GOOGLE_GAME_AUTH_ACCEPTED			= "GoogleGameAuthAccepted";
	/// <summary>
	/// Keys for stored settings; renaming a key string makes previously stored values unreachable,
	/// because the old key is no longer read.
	/// </summary>
	public const string SETTING_GOOGLE_GAME_AUTH_DECLINED			= "GoogleGameAuthDeclined";
	public const string SETTING_PLAYER_ID							= "PlayerID";
	public const string SETTING_PARSE_ACCOUNT_CREATED				= "ParseAccountCreated";
	public const string SETTING_IS_WORLDS_SYNCHRONIZED				= "IsWorldsSynchronized";
	/// <summary>
	/// The stored key is the string on the right, not the constant's name, so keep that text as it
	/// is to find existing values.
	/// </summary>
	public const string SETTING_IS_INVENTORY_SYNCHRONIZED			= "IsStoreSynchronized";
	public const string SETTING_GRAPHICS_QUALITY					= "GraphicsQuality";
	public const string SETTING_MUSIC_VOLUME						= "MusicVolume";
	public const string SETTING_SOUNDS_VOLUME						= "SoundsVolume";
	public const string SETTING_ALWAYS_SHOW_POWERUP_BAR				= "AlwaysShowPowerupBar";
	public const string SETTING_SHOW_MADU_CHAT 						= "ShowMaduChat";
	public const string SETTING_SELECTED_SKIN						= "SelectedSkin";
	public const string SETTING_CHECK_GPS_DATA_EXISTS				= "CheckGpsDataExists";
	public const string SETTING_SHOW_ADVERT_PROBABILITY				= "ShowAdvertProbability";
	public const string SETTING_LEADERBOARD_PREVIOUS_RANK			= "LeaderboardPreviousRank";
	public const string SETTING_LEADERBOARD_CURRENT_RANK			= "LeaderboardCurrentRank";
	public const string SETTING_PLAYER_EMAIL_ADDRESS				= "PlayerEmailAddress";
	public const string SETTING_IS_BETA								= "IsBetaVersion";
    public const string SETTING_THREE_D_PRINTING_ID                 = "ThreeDPrintingID";
    public const string SETTING_ASK_GRAPHICS_QUALITY                = "AskGraphicsQuality";
    public const string SETTING_STORE_EARN_DAILY_INVITE_LIMIT		= "StoreDailyInviteLimit";

    /// <summary>
    /// Keys recording which store earning actions have been completed, plus a count of videos
    /// watched.
    /// </summary>
    public const string SETTING_STORE_EARN_INVITE_DONE              = "StoreInviteDone";
    public const string SETTING_STORE_EARN_SHARE_DONE               = "StoreShareDone";
    public const string SETTING_STORE_EARN_WATCH_ADVERT_DONE        = "StoreWatchAdvertDone";
    public const string SETTING_STORE_EARN_NUMBER_OF_VIDEOS_WATCHED = "StoreVideosWatched";
    public const string SETTING_STORE_REMOVE_ADVERTS_PURCHASED      = "StoreRemoveAdvertsPurchased";

    /// <summary>
    /// Key for a restore-transactions setting; like the other keys, its text must stay stable.
    /// </summary>
    public const string SETTING_BILLING_RESTORE_TRANSACTIONS        = "BillingRestoreTransactions";

    public const string SETTING_APP_FIRST_RUN                       = "ApplicationFirstRun";

    // Secret Key
    public const string SECRET_KEY                                  = "{0}YOUR_SECRET_KEY";
	
	// Dialog Titles
	public const string EDITOR_DIALOG_TITLE								= "Brightforge Studio";
	public const string GAME_PLAY_DIALOG_TITLE							= "Bungee Mummy";
	
	// Scene names
	public const string MAIN_MENU_SCENE								= "MainMenu";

    // Labels
    public const string NO_INTERNET_CONNECTION_MESSAGE = "Internet Connection is not Available";

    // General
    public const string GAME_VERSION								= "1.16";
	/// <summary>
	/// The constants around here are fixed general strings used as given.
	/// </summary>
	public const string HONEYTRACKS_SPACE							= "Android";
	
	//Points
	public const int TIME_POINTS									= 200;
	public const float TIME_EXCLUSION								= 0.25f;	// remove this amount from total time
	public const int SCARAB_POINTS 									= 1000;
	/// <summary>
	/// Star thresholds as fractions rising from one star to three in equal steps of 0.25.
	/// </summary>
	public const float ONE_STAR 									= 0.25f;
	public const float TWO_STAR 									= 0.50f;
	public const float THREE_STAR 									= 0.75f;
	
	// Power ups
	public const float POWERUP_TIME_STUN_BANDAGE					= 5.0f;
	/// <summary>
	/// Power-up timings and values: floats for timed effects and ints for counts and strengths.
	/// Every timed bandage effect uses 25.0 except the stun bandage, which uses 5.0.
	/// </summary>
	public const float POWERUP_TIME_STRONG_BANDAGE					= 25.0f;
	public const float POWERUP_TIME_FEATHER_FALL					= 25.0f;
	public const float POWERUP_TIME_DOUBLE_LENGTH_BANDAGE			= 25.0f;
	public const float POWERUP_TIME_FLOATING_BANDAGE				= 25.0f;	
	public const int POWERUP_VALUE_ARMOUR_HITPOINTS					= 5;
	public const float POWERUP_VALUE_STUN_ENEMY_DURATION			= 5.0f;
	public const int POWERUP_VALUE_STRONG_HIT_STRENGTH				= 4;

    // Powerup Names
    public const string POWERUP_NAME_DOUBLE_LENGTH					= "Double Length Bandage";
	/// <summary>
	/// User-facing display names for the power-ups; any code that matches power-ups by name must
	/// use exactly the same text.
	/// </summary>
	public const string POWERUP_NAME_ARMOUR							= "Armour";
	public const string POWERUP_NAME_FEATHERFALL					= "Feather Fall";
	public const string POWERUP_NAME_STUNBANDAGE 					= "Stun Bandage";
	public const string POWERUP_NAME_STRONG_BANDAGE					= "Strong Bandage";
	public const string POWERUP_NAME_MADU_FLY						= "Madu Fly";
	public const string POWERUP_NAME_FLOATING_BANDAGE				= "Floating Bandage";

	public const string ITEM_NAME_SCARAB							= "Scarab";

	// Shaders
	public const string SHADER_MOBILE_DIFFUSE_NAME 					= "Mobile/Diffuse";
	/// <summary>
	/// Shader names must match a shader's name exactly to be found; the alpha entry is the name of
	/// a property within that shader rather than a shader name.
	/// </summary>
	public const string SHADER_TRANSPARENT_SET_ALPHA_NAME			= "Mobile/Transparent/Diffuse Set Alpha";
	public const string SHADER_TRANSPARENT_SET_ALPHA_ALPHA			= "_Alpha";
	
	// Delays
	public const float ADVERT_DURATION								= 2.0f;

	// Adverts
	public const string ADVERTS_ADCOLONY_ANDROID_APP_ID				= "YOUR_ADCOLONY_ANDROID_APP_ID";
	/// <summary>
	/// Advertising identifiers grouped by store platform, each with one app ID and two zone IDs,
	/// one for interstitials and one for rewarded video.
	/// </summary>
	public const string ADVERTS_ADCOLONY_ANDROID_ZONE_ID_INTERSTITIAL = "YOUR_ADCOLONY_ANDROID_INTERSTITIAL_ZONE_ID";
	public const string ADVERTS_ADCOLONY_ANDROID_ZONE_ID_REWARDED_VIDEO	= "YOUR_ADCOLONY_ANDROID_REWARDED_VIDEO_ZONE_ID";
	public const string ADVERTS_ADCOLONY_IOS_APP_ID 				= "YOUR_ADCOLONY_IOS_APP_ID";
	public const string ADVERTS_ADCOLONY_IOS_ZONE_ID_INTERSTITIAL 	= "YOUR_ADCOLONY_IOS_INTERSTITIAL_ZONE_ID";
	public const string ADVERTS_ADCOLONY_IOS_ZONE_ID_REWARDED_VIDEO	= "YOUR_ADCOLONY_REWARDED_VIDEO_ZONE_ID";
    public const string ADVERTS_ADCOLONY_AMAZON_APP_ID              = "YOUR_ADCOLONY_AMAZON_APP_ID";
    public const string ADVERTS_ADCOLONY_AMAZON_ZONE_ID_INTERSTITIAL = "YOUR_ADCOLONY_AMAZON_INTERSTITIAL_ZONE_ID";
    public const string ADVERTS_ADCOLONY_AMAZON_ZONE_ID_REWARDED_VIDEO = "YOUR_ADCOLONY_REWARDED_VIDEO_ZONE_ID";

    // Worlds friendly names
    public const string WORLD_ONE_FRIENDLY = "The Great Pyramid";
    /// <summary>
    /// Display names for worlds one to six, in world order.
    /// </summary>
    public const string WORLD_TWO_FRIENDLY = "The Bandit's Mine";
    public const string WORLD_THREE_FRIENDLY = "**Water Caves**";
    public const string WORLD_FOUR_FRIENDLY = "**City of the Dead**";
    public const string WORLD_FIVE_FRIENDLY = "**Ice Caves**";
    public const string WORLD_SIX_FRIENDLY = "**Snowy City**";

    // Leaderboard
    public const string LEADERBOARD_SPRITE_NAMES                    = "LeaderboardDivision";

    // Social
    public const int FACEBOOK_SCARAB_GAINED_PER_FRIEND_INVITE       = 1;

    // 3D Printing
    public const string THREE_D_PRINTING_USERNAME                   = "YOUR_3D_PRINTING_USERNAME";
    public const string THREE_D_PRINTING_PASSWORD                   = "YOUR_3D_PRINTING_PASSWORD";
    /// <summary>
    /// Product identifiers, one per printable model named in the constant, used exactly as written.
    /// </summary>
    public const string STL_PRODUCT_SNAKE                           = "549209b541d176f440a0ee76";
    public const string STL_PRODUCT_COBRA_BOSS                      = "5492092e41d176f440a0ee73";
    public const string STL_PRODUCT_BUNGEE_MUMMY                    = "5492fe0462e9491aafa22a79";
    public const string STL_PRODUCT_CHAMELEON_BOSS                  = "5492091841d176f440a0ee72";
    public const string STL_PRODUCT_PHERO_KEYCHAIN                  = "5492096e41d176f440a0ee75";
    public const string STL_PRODUCT_MADU_KEYCHAIN                   = "5492095541d176f440a0ee74";
}
