using System;
using UnityEngine;

/// <summary>
/// None is 0, so an unassigned value of this type reads as None.
/// </summary>
public enum ADCVideoZoneType
{
	None = 0,               // don't define
	Interstitial = 1,       // interstitial ad
	V4VC = 2,               // virtual currency rewarding video
}
/// <summary>
/// Source type within camera. Use it if you need to have fullsize photo or its thumbnail
/// </summary>
public enum AN_CameraCaptureType
{
    /// <summary>
    /// Photo file will be scalled down to 256px
    /// </summary>
    Thumbnail = 0,
    /// <summary>
    /// Camera will return photo at default resolution
    /// </summary>
    FullSizePhoto = 1,
}
/// <summary>
/// Codes 0x00 to 0x02 report the outcome of a check, and 0x03 to 0x09 report errors.
/// </summary>
public enum AN_LicenseRequestResult {
    RESULT_LICENSED = 0x00,
    RESULT_RETRY = 0x01,
    RESULT_NOT_LICENSED = 0x02,

    ERROR_CHECK_IN_PROGRESS=0x03,
    ERROR_INVALID_PACKAGE_NAME=0x04,
    ERROR_INVALID_PUBLIC_KEY=0x05,
    ERROR_MISSING_PERMISSION=0x06,
    ERROR_NON_MATCHING_UID=0x07,
    ERROR_NOT_MARKET_MANAGED=0x08,
    ERROR_UNKNOWN=0x09
}
public enum AN_PlusBtnAnnotation {
  ANNOTATION_NONE = 0,
  ANNOTATION_BUBBLE = 1,
  ANNOTATION_INLINE = 2
}
public enum AN_PlusBtnSize {
  SIZE_SMALL = 0,
  SIZE_MEDIUM = 1,
  SIZE_TALL = 2,
  SIZE_STANDARD = 3
}
public enum AdroidActivityResultCodes
{
    /// <summary>
    /// Success is -1, not 0. Zero means cancelled, so a zero or non-zero test can't stand in for a
    /// comparison with RESULT_OK.
    /// </summary>
    RESULT_OK = -1,
    RESULT_CANCELED = 0,
    RESULT_FIRST_USER = 1
}
public enum AndroidDialogResult
{
    YES,
    NO,
    RATED,
    REMIND,
    DECLINED,
    CLOSED
}
/// <summary>
/// Values are zero-based, with JANUARY 0 and DECEMBER 11. A one-based month such as 3 for March
/// maps to (AndroidMonth)(3 - 1).
/// </summary>
public enum AndroidMonth
{
	/// <summary>
	/// Identifies the month of January.
	/// </summary>
    JANUARY, 
	/// <summary>
	/// Identifies the month of February.
	/// </summary>
    FEBRUARY, 
    /// <summary>
    ///  Identifies the month of March.
    /// </summary>
    MARCH, 
    /// <summary>
    ///  Identifies the month of April.
    /// </summary>
    APRIL, 
    /// <summary>
    ///  Identifies the month of May.
    /// </summary>
    MAY, 
    /// <summary>
    ///  Identifies the month of June.
    /// </summary>
    JUNE, 
    /// <summary>
	/// Identifies the month of July.
	/// </summary>
    JULY, 
    /// <summary>
    ///  Identifies the month of August.
    /// </summary>
    AUGUST, 
    /// <summary>
	/// Identifies the month of September.
	/// </summary>
    SEPTEMBER, 
    /// <summary>
	/// Identifies the month of October.
	/// </summary>
    OCTOBER, 
    /// <summary>
	/// Identifies the month of November.
	/// </summary>
    NOVEMBER, 
    /// <summary>
	/// Identifies the month of December.
	/// </summary>
    DECEMBER
}

/// <summary>
/// Values follow declaration order. Inserting a member shifts every later value, which changes the
/// meaning of any value kept as a number.
/// </summary>
public enum BackgroundAnimation
{
	ChaosFragment,
	ControlInversion,
	ControlInversionEnd,
	DefragFragment,
	DestroyFragment,
	DivideByZero,
	GridDestruction,
	GridDestructionTravel,
	HaltFragment,
	HideFragment,
	HideEnd,
	OverclockFragment,
	OverclockEnd,
	PlayerDeath,
	TimeOut
}

