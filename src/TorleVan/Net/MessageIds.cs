/*
 * The message ids and sub-codes the code names instead of writing numbers. A request is the id
 * (Int16), then for module ids a sub-code byte that picks the action. Values follow Protocol.cs
 * where a name matches: MODULE is the 3009 module of the *_DONE_REQ timers, SLG the 3022 module,
 * CHAT the 3019 chat module, SLG_ATK_PERCENT is SLG_ATK_PERCENT_RSP and GC_FIELD_STAR_REFRESH is
 * FEILD_START_REFRESH. The rest are free numbers of their own: sub-codes that no request of the
 * same module writes as a number, and ids that no reply or request in the code uses.
 */
namespace TorleVan
{
    public enum Task
    {
        Corps_fightWithMe = 1,
    }
}

namespace TorleVan.Net
{
    public class MessageId
    {
        public const short MODULE = 3009;
    }

    // Sub-codes of MODULE sent when a local timer runs out (3009 also carries the numbered
    // finish-now and cancel requests: 1, 2, 4, 8, 9, 11, 20, 22-26, 29, 34).
    public class SubCode
    {
        public const byte BUILDING_UPGRADTEEND = 3;
        public const byte TECH_UPGRADE_END = 10;
        public const byte TURRET_PRODUCT_END = 12;
        public const byte TURRET_UPGRAD_END = 13;
        public const byte COLONIZ_SHIPUP_END = 21;
        public const byte BUILDING_REFINE_UPGRADTEEND = 27;
        public const byte SHIP_REFINE_UPEND = 28;
    }

    public class MessageID
    {
        public const short GC_FIELD_STAR_REFRESH = 1025;
        public const short CTC_CORPS_REQUEST = 3023;
        public const short CTC_TASK = 3024;
        public const short CG_CORPS = 3025;
        public const short CG_CORPSV1 = 3026;
    }

    // Sub-codes of CTC_CORPS_REQUEST.
    public enum RequestType
    {
        AcceptJoin = 1,
        DropMember = 2,
        DutySet = 3,
    }

    // Sub-codes of CG_CORPS.
    public enum CorpsType
    {
        Corps_ReplyInvite = 1,
        Corps_TourenmentRemoveTag = 2,
    }

    // Sub-codes of CG_CORPSV1.
    public enum CorpsTypeV1
    {
        Corps_Replay = 1,
    }

    public enum NetTag : short
    {
        SLG = 3022,
        CHAT = 3019,
        ZONE = 3027,

        SLG_ATK_PERCENT = 1225,
        SLG_ENERGY_REFRESH = 1250,
        GET_CHAT_MSG_LIST_SC = 1251,
        GET_CHAT_MSG_SC = 1252,
        GET_SYSTEM_MSG_LIST_SC = 1253,
        GET_SYSTEM_MSG_SC = 1254,
        SLG_SET_TARGET = 1255,
        SLG_CLEAR_CORPS_DATA = 1256,
        SLG_UNDERATTACK_CORPS_LIST_UPDATE = 1257,
        SLG_ON_LOCKED = 1258,
        SLG_MEMBER_HP_UPDATE = 1259,
        SLG_CORPS_HP_UPDATE = 1260,
        SLG_UPDATE_CORPS_MEMBERS_DATA = 1261,
        SLG_GET_LEAGUE_LIST = 1262,
        SLG_ADD_MEMBER_TO_LEAGUE = 1263,
        SLG_DEL_MEMBER_ON_LEAGUE = 1264,
        SLG_REFRESH_ICON = 1265,
        SLG_UPDATE_ICON = 1266,
        SLG_REFRESH_ALL_ICONS = 1267,
        SLG_ALL_ICON_REFRESH = 1268,
    }

    // Sub-codes of NetTag.SLG (the code also writes 1, 2, 4, 8, 9, 10 and 11 there as numbers).
    public class Guild
    {
        public const sbyte SLG_COMMAND_MEMBER_LIST = 3;
        public const sbyte SLG_COMMAND_LEAGUE_LIST = 5;
        public const sbyte SLG_CREATE_OR_UPDATE_ALLIANCE = 6;
        public const sbyte SLG_BUFLD_ATTACK = 7;
        public const sbyte SLG_MASTER_CANCEL = 12;
        public const sbyte SLG_JOIN_ALLIANCE = 13;
        public const sbyte SLG_MEMBER_ICON_LIST = 14;
        public const sbyte SLG_UNDERATTACK_CORPS_LIST = 15;
        public const sbyte SLG_GET_ATTACK_STATUS = 16;
        public const sbyte SLG_CONSTRUCT_STAR_STRING = 17;
        public const sbyte SLG_DESTROY_STAR_STRING = 18;
    }

    // Sub-codes of NetTag.CHAT. The main screen writes 1 (global) and 2 (language) as numbers, the
    // SLG screen 3 for its alliance channel; its world and language channels use these two.
    public class Chat
    {
        public const sbyte SEND_MSG_TO_LANGUAGE_CHAT = 2;
        public const sbyte SEND_MSG_TO_CORPS_CHAT = 4;
    }

    // Sub-code of NetTag.ZONE, which the SLG screen's corps channel uses.
    public class Zone
    {
        public const sbyte SEND_MSG_TO_ALL = 1;
    }
}
