/// <summary>
/// Holds string and number constants: resource paths, message keys, module names and other fixed
/// values, plus two small classes of piece type codes and diamond action names. Every member is a
/// const, so its value is copied into each calling assembly at compile time, and a change needs
/// every user rebuilt. Names within a group follow a shared pattern, which keeps lookups
/// consistent.
/// </summary>
public class GameConstants
    {
        public const string Bundle="com.future.monbi";

        /// <summary>
        /// These Prefabs/ paths have no leading slash and no file extension, unlike the /assets/
        /// entries below. A new entry should follow the form of its group.
        /// </summary>
        public const string HuntBoss = "Prefabs/HuntBoss";
        public const string Lucky = "Prefabs/Lucky/Lucky";
        public const string VsPanel = "Prefabs/Game/Vs";
        public const string WorldMap = "Prefabs/Map/WorldMap";
        public const string HomeMap = "Prefabs/Home/HomeMap";
        public const string HomeMapVn = "Prefabs/Home/HomeMapVn";
        public const string Training = "Prefabs/Training/Training";
        public const string TrainingMap = "Prefabs/Training/TrainingMap";
        public const string TrainingGame = "Prefabs/Training/TrainingGame";
        public const string Waiting = "Prefabs/Waiting/WaitingGame";
        public const string Upgrade = "Prefabs/Upgrade/Upgrade";
        public const string SkillPet = "Prefabs/Skill/god";
        public const string UpgradeStarSkill = "Prefabs/Upgrade/SkillStar";
        public const string UserBag = "Prefabs/Upgrade/UserBag";
        public const string UseGem = "Prefabs/Home/UseGem";
        public const string Arena = "Prefabs/Arena/Arena";
        public const string ArenaPlay = "Prefabs/Arena/ArenaPlay";
        public const string CheckIn = "Prefabs/Checkin/Checkin";
        public const string Mail = "Prefabs/Mail/Mail";
        public const string Engrave = "Prefabs/Engrave/Engrave";
        public const string ListMonster ="Prefabs/ListHsero/ListHero";
        public const string TopModule = "Prefabs/Top/Top";
        public const string Starter = "Prefabs/Starter/StarterPackage";
        public const string FreeGold = "Prefabs/FreeGold/FreeGold";
        public const string Help = "Prefabs/Home/Help";
        public const string Chest = "Prefabs/Chest/Chest";
        public const string Shop = "Prefabs/Payment/Payment";
        public const string ShopAvatar = "Prefabs/ShopAvatar/ShopAvatar";
        /// <summary>
        /// A trailing slash marks a prefix to which a name is appended. For example, Map +
        /// "WorldMap" gives "Prefabs/Map/WorldMap", which equals the WorldMap constant.
        /// </summary>
        public const string Monster = "Prefabs/Monster/";
        public const string NormalChest = "Prefabs/Chest/normalopen";
        public const string VipChest = "Prefabs/Chest/vipopen";
        public const string Map = "Prefabs/Map/";
        public const string Background = "Texture/Map/";
        /// <summary>
        /// These paths begin with a slash. GameConfig, StoreItems and Localizations end in .txt,
        /// while ServerInfo carries no extension.
        /// </summary>
        public const string GameConfig = "/assets/GameConfig/GameConfig.txt";
        public const string ServerInfo ="/assets/ServerInfo/ServerInfo";
        public const string StoreItems = "/assets/StoreItem/storeItem.txt";
        public const string Localizations = "/assets/Localization/Localization.txt";
        public const string GameGooglePlayUrl="https://play.google.com/store/apps/details?id=com.quaronor.tdtc";

        /// <summary>
        /// Most keys in this upper part spell the constant's own name in upper snake case. Those
        /// from OutOfFreeChange onward repeat the name in Pascal case instead, so a new key's value
        /// should follow its neighbours.
        /// </summary>
        public const string BuyRequiredGem = "BUY_REQUIRED_GEM";
        public const string BuyGemSuccess = "BUY_GEM_SUCCESS";
        public const string BuyGemFail = "BUY_GEM_FAIL";
        public const string BuyStoneSuccess = "BUY_STONE_SUCCESS";
        public const string BuyStoneFail = "BUY_STONE_FAIL";
        public const string NotEnoughMoneyToBuy = "NOT_ENOUGH_MONEY_TO_BUY";
        public const float DiamondPowIndex = 0.8f;
        public const string Money = "";
        public const string GoogleAuthen = "GOOGLE_AUTHEN";
        /// <summary>
        /// A prefix to be joined with an identifier. For example, "Pet_" + "12" gives "Pet_12".
        /// </summary>
        public const string PrefixPetPrefab = "Pet_";
        public const string UsernameInvalid = "USERNAME_INVALID";
        public const string SendLogDevice = "logDv";
        public const string HasNewVersion = "HAS_NEW_VERSION";
        public const string CheckingData = "CHECKING_DATA";
        public const string LoginGame = "LOGIN_GAME";
        public const string InitBillingError = "INIT_BILLING_ERROR";
        public const string ItemAlreadyOwned = "ITEM_ALREADY_OWNED";
        public const string ConfirmBuyStone = "CONFIRM_BUY_STONE";
        public const string CreateUserData = "CREATE_USER_DATA";
        public const string NeedUpdateAsset = "NEED_UPDATE_ASSET";
        public const string GameCenterId = "GameCenterId";
        /// <summary>
        /// Module names are short lower-case words, distinct from the upper-case message keys
        /// around them.
        /// </summary>
        public const string MapBossModule = "mapboss";
        public const string ConquereGlobalModule = "rob";
        public const string ArenaModule = "arena";
        public const string GetInvitation = "GET_INVITATION";
        public const string LeaveRoomMessage =  "LEAVE_ROOM_MESSAGE";


        public const string NeedLogin = "NEED_LOGIN" ;
        public const string CantConnectServer = "CANT_CONNECT_SERVER" ;
        public const string ConfirmExitGame = "CONFIRM_EXIT_GAME";
        public const string GetArenaInvitation = "GET_ARENA_INVITATION";
        public const string InvalidInvitation = "INVALID_INVITATION";
        public const string ShowFirstGuider = "SHOW_FIRST_GUIDER";

        public const string GoogleId = "googleId";



        public const string ReplacedConstString = "xxx";
        public const string AlertConnectLost = "ALERT_CONNECT_LOST";

        public const string UserFacebookId = "UserFacebook";

        public const string ServiceError = "SERVICE_ERROR";

        public const string InternetNotconnet = "INTERNET_NOTCONNET";
        public const string UsernameNull = "USERNAME_NULL";

        public const float DelayServiceTime = 2;

        public const string Free= "Free";

        public const string Month = "Month";

        public const string OutOfFreeChange = "OutOfFreeChange";


        public const string UpgradeMonsterSuccess = "UpgradeMonsterSuccess";

        public const string UpgradeMonsterFail = "UpgradeMonsterFail";

        public const string NotYourMonster = "NotYourMonster";

        public const string NotEnoughStone = "NotEnoughStone";

        public const string NotEnoughGold = "NotEnoughGold";

        public const string NotEnoughLevel = "NotEnoughLevel";


        public const string UpgradeCardSuccess = "UpgradeCardSuccess";

        public const string UpgradeCardFail = "UpgradeCardFail";

        public const string NotYourCard = "NotYourCard";

        public const string MaxStar = "MaxStar";

        public const string NotEnoughSoul = "NotEnoughSoul";


        public const string CheckedToday = "CheckedToday";

        public const string FreeChestTime = "FreeChestTime";

        /// <summary>
        /// Unlike the keys around it, this value is readable text containing a space, not a key.
        /// </summary>
        public const string NotHaveThisMap = "Comming Soon";


        public const string GemToGold = "GemToGold";

        public const string GemToActivePoint = "GemToActivePoint";

        public const string LimitToDay = "LimitToDay";


        public const string YourTurn = "YourTurn";

        public const string EnemyTurn = "EnemyTurn";

        public const string AuthenAccount = "AuthenAccount";



        /// <summary>
        /// This is a lower-case word and is not the same value as the Training prefab path near the
        /// top, despite the similar name.
        /// </summary>
        public const string TRAINING = "training";

    }
/// <summary>
/// Piece type codes run from 1 to 6 with no gaps. Zero matches none of them, so a default int never
/// equals a piece type.
/// </summary>
public class PieceType
{
    public const int Blood = 1;
    public const int Physic = 2;
    public const int Angry = 3;
    public const int Magic = 4;
    public const int PhysicAmor = 5;
    public const int MagicAmor = 6;
}

    /// <summary>
    /// C# string equality is case-sensitive, so these values, with their mixed capitalisation,
    /// match only when compared exactly as written.
    /// </summary>
    public class DiamondActionType
    {
        public const string Swap = "swape";
        
        public const string Add = "Add";

        public const string Remove = "remove";
    }
