// Stand-in for the PlayFab SDK's PlayFabClientAPI: the client calls the game makes, worked on the
// in-memory server (PlayFabServer). Each call answers on a later frame through its callbacks, as the
// SDK does; every call but a login needs a logged-in player (else NotAuthenticated).
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using UnityEngine;
using Server = PlayFab.PlayFabServer;
using Player = PlayFab.PlayFabServer.PlayerRecord;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        static void Answer<TResult>(object request, Action<TResult> resultCallback, Action<PlayFabError> errorCallback, object customData, Func<TResult> work)
            where TResult : PlayFabResultCommon
        {
            EngineLoop.NextFrame(() =>
            {
                TResult result;
                try
                {
                    if (Server.Unavailable)
                        throw Refuse(PlayFabErrorCode.ServiceUnavailable, "Cannot reach the server");
                    result = work();
                }
                catch (Server.Refusal refusal)
                {
                    if (errorCallback != null)
                        errorCallback(new PlayFabError { HttpCode = 400, Error = refusal.Code, ErrorMessage = refusal.Message, CustomData = customData });
                    return;
                }
                result.Request = request;
                result.CustomData = customData;
                if (resultCallback != null)
                    resultCallback(result);
            });
        }

        static Exception Refuse(PlayFabErrorCode code, string message)
        {
            return Server.Refuse(code, message);
        }

        // ---- logins ----

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            LogInWithId(request, request.AndroidDeviceId, p => p.AndroidDeviceId, (p, id) => p.AndroidDeviceId = id,
                request.CreateAccount, request.InfoRequestParameters, resultCallback, errorCallback, customData);
        }

        /// <summary>
        /// The access token itself serves as the Google account id here, so the same token string
        /// always finds the same player, whereas the service checks the token with Google.
        /// </summary>
        public static void LoginWithGoogleAccount(LoginWithGoogleAccountRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            LogInWithId(request, request.AccessToken, p => p.GoogleId, (p, id) => p.GoogleId = id,
                request.CreateAccount, request.InfoRequestParameters, resultCallback, errorCallback, customData);
        }

        public static void LoginWithGameCenter(LoginWithGameCenterRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            LogInWithId(request, request.PlayerId, p => p.GameCenterId, (p, id) => p.GameCenterId = id,
                request.CreateAccount, request.InfoRequestParameters, resultCallback, errorCallback, customData);
        }

        // A login by a device or platform account id: the player linked to it, or a new one when asked.
        static void LogInWithId(object request, string id, Func<Player, string> linked, Action<Player, string> link, bool? createAccount,
            GetPlayerCombinedInfoRequestParams info, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                if (string.IsNullOrEmpty(id))
                    throw Refuse(PlayFabErrorCode.InvalidParams, "The device or platform account id is required");
                Player player = Server.Find(p => linked(p) == id);
                if (player != null)
                    return Server.LogIn(player, false, info);
                if (createAccount != true)
                    throw Refuse(PlayFabErrorCode.AccountNotFound, "User not found");
                player = Server.CreatePlayer();
                link(player, id);
                return Server.LogIn(player, true, info);
            });
        }

        public static void LoginWithEmailAddress(LoginWithEmailAddressRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            LogInWithPassword(request, p => Server.Same(p.Email, request.Email), request.Password, PlayFabErrorCode.InvalidEmailOrPassword,
                request.InfoRequestParameters, resultCallback, errorCallback, customData);
        }

        // An unknown name answers AccountNotFound (the game probes for free usernames so).
        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            LogInWithPassword(request, p => Server.Same(p.Username, request.Username), request.Password, PlayFabErrorCode.InvalidUsernameOrPassword,
                request.InfoRequestParameters, resultCallback, errorCallback, customData);
        }

        static void LogInWithPassword(object request, Func<Player, bool> match, string password, PlayFabErrorCode wrongPassword,
            GetPlayerCombinedInfoRequestParams info, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Player player = Server.Find(match);
                if (player == null)
                    throw Refuse(PlayFabErrorCode.AccountNotFound, "User not found");
                if (player.Password == null || player.Password != password)
                    throw Refuse(wrongPassword, "Invalid login or password");
                return Server.LogIn(player, false, info);
            });
        }

        // ---- account ----

        public static void AddUsernamePassword(AddUsernamePasswordRequest request, Action<AddUsernamePasswordResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Player player = Server.Session();
                // Only a non-empty username and a password of six or more characters are required
                // here, whereas the service also limits usernames to 3 to 20 characters and
                // passwords to 6 to 100.
                if (string.IsNullOrEmpty(request.Email) || !request.Email.Contains("@"))
                    throw Refuse(PlayFabErrorCode.InvalidEmailAddress, "Email address is not valid");
                if (string.IsNullOrEmpty(request.Username))
                    throw Refuse(PlayFabErrorCode.InvalidUsername, "Username is required");
                if (request.Password == null || request.Password.Length < 6)
                    throw Refuse(PlayFabErrorCode.InvalidPassword, "Password must be at least 6 characters");
                if (player.Username != null)
                    throw Refuse(PlayFabErrorCode.AccountAlreadyLinked, "The account already has a username");
                if (Server.Find(p => Server.Same(p.Username, request.Username)) != null)
                    throw Refuse(PlayFabErrorCode.UsernameNotAvailable, "Username not available");
                if (Server.Find(p => p != player && Server.Same(p.Email, request.Email)) != null)
                    throw Refuse(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available");
                player.Email = request.Email;
                player.Username = request.Username;
                player.Password = request.Password;
                Server.Save();
                return new AddUsernamePasswordResult { Username = player.Username };
            });
        }

        public static void LinkGoogleAccount(LinkGoogleAccountRequest request, Action<LinkGoogleAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Link(request.AccessToken, p => p.GoogleId, (p, id) => p.GoogleId = id);
                return new LinkGoogleAccountResult();
            });
        }

        public static void LinkGameCenterAccount(LinkGameCenterAccountRequest request, Action<LinkGameCenterAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Link(request.GameCenterId, p => p.GameCenterId, (p, id) => p.GameCenterId = id);
                return new LinkGameCenterAccountResult();
            });
        }

        static void Link(string id, Func<Player, string> linked, Action<Player, string> setLink)
        {
            Player player = Server.Session();
            if (string.IsNullOrEmpty(id))
                throw Refuse(PlayFabErrorCode.InvalidParams, "The platform account id is required");
            if (linked(player) != null)
                throw Refuse(PlayFabErrorCode.AccountAlreadyLinked, "The account is already linked to a platform account");
            if (Server.Find(p => linked(p) == id) != null)
                throw Refuse(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "The platform account is linked to another player");
            setLink(player, id);
            Server.Save();
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData,
                () => new GetAccountInfoResult { AccountInfo = Server.AccountInfo(Server.Session()) });
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Player player = Server.Session();
                // Any non-blank name is accepted here, whereas the service also requires 3 to 25
                // characters.
                if (string.IsNullOrWhiteSpace(request.DisplayName))
                    throw Refuse(PlayFabErrorCode.InvalidParams, "DisplayName is required");
                if (Server.Find(p => p != player && Server.Same(p.DisplayName, request.DisplayName)) != null)
                    throw Refuse(PlayFabErrorCode.NameNotAvailable, "Name not available");
                player.DisplayName = request.DisplayName;
                Server.Save();
                return new UpdateUserTitleDisplayNameResult { DisplayName = player.DisplayName };
            });
        }

        public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Player player = Target(request.PlayFabId);
                return new GetPlayerCombinedInfoResult
                {
                    PlayFabId = player.PlayFabId,
                    InfoResultPayload = Server.Payload(player, request.InfoRequestParameters ?? new GetPlayerCombinedInfoRequestParams())
                };
            });
        }

        // The logged-in player, or the one named.
        static Player Target(string playFabId)
        {
            Player self = Server.Session();
            return playFabId == null ? self : Server.Player(playFabId);
        }

        // ---- player data ----

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Player player = Target(request.PlayFabId);
                return new GetUserDataResult { Data = Server.DataFor(player, player.UserData, request.Keys) };
            });
        }

        public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Player player = Target(request.PlayFabId);
                return new GetUserDataResult { Data = Server.DataFor(player, player.ReadOnlyData, request.Keys) };
            });
        }

        // A null value removes its key, as KeysToRemove does.
        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Player player = Server.Session();
                // This stub puts no limit on how many keys one call writes, whereas the service
                // accepts at most 10 keys per update.
                foreach (KeyValuePair<string, string> entry in request.Data ?? new Dictionary<string, string>())
                {
                    if (entry.Value == null)
                        player.UserData.Remove(entry.Key);
                    else
                        player.UserData[entry.Key] = new UserDataRecord { Value = entry.Value, LastUpdated = DateTime.UtcNow, Permission = request.Permission ?? UserDataPermission.Private };
                }
                foreach (string key in request.KeysToRemove ?? new List<string>())
                    player.UserData.Remove(key);
                Server.Save();
                return new UpdateUserDataResult();
            });
        }

        // ---- catalog, inventory, purchases ----

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Server.Session();
                // request.CatalogVersion is ignored, so every call gets the one catalog held in
                // Server.Catalog, whereas the service answers with the catalog version that was
                // asked for.
                return new GetCatalogItemsResult { Catalog = Server.Copy(Server.Catalog) };
            });
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Player player = Server.Session();
                return new GetUserInventoryResult { Inventory = Server.Copy(player.Inventory), VirtualCurrency = Server.Balances(player) };
            });
        }

        // The price is the catalog's in the given currency, paid from the balance. Without a currency
        // only an item with no price (other than the real-money marker "RM") can be had, at 0.
        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Player player = Server.Session();
                // request.CatalogVersion is ignored here as well, and a null VirtualCurrency is
                // accepted for free items, whereas the service treats VirtualCurrency as required.
                CatalogItem item = Server.CatalogItem(request.ItemId);
                Dictionary<string, uint> prices = item.VirtualCurrencyPrices ?? new Dictionary<string, uint>();
                uint price = 0;
                if (request.VirtualCurrency == null)
                {
                    if (request.Price != 0 || prices.Any(p => p.Key != "RM" && p.Value != 0))
                        throw Refuse(PlayFabErrorCode.WrongPrice, "The item is not free");
                }
                else
                {
                    if (!prices.TryGetValue(request.VirtualCurrency, out price))
                        throw Refuse(PlayFabErrorCode.WrongVirtualCurrency, "The item has no price in " + request.VirtualCurrency);
                    if (price != request.Price)
                        throw Refuse(PlayFabErrorCode.WrongPrice, "The item costs " + price + " " + request.VirtualCurrency);
                    int balance = player.Currency.GetValueOrDefault(request.VirtualCurrency);
                    if (balance < price)
                        throw Refuse(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
                    player.Currency[request.VirtualCurrency] = balance - (int)price;
                }
                List<ItemInstance> items = Server.Grant(player, item, request.VirtualCurrency, price);
                Server.Save();
                return new PurchaseItemResult { Items = items };
            });
        }

        public static void ConsumeItem(ConsumeItemRequest request, Action<ConsumeItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Player player = Server.Session();
                ItemInstance item = player.Inventory.Find(i => i.ItemInstanceId == request.ItemInstanceId);
                if (item == null)
                    throw Refuse(PlayFabErrorCode.ItemNotFound, "No item instance " + request.ItemInstanceId);
                if (request.ConsumeCount < 1 || (item.RemainingUses ?? 0) < request.ConsumeCount)
                    throw Refuse(PlayFabErrorCode.NoRemainingUses, "The item has not that many uses left");
                item.RemainingUses -= request.ConsumeCount;
                if (item.RemainingUses == 0)
                    player.Inventory.Remove(item);
                Server.Save();
                return new ConsumeItemResult { ItemInstanceId = item.ItemInstanceId, RemainingUses = item.RemainingUses.Value };
            });
        }

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Player player = Server.Session();
                // Any currency code is applied here, whereas the service refuses codes the title
                // has not defined and allows this client call only when the title's settings
                // permit clients to add currency.
                int balance = player.Currency.GetValueOrDefault(request.VirtualCurrency) + request.Amount;
                player.Currency[request.VirtualCurrency] = balance;
                Server.Save();
                return new ModifyUserVirtualCurrencyResult { PlayFabId = player.PlayFabId, VirtualCurrency = request.VirtualCurrency, BalanceChange = request.Amount, Balance = balance };
            });
        }

        // Receipts are never valid here: no store is behind this stand-in (a test may choose the refusal).
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer<ValidateGooglePlayPurchaseResult>(request, resultCallback, errorCallback, customData, () =>
            {
                Server.Session();
                throw Refuse(Server.ReceiptRefusal, "Receipt refused: " + Server.ReceiptRefusal);
            });
        }

        public static void RestoreIOSPurchases(RestoreIOSPurchasesRequest request, Action<RestoreIOSPurchasesResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer<RestoreIOSPurchasesResult>(request, resultCallback, errorCallback, customData, () =>
            {
                Server.Session();
                throw Refuse(PlayFabErrorCode.InvalidReceipt, "Invalid receipt");
            });
        }

        // ---- news ----

        public static void GetTitleNews(GetTitleNewsRequest request, Action<GetTitleNewsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Server.Session();
                return new GetTitleNewsResult { News = Server.Copy(Server.News.OrderByDescending(n => n.Timestamp).Take(request.Count ?? 10).ToList()) };
            });
        }

        // ---- friends ----

        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Player player = Server.Session();
                return new GetFriendsListResult
                {
                    Friends = player.Friends.Select(Server.FindPlayer).Where(f => f != null)
                        .Select(f => new FriendInfo { FriendPlayFabId = f.PlayFabId, Username = f.Username, TitleDisplayName = f.DisplayName }).ToList()
                };
            });
        }

        public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Player player = Server.Session();
                Player friend = request.FriendPlayFabId != null ? Server.FindPlayer(request.FriendPlayFabId)
                    : request.FriendUsername != null ? Server.Find(p => Server.Same(p.Username, request.FriendUsername))
                    : request.FriendEmail != null ? Server.Find(p => Server.Same(p.Email, request.FriendEmail))
                    : Server.Find(p => Server.Same(p.DisplayName, request.FriendTitleDisplayName));
                if (friend == null)
                    throw Refuse(PlayFabErrorCode.AccountNotFound, "User not found");
                if (friend == player)
                    throw Refuse(PlayFabErrorCode.InvalidParams, "A player cannot befriend themselves");
                if (player.Friends.Contains(friend.PlayFabId))
                    throw Refuse(PlayFabErrorCode.UsersAlreadyFriends, "Users are already friends");
                player.Friends.Add(friend.PlayFabId);
                Server.Save();
                return new AddFriendResult { Created = true };
            });
        }

        public static void RemoveFriend(RemoveFriendRequest request, Action<RemoveFriendResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Server.Session().Friends.Remove(request.FriendPlayFabId);
                Server.Save();
                return new RemoveFriendResult();
            });
        }

        // ---- shared groups ----

        public static void CreateSharedGroup(CreateSharedGroupRequest request, Action<CreateSharedGroupResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Player player = Server.Session();
                string id = request.SharedGroupId ?? Server.NewId();
                if (Server.Group(id) != null)
                    throw Refuse(PlayFabErrorCode.SharedGroupIdInUse, "Shared group " + id + " already exists");
                Server.AddGroup(id, new Server.SharedGroup { Members = { player.PlayFabId } });
                Server.Save();
                return new CreateSharedGroupResult { SharedGroupId = id };
            });
        }

        // A group that does not exist answers with no members and no data.
        public static void GetSharedGroupData(GetSharedGroupDataRequest request, Action<GetSharedGroupDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Server.Session();
                Server.SharedGroup group = Server.Group(request.SharedGroupId) ?? new Server.SharedGroup();
                return new GetSharedGroupDataResult
                {
                    Data = Server.Copy(group.Data.Where(d => request.Keys == null || request.Keys.Contains(d.Key)).ToDictionary(d => d.Key, d => d.Value)),
                    Members = request.GetMembers == true ? new List<string>(group.Members) : new List<string>()
                };
            });
        }

        // ---- leaderboards (from the players' statistics) ----

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Server.Session();
                // MaxResultsCount has no upper bound here, whereas the service caps it at 100.
                return new GetLeaderboardResult
                {
                    Leaderboard = Server.Ranking(request.StatisticName, Server.Players, null)
                        .Skip(request.StartPosition).Take(request.MaxResultsCount ?? 10).ToList()
                };
            });
        }

        public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Player player = Server.Session();
                IEnumerable<Player> players = Server.Players.Where(p => p == player || player.Friends.Contains(p.PlayFabId));
                return new GetLeaderboardResult
                {
                    Leaderboard = Server.Ranking(request.StatisticName, players, player)
                        .Skip(request.StartPosition).Take(request.MaxResultsCount ?? 10).ToList()
                };
            });
        }

        // The window of the ranking centred on the player (who is listed even without the statistic).
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Player player = Target(request.PlayFabId);
                List<PlayerLeaderboardEntry> ranking = Server.Ranking(request.StatisticName, Server.Players, player);
                int count = request.MaxResultsCount ?? 10;
                int at = ranking.FindIndex(e => e.PlayFabId == player.PlayFabId);
                int start = Math.Max(0, Math.Min(at - count / 2, ranking.Count - count));
                return new GetLeaderboardAroundPlayerResult { Leaderboard = ranking.Skip(start).Take(count).ToList() };
            });
        }

        // ---- cloud script (the server's own code: see PlayFabServer.SetCloudScript) ----

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(request, resultCallback, errorCallback, customData, () =>
            {
                Player player = Server.Session();
                // Revision echoes SpecificRevision, or 0 when it is absent, and RevisionSelection
                // is ignored, whereas the service reports the revision it actually ran.
                ExecuteCloudScriptResult result = new ExecuteCloudScriptResult { FunctionName = request.FunctionName, Revision = request.SpecificRevision ?? 0 };
                try
                {
                    result.FunctionResult = Server.RunCloudScript(player, request.FunctionName, request.FunctionParameter);
                }
                catch (Exception e) when (!(e is Server.Refusal))
                {
                    result.Error = new ScriptExecutionError { Error = "JavascriptException", Message = e.Message, StackTrace = e.StackTrace };
                }
                return result;
            });
        }
    }
}