public enum BackgroundState
{
	Idle,
	Halt,
	Hide,
	Overclock
}
/// <summary>
/// It lists the same four states in the same order as FragmentState, so both number Spawning 0
/// through Inactive 3.
/// </summary>
public enum EnemyState
{
	Spawning,
	Active,
	Dying,
	Inactive
}
public enum EnemyType
{
	Block, 
	Search, 
	Hunt
}
public enum FragmentState
{
	Spawning,
	Active,
	Dying,
	Inactive
}
public enum FragmentType
{
	Add,
	Chaos,
	Defrag,
	Destroy,
	Halt,
	Hide,
	Overclock
}
/// <summary>
/// Numbering starts at 1, so default(GADBannerSize), the value of an unset field, is 0 and names no
/// size.
/// </summary>
public enum GADBannerSize
{
	BANNER = 1,
	SMART_BANNER = 2,
	FULL_BANNER = 3,
	LEADERBOARD = 4,
	MEDIUM_RECTANGLE = 5,
}

/// <summary>
/// Result of purchase in app request
/// </summary>
public enum GADInAppResolution
{
	/// <summary>
	/// Purchse success
	/// </summary>
	RESOLUTION_SUCCESS = 0,
	/// <summary>
	/// Purchase failed due internal error or market is unavailable
	/// </summary>
	RESOLUTION_FAILURE = 1,
	/// <summary>
	/// Current product is unavailable
	/// </summary>
	RESOLUTION_INVALID_PRODUCT = 2,
	/// <summary>
	/// Purchase was cancelled before it was completed
	/// </summary>
	RESOLUTION_CANCELLED = 3
}
public enum GPAchievementState {
    STATE_UNLOCKED = 0,
    STATE_REVEALED = 1,
    STATE_HIDDEN = 2,
}
public enum GPAchievementType {
    TYPE_STANDARD = 0,
    TYPE_INCREMENTAL = 1,
}
/// <summary>
/// Members are listed widest first but numbered narrowest first: TODAY 0, WEEK 1, ALL_TIME 2.
/// Enum.GetValues and comparisons follow the numbers, not this order.
/// </summary>
public enum GPBoardTimeSpan {
    ALL_TIME = 2,
    WEEK = 1,
    TODAY = 0,
}
public enum GPCollectionType{
    GLOBAL = 0,
    FRIENDS=1
}
/// <summary>
/// Members are unnumbered, so STATE_UNCONFIGURED is 0 and is also the default value of the type.
/// </summary>
public enum GPConnectionState {
    STATE_UNCONFIGURED,
    STATE_DISCONNECTED,
    STATE_CONNECTING,
    STATE_CONNECTED,
}
public enum GPGameRequestType {
    TYPE_GIFT=1,
    TYPE_WISH=2,
}
/// <summary>
/// With implicit numbering, VERBOSE is 0 and ERROR is 3, so a higher value means a more severe
/// level.
/// </summary>
public enum GPLogLevel {
    VERBOSE=0,
    INFO,
    WARNING,
    ERROR,
}
public static class GPGConstants {
    public const string APP_ID = "YOUR_APP_ID";
    public static class Achievements {
        public const string TIME_FOR_A_CODE_REVIEW = "CgkIjoX71rkZEAIQBA";
        public const string BUG_FREE = "CgkIjoX71rkZEAIQBQ";
        public const string DIDNT_EVEN_MISS_A_SEMICOLON = "CgkIjoX71rkZEAIQBg";
        public const string DONT_EVEN_NEED_VERSION_CONTROL = "CgkIjoX71rkZEAIQBw";
        public const string COMMIT_THAT = "CgkIjoX71rkZEAIQCA";
        public const string PERFECTIONIST = "CgkIjoX71rkZEAIQCQ";
        public const string FRAGMENTED = "CgkIjoX71rkZEAIQCg";
        public const string MEMORY_WIPED = "CgkIjoX71rkZEAIQCw";
        public const string MY_STACK_IS_OVERFLOWING = "CgkIjoX71rkZEAIQDA";
        public const string STUCK_IN_AN_INFINITE_LOOP = "CgkIjoX71rkZEAIQDQ";
        public const string OUT_OF_RANGE_EXCEPTION_YET = "CgkIjoX71rkZEAIQDg";
        public const string SO_MANY_ERRORS= "CgkIjoX71rkZEAIQFw";
        public const string TERMINATED = "CgkIjoX71rkZEAIQDw";
        public const string HUNTER_BECOMES_HUNTED = "CgkIjoX71rkZEAIQEA";
        public const string IS_THIS_GAME_BROKEN = "CgkIjoX71rkZEAIQFQ";
        public const string LEVEL_UP = "CgkIjoX71rkZEAIQEQ";
        public const string ALL_THE_EXPERIENCE = "CgkIjoX71rkZEAIQEg";
        public const string DING_LEVEL_CAP = "CgkIjoX71rkZEAIQEw";
        public const string LIST_CLEAR = "CgkIjoX71rkZEAIQGw";
        public const string THERES_MORE = "CgkIjoX71rkZEAIQGg";
        public const string SHIP_IT = "CgkIjoX71rkZEAIQFg";
        public const string MEEDLYMEEDLYMEOW = "CgkIjoX71rkZEAIQHQ";
        public const string POWER_WISDOM_COURAGE= "CgkIjoX71rkZEAIQHg";
        public const string WACCA_WACCA = "CgkIjoX71rkZEAIQHw";
        public const string INVASION = "CgkIjoX71rkZEAIQIA";
        public const string SO_LONG = "CgkIjoX71rkZEAIQIQ";
        public const string NOW_YOURE_THINKING = "CgkIjoX71rkZEAIQIg";
        public const string ROCK_OUT = "CgkIjoX71rkZEAIQIw";
        public const string PLAY_TIME_IS_OVER = "CgkIjoX71rkZEAIQJA";
        public const string BIG_HEAD_MODE = "CgkIjoX71rkZEAIQJQ";
        public const string JOYRIDE = "CgkIjoX71rkZEAIQJg";
        public const string SUPER_EFFECTIVE = "CgkIjoX71rkZEAIQJw";
        public const string GAME_SET_MATCH = "CgkIjoX71rkZEAIQSg";
    }
    public static class Leaderboards {
        public const string INFINITE = "CgkIjoX71rkZEAIQAg";
        public const string ITERATION = "CgkIjoX71rkZEAIQKA";
        public const string RECURSION = "CgkIjoX71rkZEAIQMQ";
    }
}
public enum GP_RTM_MessageType {
    Reliable = 0,
    Unreliable = 1,
}
public enum GP_RTM_PackageType {
    RELIABLE = 0,
    UNRELIABLE = 1,
}
public enum GP_RTM_ParticipantStatus {
    STATUS_NOT_INVITED_YET,
    STATUS_INVITED,
    STATUS_JOINED,
    STATUS_DECLINED,
    STATUS_LEFT,
    STATUS_FINISHED,
    STATUS_UNRESPONSIVE
}
public enum GP_RTM_RoomStatus {
    /// <summary>
    /// Because -1 is set here, the following members count on from it: INVITING is 0, AUTO_MATCHING
    /// 1, CONNECTING 2 and ACTIVE 3.
    /// </summary>
    ROOM_VARIANT_DEFAULT=-1,
    ROOM_STATUS_INVITING,
    ROOM_STATUS_AUTO_MATCHING,
    ROOM_STATUS_CONNECTING,
    ROOM_STATUS_ACTIVE
}
public enum GP_AppStateStatusCodes {
    STATUS_OK=0,
    STATUS_INTERNAL_ERROR=1,
    STATUS_CLIENT_RECONNECT_REQUIRED=2,
    /// <summary>
    /// The write codes 2000 to 2003 are listed between 2 and 3. Only the numeric value matters, so
    /// don't renumber them to follow the list.
    /// </summary>
    STATUS_WRITE_OUT_OF_DATE_VERSION=2000,
    STATUS_WRITE_SIZE_EXCEEDED=2001,
    STATUS_STATE_KEY_NOT_FOUND=2002,
    STATUS_STATE_KEY_LIMIT_EXCEEDED=2003,
    STATUS_NETWORK_ERROR_STALE_DATA=3,
    STATUS_NETWORK_ERROR_NO_DATA=4,
    STATUS_NETWORK_ERROR_OPERATION_DEFERRED=5,
    STATUS_NETWORK_ERROR_OPERATION_FAILED=6,
    STATUS_DEVELOPER_ERROR=7,
    STATUS_INTERRUPTED=14,
    STATUS_TIMEOUT=15
}
public enum GP_GamesActivityResultCodes {
    /// <summary>
    /// The first three members take their values from AdroidActivityResultCodes (-1, 0, 1), so a
    /// raw activity result casts to either enum with the same meaning. The codes specific to this
    /// enum start at 10001.
    /// </summary>
    RESULT_OK=AdroidActivityResultCodes.RESULT_OK,
    RESULT_CANCELED=AdroidActivityResultCodes.RESULT_CANCELED,
    RESULT_FIRST_USER=AdroidActivityResultCodes.RESULT_FIRST_USER,
    RESULT_RECONNECT_REQUIRED=10001,
    RESULT_SIGN_IN_FAILED=10002,
    RESULT_LICENSE_FAILED=10003,
    RESULT_APP_MISCONFIGURED=10004,
    RESULT_LEFT_ROOM=10005,
    RESULT_NETWORK_FAILURE=10006,
    RESULT_SEND_REQUEST_FAILED=10007,
    RESULT_INVALID_ROOM=10008
}

