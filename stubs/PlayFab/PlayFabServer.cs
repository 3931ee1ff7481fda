// Stand-in for the PlayFab game server itself (not rebuilt): the in-memory state the client calls
// work on, kept in <persistentDataPath>/playfab-server.json so a second run finds its players again.
// Title data, catalog and news come from the PLAYFAB_TITLE_DATA file. Also the test hooks: Reset and
// the server's own admin side (seeding statistics, read-only data, currency, items, shared groups,
// cloud-script functions).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using PlayFab.AdminModels;
using PlayFab.ClientModels;
using PlayFab.CloudScriptModels;
using PlayFab.Json;

namespace PlayFab
{
    public static class PlayFabServer
    {
        public class PlayerRecord
        {
            public string PlayFabId;
            public string AndroidDeviceId;
            public string GoogleId;
            public string GameCenterId;
            public string Email;
            public string Username;
            public string Password;
            public string DisplayName;
            public bool Banned;
            public DateTime Created;
            public DateTime? LastLogin;
            public Dictionary<string, UserDataRecord> UserData = new Dictionary<string, UserDataRecord>();
            public Dictionary<string, UserDataRecord> ReadOnlyData = new Dictionary<string, UserDataRecord>();
            public List<ItemInstance> Inventory = new List<ItemInstance>();
            public Dictionary<string, int> Currency = new Dictionary<string, int>();
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
            public List<string> Friends = new List<string>();
        }

        public class SharedGroup
        {
            public List<string> Members = new List<string>();
            public Dictionary<string, SharedGroupDataRecord> Data = new Dictionary<string, SharedGroupDataRecord>();
        }

        class State
        {
            public List<PlayerRecord> Players = new List<PlayerRecord>();
            public Dictionary<string, SharedGroup> SharedGroups = new Dictionary<string, SharedGroup>();
        }

        internal class Refusal : Exception
        {
            public readonly PlayFabErrorCode Code;

            public Refusal(PlayFabErrorCode code, string message) : base(message)
            {
                Code = code;
            }
        }

        static State state;
        static string statePath;
        static TitleDataFile title;
        static Dictionary<string, Func<CloudScriptCall, object>> cloudScripts = new Dictionary<string, Func<CloudScriptCall, object>>();
        static PlayerRecord session;

        // Test hook: while set, the server cannot be reached; every client call answers
        // ServiceUnavailable (as with no connection).
        public static bool Unavailable;

        // Test hook: the error a receipt validation is refused with (back to InvalidReceipt on Reset).
        public static PlayFabErrorCode ReceiptRefusal = PlayFabErrorCode.InvalidReceipt;

        // Forgets everything in memory and the client's session, then reads the title data file and the
        // saved state of the current persistent-data folder again (a fresh folder gives an empty server).
        public static void Reset()
        {
            cloudScripts.Clear();
            session = null;
            Unavailable = false;
            ReceiptRefusal = PlayFabErrorCode.InvalidReceipt;
            title = TitleDataFile.Read(Environment.GetEnvironmentVariable("PLAYFAB_TITLE_DATA"));
            string folder = DataFolder();
            statePath = string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, "playfab-server.json");
            state = statePath != null && File.Exists(statePath)
                ? JsonConvert.DeserializeObject<State>(File.ReadAllText(statePath)) : new State();
        }

        static string DataFolder()
        {
            return UnityEngine.Application.persistentDataPath;
        }

        // Read at first use.
        static State Current
        {
            get
            {
                if (state == null)
                    Reset();
                return state;
            }
        }

        static TitleDataFile Title
        {
            get
            {
                if (state == null)
                    Reset();
                return title;
            }
        }

