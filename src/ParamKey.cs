/// <summary>
/// Holds the short string keys that name fields in the parameter objects exchanged with the game
/// server. Lookups match these keys by exact, case-sensitive string. Each member is a const, so
/// code that uses it compiles in the literal, and a changed value reaches that code only when it is
/// rebuilt. Several names share one value, so reading through either name reads the same entry; the
/// groups are noted below. This matters when adding a key, because reusing an existing value
/// silently makes two fields collide in one object.
/// </summary>
public class ParamKey
{
    public const string SizeOfDiamondBoard = "sodb";
    public const string UserName = "un";
    public const string UserInfo = "ui";
    public const string PlayerInfo = "pif";
    public const string PetId = "pid";
    public const string ActivePetList = "apl";
    public const string CardList = "cl";
    public const string SkillList = "sl";
    public const string PlayerList = "ta";
    /// <summary>
    /// PlayerList holds "ta" and BossList holds "tb", the same values as TeamA and TeamB further
    /// down.
    /// </summary>
    public const string BossList = "tb";
    /// <summary>
    /// UserID shares "uid" with DauTruongInvitePlayer.
    /// </summary>
    public const string UserID = "uid";
    public const string BossID = "bid";
    /// <summary>
    /// RoomID's "rid" is also the value of DauTruongJoinPlayBoard, which refers to it by name, and
    /// of SendPlayBoardArena, which repeats the literal.
    /// </summary>
    public const string RoomID = "rid";
    public const string RoomType = "rt";
    public const string InviterName = "iun";
    public const string InviterLevel = "ilv";
    public const string InviterTrophy = "itp";
    public const string ModeArena = "man";
    public const string IsReady = "ir";
    public const string PlayerInfos = "pis";
    public const string BossInfo = "bif";
    public const string DiamondList = "dl";
    public const string RewardInfo = "ri";
    public const string Curblood = "cb";
    public const string CurAngry = "ca";
    public const string PetLevel = "pl";
    /// <summary>
    /// CurMaxBlood and curMaxBlood below both hold "cmb"; the two names differ only in case.
    /// </summary>
    public const string CurMaxBlood = "cmb";

    public const string MatchType = "btt";
    public const string MatchTime = "tmt";
    public const string DauTruongReady = "dtir";
    /// <summary>
    /// Same value as UserID, so both names address one entry.
    /// </summary>
    public const string DauTruongInvitePlayer = "uid";
    /// <summary>
    /// Defined through ParamKey.RoomID, so it follows any change to RoomID, unlike
    /// SendPlayBoardArena.
    /// </summary>
    public const string DauTruongJoinPlayBoard = ParamKey.RoomID;

    public const string CardId = "ci";
    public const string CardType = "ct";
    public const string CardLevel = "cle";

    public const string EffectValue = "ev";
    public const string CurrentValue = "cv";
    public const string WinTeam = "wt";
    public const string IsRivalsAmor = "ia";
    public const string PieceParam = "pp";
    public const string EatedIndex = "ei";
    public const string ActionList = "al";
    public const string ActiveTeam = "at";
    public const string ActiveUserId = "aui";
    public const string RivalsUserId = "rui";
    public const string ActiveUserInfo = "auin";
    public const string RivalsUserInfo = "ruin";
    /// <summary>
    /// Repeats the "rid" literal instead of referring to RoomID, so changing RoomID alone leaves
    /// this key at "rid".
    /// </summary>
    public const string SendPlayBoardArena = "rid";

    public const string PlayBoardInfo= "pbi";
    public const string UsedCardList = "ucl";
    public const string UsedSkillList = "usl";
    /// <summary>
    /// Same value as CurMaxBlood above.
    /// </summary>
    public const string curMaxBlood = "cmb";
    public const string isUpgrade = "iug";
    public const string NextLevelAngry = "nla";
    public const string IsChangeAvatar = "ica";
    public const string TurnOfGame = "tog";

    public const string Zone ="zone";
    public const string VsType = "vst";
    public const string remainInterval = "ril";
    public const string WaitingPlayerCount = "wpc";
    public const string CurMaxMana = "cmn";
    public const string HosterId = "hid";
    public const string PetIdList = "pidl";
    public const string Result = "rs";
    public const string SkillId = "sid";
    public const string UsedSkill = "usk";
    public const string NodeId = "nid";
    public const string CurMana = "cm";
    public const string ActiveSkillInfo = "assi";
    public const string PetLeader = "pld";
    public const string NodeIdList = "nidl";
    public const string PlayboardsOfNode = "pbn";
    public const string ArenaMaxPlayer = "amp";
    public const string TeamInfo = "ti";
    public const string TempPlayboardInfo = "tpi";
    /// <summary>
    /// GameService.SendRequest writes the login token under the literal "token", not under this
    /// key.
    /// </summary>
    public const string Token = "tk";
    public const string RivalUpgrade = "rup";
    public const string StarInfo = "sti";
    public const string GameModule = "gm";
    public const string FollowBost = "fb";
    public const string ArenaId = "arid";
    public const string ArenaType = "art";
    public const string CanConquerBoss = "ccb";
    public const string CanJoinArena = "cja";
    public const string CanJoinEvent = "cje";
    public const string Power = "pw";
    public const string EventId = "eid";
    public const string EventType = "evt";

    public const string MessageContent = "mec";
    public const string MessageInfo = "mei";
    public const string clubmembers = "cms";
    public const string JoinerInfo = "ji";
    public const string MessageInfoList = "meil";
    public const string MessageGlobalList = "megl";
    public const string PlayerNo = "pn";
    public const string MaxPlayerNo = "mpn";
    public const string UserRole = "ur";
    public const string UserWarPoint = "uwp";
    /// <summary>
    /// ClubId and ConquerId further down both hold "cid".
    /// </summary>
    public const string ClubId = "cid";
    public const string AcceptUserName = "aun";
    public const string ClubLogo = "clo";
    public const string ClubGem = "cg";
    public const string GemDonate = "gd";

    public const string UsedPetIds = "upis";
    public const string StartEventInfo = "sei";
    public const string ContinueEventInfo = "cei";
    public const string EventInfoAfterPlay = "eiap";
    public const string CanContinueEvent = "cce";
    public const string UpgradeInfo =  "upi";
    public const string TrophyLevel =  "tl";

    public const string IsCreatBossTable = "icbt";
    public const string IsCreatArenaTeam = "icat";
    public const string HasGift = "hgi";
    public const string GameServerInfo = "gsi";
    public const string TempPlayboardId = "tpbi";
    public const string TeamIndex = "tin";
    public const string PlayerCount = "pc";
    public const string ArenaSearchTime = "ast";

    public const string Version = "vs";
    public const string AttackPet = "atp";
    public const string AvatarIds = "avids";

    public const string LostStoneInfo = "lsi";
    public const string TrophyInfo = "troi";
    public const string AttackerName = "attn";
    public const string DefenderName = "defn";

    public const string MonsterId = "mi";
    public const string Avatar = "av";
    /// <summary>
    /// TeamA and TeamB repeat the values of PlayerList and BossList.
    /// </summary>
    public const string TeamA = "ta";
    public const string TeamB = "tb";
    public const string MonsterLevel = "ml";
    public const string Elo = "elo";
    public const string IsForce = "if";

    /// <summary>
    /// Same "cid" value as ClubId.
    /// </summary>
    public const string ConquerId = "cid";
    public const string Diamonds = "dm";
    public const string SecretKey = "sk";
    public const string Exp = "exp";
    public const string Gold = "go";
    public const string Stone = "st";
    public const string IsWin = "iw";
}