public enum GP_InvitationType {
    INVITATION_TYPE_REAL_TIME=0,
    INVITATION_TYPE_TURN_BASED=1
};
public enum GP_QuestState {
    STATE_UPCOMING=1,
    STATE_OPEN=2,
    STATE_ACCEPTED=3,
    STATE_COMPLETED=4,
    STATE_EXPIRED=5,
    STATE_FAILED=6
};

/// <summary>
/// Values 1 to 6 equal the matching GP_QuestState values. 101 and 102 select by a condition that
/// has no single quest state.
/// </summary>
public enum GP_QuestsSelect {
    SELECT_UPCOMING=1,
    SELECT_OPEN=2,
    SELECT_ACCEPTED=3,
    SELECT_COMPLETED=4,
    SELECT_EXPIRED=5,
    SELECT_FAILED=6,
    SELECT_COMPLETED_UNCLAIMED=101,
    SELECT_ENDING_SOON=102
};
public enum GP_QuestSortOrder {
    SORT_ORDER_RECENTLY_UPDATED_FIRST=0,
    SORT_ORDER_ENDING_SOON_FIRST=1
};
/// <summary>
/// There are four slots, numbered 0 to 3.
/// </summary>
public static class GoogleCloudSlot {
    public const int SLOT_0 = 0;
    public const int SLOT_1 = 1;
    public const int SLOT_2 = 2;
    public const int SLOT_3 = 3;
}
public enum GP_TBM_MatchStatus {
    MATCH_STATUS_AUTO_MATCHING=0,
    MATCH_STATUS_ACTIVE=1,
    MATCH_STATUS_COMPLETE=2,
    MATCH_STATUS_EXPIRED=3,
    MATCH_STATUS_CANCELED=4
};
public enum GP_TBM_MatchTurnStatus {
    MATCH_TURN_STATUS_INVITED=0,
    MATCH_TURN_STATUS_MY_TURN=1,
    MATCH_TURN_STATUS_THEIR_TURN=2,
    MATCH_TURN_STATUS_COMPLETE=3
};
public enum GP_TBM_MatchesSortOrder {
	SORT_ORDER_MOST_RECENT_FIRST=0,
	SORT_ORDER_SOCIAL_AGGREGATION=1
};
public enum GameMode
{
	Infinite,
	Iteration,
	Recursion
}
public enum GlitchEventType
{
	GuitarHero,
	Missile,
	Mushroom,
	PacMan,
	Pokemon,
	Pong,
	Portal,
	Snake,
	Sonic,
	SpaceInvaders,
	Tetris,
	Thwomp,
	Triforce,
}
public enum GlitchLocation
{
	Random,
	Center,
	CenterX,
	CenterY,
}
public enum GlitchType
{
	BlankScreen,
	DivideByZero,
	EnemyChips,
	EnemyRGB,
	FrameRate,
	GridDestruction,
	PlayerChips,
	PlayerRGB,
	PlayerTrail,
	ScreenGrab,
	TapToDismiss,
	TimeWarping
}
/// <summary>
/// Lanes of the guitar hero event, Green 0 to Orange 4.
/// </summary>
public enum GuitarHeroNoteColor
{
	Green,
	Red,
	Yellow,
	Blue,
	Orange
}
/// <summary>
/// The seven supported languages, EN first; the settings cycle through them in this order.
/// </summary>
public enum LanguageID
{
	EN,
	FR,
	DE,
	ES,
	IT,
	PT,
	RU
}
public enum MedalType
{
	Bronze,
	Silver,
	Gold
}
/// <summary>
/// The value indexes MessageBox's COLORS.
/// </summary>
public enum MessageBoxType
{
	Notification,
	Message,
	Alert,
	Warning,
	Error
}
public enum MissionEngagement
{
	ShortTerm,
	MidTerm,
	LongTerm
}
/// <summary>
/// Saved as a number in mission strings, so the order must stay.
/// </summary>
public enum MissionType
{
	Collect,
	Destroy,
	Multiplier,
	Score,
	Survive,
	Pause
}