        public static void Save()
        {
            if (statePath == null)
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(statePath));
            File.WriteAllText(statePath, JsonConvert.SerializeObject(Current, Formatting.Indented));
        }

        // Title settings from the file; tests may change them in memory.
        public static Dictionary<string, string> TitleData { get { return Title.TitleData; } }
        public static List<CatalogItem> Catalog { get { return Title.Catalog; } }
        public static List<TitleNewsItem> News { get { return Title.News; } }
        public static Dictionary<string, int> StartingCurrency { get { return Title.StartingCurrency; } }

        public static IReadOnlyList<PlayerRecord> Players { get { return Current.Players; } }
        public static IReadOnlyDictionary<string, SharedGroup> SharedGroups { get { return Current.SharedGroups; } }

        // The player the client is logged in as (null before a login).
        public static string CurrentPlayerId { get { return session?.PlayFabId; } }

        public static PlayerRecord FindPlayer(string playFabId)
        {
            return Current.Players.Find(p => p.PlayFabId == playFabId);
        }

        // Another player of the title (for friends and leaderboards).
        public static string AddPlayer(string username, string displayName)
        {
            PlayerRecord player = CreatePlayer();
            player.Username = username;
            player.DisplayName = displayName;
            Save();
            return player.PlayFabId;
        }

        public static void SetStatistic(string playFabId, string name, int value)
        {
            Player(playFabId).Statistics[name] = value;
            Save();
        }

        public static void SetReadOnlyData(string playFabId, string key, string value)
        {
            Player(playFabId).ReadOnlyData[key] = new UserDataRecord { Value = value, LastUpdated = DateTime.UtcNow, Permission = UserDataPermission.Private };
            Save();
        }

        public static void AddCurrency(string playFabId, string code, int amount)
        {
            PlayerRecord player = Player(playFabId);
            player.Currency[code] = player.Currency.GetValueOrDefault(code) + amount;
            Save();
        }

        public static List<ItemInstance> GrantItem(string playFabId, string itemId)
        {
            List<ItemInstance> granted = Grant(Player(playFabId), CatalogItem(itemId), null, 0);
            Save();
            return granted;
        }

        public static void SetSharedGroupData(string sharedGroupId, string key, string value)
        {
            if (!Current.SharedGroups.TryGetValue(sharedGroupId, out SharedGroup group))
                Current.SharedGroups[sharedGroupId] = group = new SharedGroup();
            group.Data[key] = new SharedGroupDataRecord { Value = value, LastUpdated = DateTime.UtcNow, Permission = UserDataPermission.Private };
            Save();
        }

        // The answer of a cloud-script function: an object (sent as JSON), JSON text, or null. The
        // function may change the server through the hooks above; if it throws, the call answers
        // with a script error. Functions not set answer an empty object.
        public static void SetCloudScript(string functionName, Func<CloudScriptCall, object> function)
        {
            if (state == null)
                Reset();
            cloudScripts[functionName] = function;
        }

        internal static object RunCloudScript(PlayerRecord player, string functionName, object parameter)
        {
            // A function name with nothing set answers an empty object here, while the PlayFab
            // service reports an error for a function it does not have.
            if (!cloudScripts.TryGetValue(functionName, out Func<CloudScriptCall, object> function))
                return new JsonObject();
            object argument = parameter == null ? null : JsonWrapper.DeserializeObject(JsonWrapper.SerializeObject(parameter));
            object answer = function(new CloudScriptCall { FunctionName = functionName, PlayFabId = player.PlayFabId, FunctionArgument = argument });
            if (answer == null)
                return null;
            return JsonWrapper.DeserializeObject(answer as string ?? JsonWrapper.SerializeObject(answer));
        }

        // ---- used by PlayFabClientAPI ----

        internal static Refusal Refuse(PlayFabErrorCode code, string message)
        {
            return new Refusal(code, message);
        }

        internal static PlayerRecord Session()
        {
            if (session == null)
                throw Refuse(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
            return session;
        }

        internal static PlayerRecord Player(string playFabId)
        {
            PlayerRecord player = FindPlayer(playFabId);
            if (player == null)
                throw Refuse(PlayFabErrorCode.AccountNotFound, "User not found");
            return player;
        }

        internal static PlayerRecord Find(Func<PlayerRecord, bool> match)
        {
            return Current.Players.FirstOrDefault(match);
        }

        internal static bool Same(string a, string b)
        {
            return a != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        internal static PlayerRecord CreatePlayer()
        {
            PlayerRecord player = new PlayerRecord { PlayFabId = NewId(), Created = DateTime.UtcNow };
            foreach (KeyValuePair<string, int> currency in Title.StartingCurrency)
                player.Currency[currency.Key] = currency.Value;
            Current.Players.Add(player);
            return player;
        }

        internal static LoginResult LogIn(PlayerRecord player, bool created, GetPlayerCombinedInfoRequestParams info)
        {
            if (player.Banned)
                throw Refuse(PlayFabErrorCode.AccountBanned, "The account making this request is currently banned");
            DateTime? last = player.LastLogin;
            player.LastLogin = DateTime.UtcNow;
            session = player;
            Save();
            // EntityToken stays unset in this result, while the service returns one with each
            // login.
            return new LoginResult
            {
                PlayFabId = player.PlayFabId,
                SessionTicket = player.PlayFabId + "-" + Guid.NewGuid().ToString("N"),
                NewlyCreated = created,
                LastLoginTime = last,
                InfoResultPayload = info == null ? null : Payload(player, info)
            };
        }

        internal static GetPlayerCombinedInfoResultPayload Payload(PlayerRecord player, GetPlayerCombinedInfoRequestParams info)
        {
            GetPlayerCombinedInfoResultPayload payload = new GetPlayerCombinedInfoResultPayload();
            if (info.GetUserAccountInfo)
                payload.AccountInfo = AccountInfo(player);
            if (info.GetUserInventory)
                payload.UserInventory = Copy(player.Inventory);
            if (info.GetUserVirtualCurrency)
                payload.UserVirtualCurrency = Balances(player);
            // The request's key and name lists (UserDataKeys, UserReadOnlyDataKeys, TitleDataKeys,
            // PlayerStatisticNames) are not read here. Each part asked for therefore comes back
            // whole, where the service returns only the listed keys or statistics.
            if (info.GetUserData)
                payload.UserData = DataFor(player, player.UserData, null);
            if (info.GetUserReadOnlyData)
                payload.UserReadOnlyData = DataFor(player, player.ReadOnlyData, null);
            if (info.GetTitleData)
                payload.TitleData = new Dictionary<string, string>(Title.TitleData);
            if (info.GetPlayerStatistics)
                payload.PlayerStatistics = player.Statistics.Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value }).ToList();
            return payload;
        }

        internal static UserAccountInfo AccountInfo(PlayerRecord player)
        {
            return new UserAccountInfo
            {
                PlayFabId = player.PlayFabId,
                Created = player.Created,
                Username = player.Username,
                TitleInfo = new UserTitleInfo
                {
                    DisplayName = player.DisplayName,
                    Created = player.Created,
                    FirstLogin = player.LastLogin == null ? null : player.Created,
                    LastLogin = player.LastLogin,
                    isBanned = player.Banned
                },
                PrivateInfo = new UserPrivateAccountInfo { Email = player.Email }
            };
        }

        // Another player sees only the public entries.
        internal static Dictionary<string, UserDataRecord> DataFor(PlayerRecord owner, Dictionary<string, UserDataRecord> data, List<string> keys)
        {
            bool self = owner == session;
            return Copy(data.Where(d => (self || d.Value.Permission == UserDataPermission.Public) && (keys == null || keys.Contains(d.Key)))
                .ToDictionary(d => d.Key, d => d.Value));
        }

        // Every currency of the title (starting currencies, catalog prices and bundles), 0 when not held.
        internal static Dictionary<string, int> Balances(PlayerRecord player)
        {
            Dictionary<string, int> balances = new Dictionary<string, int>(player.Currency);
            IEnumerable<string> codes = Title.StartingCurrency.Keys
                .Concat(Title.Catalog.SelectMany(c => c.VirtualCurrencyPrices?.Keys ?? Enumerable.Empty<string>()))
                .Concat(Title.Catalog.SelectMany(c => c.Bundle?.BundledVirtualCurrencies?.Keys ?? Enumerable.Empty<string>()));
            foreach (string code in codes)
                balances[code] = player.Currency.GetValueOrDefault(code);
            return balances;
        }

        internal static CatalogItem CatalogItem(string itemId)
        {
            CatalogItem item = Title.Catalog.Find(c => c.ItemId == itemId);
            if (item == null)
                throw Refuse(PlayFabErrorCode.ItemNotFound, "No item " + itemId + " in the catalog");
            return item;
        }

        // Adds an instance of the item (and of its bundle's items and currencies) to the inventory.
        internal static List<ItemInstance> Grant(PlayerRecord player, CatalogItem item, string currency, uint price)
        {
            List<ItemInstance> granted = new List<ItemInstance>
            {
                new ItemInstance
                {
                    // The catalog item's Consumable.UsagePeriod gives no Expiration here, and
                    // Bundle.BundledResultTables are not rolled. The service applies both when it
                    // grants an item.
                    ItemId = item.ItemId,
                    ItemInstanceId = NewId(),
                    ItemClass = item.ItemClass,
                    CatalogVersion = item.CatalogVersion,
                    DisplayName = item.DisplayName,
                    PurchaseDate = DateTime.UtcNow,
                    RemainingUses = (int?)item.Consumable?.UsageCount,
                    UnitCurrency = currency,
                    UnitPrice = price
                }
            };
            player.Inventory.Add(granted[0]);
            foreach (string bundled in item.Bundle?.BundledItems ?? new List<string>())
                granted.AddRange(Grant(player, CatalogItem(bundled), null, 0));
            foreach (KeyValuePair<string, uint> amount in item.Bundle?.BundledVirtualCurrencies ?? new Dictionary<string, uint>())
                player.Currency[amount.Key] = player.Currency.GetValueOrDefault(amount.Key) + (int)amount.Value;
            return Copy(granted);
        }

        // Ranks the players holding the statistic (and the one always listed) by value, highest first.
        internal static List<PlayerLeaderboardEntry> Ranking(string statistic, IEnumerable<PlayerRecord> players, PlayerRecord always)
        {
            return players.Where(p => p == always || p.Statistics.ContainsKey(statistic))
                .OrderByDescending(p => p.Statistics.GetValueOrDefault(statistic))
                .Select((p, i) => new PlayerLeaderboardEntry { PlayFabId = p.PlayFabId, DisplayName = p.DisplayName, StatValue = p.Statistics.GetValueOrDefault(statistic), Position = i })
                .ToList();
        }

        internal static SharedGroup Group(string sharedGroupId)
        {
            return sharedGroupId != null && Current.SharedGroups.TryGetValue(sharedGroupId, out SharedGroup group) ? group : null;
        }

        internal static void AddGroup(string sharedGroupId, SharedGroup group)
        {
            Current.SharedGroups[sharedGroupId] = group;
        }

        internal static string NewId()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
        }

        // The client gets copies, as over the wire.
        internal static T Copy<T>(T value)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
        }
    }
}
