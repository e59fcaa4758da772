// Stand-in for the PlayFab client SDK (PlayFabClientAPI, PlayFabError): the game's server is not here: every call is answered
// in this process, from what the in-memory server (Server.cs) keeps, on a following frame of the engine's player loop and in
// the order the calls were made, as the SDK answers. A plain stand-in: only the calls the game makes, in callback form, exactly
// one callback called with the answer; every call but the logins needs a logged-in player when it is answered.
// No networking, retries or saved credentials.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PlayFab.ClientModels;

namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        InvalidParams,
        NotAuthenticated,
        AccountNotFound,
        AccountNotLinked,
        InvalidFacebookToken,
        LinkedAccountAlreadyClaimed,
        LinkedIdentifierAlreadyClaimed,
        InsufficientFunds,
        ItemNotFound,
        ItemInstanceNotFound,
        WrongVirtualCurrency,
        WrongPrice,
        TradeNotFound,
        TradeNotOpen,
        TradeNotAllowed,
        CloudScriptNotFound
    }

    public class PlayFabError
    {
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;

        public string GenerateErrorReport()
        {
            var report = new StringBuilder(Error + ": " + ErrorMessage);
            foreach (var pair in ErrorDetails ?? new Dictionary<string, List<string>>())
            {
                report.Append('\n').Append(pair.Key).Append(": ").Append(string.Join(", ", pair.Value));
            }
            return report.ToString();
        }
    }

    public static class PlayFabClientAPI
    {
        private const PlayFabErrorCode Claimed = PlayFabErrorCode.LinkedIdentifierAlreadyClaimed;

        private static readonly Queue<Action> s_answers = new Queue<Action>();

        internal static bool Pending => s_answers.Count > 0;

        // Once a frame, from the engine's player loop: the answers to the calls made before this frame
        internal static void Answer()
        {
            for (int n = s_answers.Count; n > 0; n--)
            {
                try
                {
                    s_answers.Dequeue()();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }

        internal static void DropAnswers()
        {
            s_answers.Clear();
        }

        private static void Run<TRequest, TResult>(TRequest request, bool needsLogin, Func<TRequest, TResult> work,
            Action<TResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            s_answers.Enqueue(() => AnswerCall(request, needsLogin, work, resultCallback, errorCallback));
        }

        private static void AnswerCall<TRequest, TResult>(TRequest request, bool needsLogin, Func<TRequest, TResult> work,
            Action<TResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            TResult result = default(TResult);
            PlayFabError error = null;
            try
            {
                if (request == null)
                {
                    throw Server.Fail(PlayFabErrorCode.InvalidParams, "the request is missing");
                }
                if (needsLogin && Server.Current == null)
                {
                    throw Server.Fail(PlayFabErrorCode.NotAuthenticated, "no player is logged in");
                }
                result = work(request);
            }
            catch (PlayFabException e)
            {
                error = e.Error;
            }
            if (error != null)
            {
                errorCallback?.Invoke(error);
            }
            else
            {
                resultCallback?.Invoke(result);
            }
        }

        private static void Call<TRequest, TResult>(TRequest request, Func<TRequest, TResult> work, Action<TResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Run(request, true, work, resultCallback, errorCallback);
        }

        public static bool IsClientLoggedIn()
        {
            return Server.Current != null;
        }

        public static void ForgetAllCredentials()
        {
            Server.Current = null;
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Run(request, false, r => Server.Login("custom", r.CustomId, r.CreateAccount), resultCallback, errorCallback);
        }

        public static void LoginWithIOSDeviceID(LoginWithIOSDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Run(request, false, r => Server.Login("ios", r.DeviceId, r.CreateAccount), resultCallback, errorCallback);
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Run(request, false, r => Server.Login("android", r.AndroidDeviceId, r.CreateAccount), resultCallback, errorCallback);
        }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Run(request, false, r => Server.Login("facebook", Server.FacebookUser(r.AccessToken), r.CreateAccount), resultCallback, errorCallback);
        }

        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r => Server.Link("custom", r.CustomId, r.ForceLink, Claimed, new LinkCustomIDResult()), resultCallback, errorCallback);
        }

        public static void UnlinkCustomID(UnlinkCustomIDRequest request, Action<UnlinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r => Server.Unlink("custom", r.CustomId, new UnlinkCustomIDResult()), resultCallback, errorCallback);
        }

        public static void LinkIOSDeviceID(LinkIOSDeviceIDRequest request, Action<LinkIOSDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r => Server.Link("ios", r.DeviceId, r.ForceLink, Claimed, new LinkIOSDeviceIDResult()), resultCallback, errorCallback);
        }

        public static void UnlinkIOSDeviceID(UnlinkIOSDeviceIDRequest request, Action<UnlinkIOSDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r => Server.Unlink("ios", r.DeviceId, new UnlinkIOSDeviceIDResult()), resultCallback, errorCallback);
        }

        public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request, Action<LinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r => Server.Link("android", r.AndroidDeviceId, r.ForceLink, Claimed, new LinkAndroidDeviceIDResult()), resultCallback, errorCallback);
        }

        public static void UnlinkAndroidDeviceID(UnlinkAndroidDeviceIDRequest request, Action<UnlinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r => Server.Unlink("android", r.AndroidDeviceId, new UnlinkAndroidDeviceIDResult()), resultCallback, errorCallback);
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r => Server.Link("facebook", Server.FacebookUser(r.AccessToken), r.ForceLink, PlayFabErrorCode.LinkedAccountAlreadyClaimed,
                new LinkFacebookAccountResult()), resultCallback, errorCallback);
        }

        /// <summary>
        /// Any name that is not empty after trimming is taken, even one another account already
        /// holds; PlayFab asks for 3 to 25 characters and answers NameNotAvailable for a name
        /// already in use.
        /// </summary>
        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r => new UpdateUserTitleDisplayNameResult { DisplayName = Server.Current.DisplayName = Server.Required(r.DisplayName?.Trim(), "DisplayName") },
                resultCallback, errorCallback);
        }

        /// <summary>
        /// Every other account is answered as a friend; PlayFab answers only the friends on this
        /// player's own list.
        /// </summary>
        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r => new GetFriendsListResult
            {
                Friends = Server.Accounts.Where(a => a != Server.Current).Select(a => new FriendInfo { FriendPlayFabId = a.Id, TitleDisplayName = a.DisplayName }).ToList()
            }, resultCallback, errorCallback);
        }

        /// <summary>
        /// Each value overwrites the stored one; PlayFab combines it by the aggregation method set
        /// for the statistic, such as last, sum, minimum or maximum.
        /// </summary>
        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r =>
            {
                if (r.Statistics == null || r.Statistics.Any(u => string.IsNullOrEmpty(u?.StatisticName)))
                {
                    throw Server.Fail(PlayFabErrorCode.InvalidParams, "every statistic needs a name");
                }
                r.Statistics.ForEach(u => Server.Current.Statistics[u.StatisticName] = u.Value);
                return new UpdatePlayerStatisticsResult();
            }, resultCallback, errorCallback);
        }

        // Names never set answer 0; no names: every statistic set.
        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r => new GetPlayerStatisticsResult
            {
                Statistics = (r.StatisticNames ?? Server.Current.Statistics.Keys.OrderBy(n => n, StringComparer.Ordinal).ToList())
                    .Select(n => new StatisticValue { StatisticName = n, Value = n != null && Server.Current.Statistics.TryGetValue(n, out int v) ? v : 0 }).ToList()
            }, resultCallback, errorCallback);
        }

        /// <summary>
        /// Each record carries only Value, and another player's data is answered whole; PlayFab
        /// also fills LastUpdated and Permission, and answers only the public records of another
        /// player.
        /// </summary>
        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r => new GetUserDataResult
            {
                Data = (string.IsNullOrEmpty(r.PlayFabId) ? Server.Current : Server.Find(r.PlayFabId)).Data.Where(d => r.Keys == null || r.Keys.Contains(d.Key))
                    .ToDictionary(d => d.Key, d => new UserDataRecord { Value = d.Value.Value })
            }, resultCallback, errorCallback);
        }

        // A null value removes its key, as KeysToRemove does.
        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r =>
            {
                foreach (var pair in r.Data ?? new Dictionary<string, string>())
                {
                    Server.SetUserData(Server.Current, pair.Key, pair.Value);
                }
                (r.KeysToRemove ?? new List<string>()).ForEach(k => Server.SetUserData(Server.Current, k ?? string.Empty, null));
                return new UpdateUserDataResult();
            }, resultCallback, errorCallback);
        }

        /// <summary>
        /// Every item kept is answered, with title and body only; PlayFab answers at most the
        /// request's Count of latest items, 10 when it is not set.
        /// </summary>
        public static void GetTitleNews(GetTitleNewsRequest request, Action<GetTitleNewsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r => new GetTitleNewsResult
            {
                News = Server.News.Select(n => new TitleNewsItem { Title = n.Title, Body = n.Body }).ToList()
            }, resultCallback, errorCallback);
        }

        /// <summary>
        /// Items carry only ItemId and their prices; PlayFab also answers the display name,
        /// description and other fields set in the catalog.
        /// </summary>
        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r => new GetCatalogItemsResult
            {
                Catalog = Server.Catalog.Select(c => new CatalogItem { ItemId = c.ItemId, VirtualCurrencyPrices = new Dictionary<string, int>(c.VirtualCurrencyPrices) }).ToList()
            }, resultCallback, errorCallback);
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r => new GetUserInventoryResult
            {
                Inventory = Server.Current.Items.Select(Server.Copy).ToList(),
                VirtualCurrency = new Dictionary<string, int>(Server.Current.Currency)
            }, resultCallback, errorCallback);
        }

        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r => new ModifyUserVirtualCurrencyResult
            {
                Balance = Server.AddCurrency(Server.Current, r.VirtualCurrency, r.Amount < 0 ? throw Server.Fail(PlayFabErrorCode.InvalidParams, "Amount is negative") : -r.Amount)
            }, resultCallback, errorCallback);
        }

        // Chest1 is a bundle: its instance and one random part.
        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r =>
            {
                CatalogItem item = Server.Catalog.FirstOrDefault(c => c.ItemId == r.ItemId) ?? throw Server.Fail(PlayFabErrorCode.ItemNotFound, "no catalog item " + r.ItemId);
                if (r.VirtualCurrency == null || !item.VirtualCurrencyPrices.TryGetValue(r.VirtualCurrency, out int price))
                {
                    throw Server.Fail(PlayFabErrorCode.WrongVirtualCurrency, r.ItemId + " is not sold for " + r.VirtualCurrency);
                }
                if (r.Price != price)
                {
                    throw Server.Fail(PlayFabErrorCode.WrongPrice, r.ItemId + " costs " + price + " " + r.VirtualCurrency);
                }
                Server.AddCurrency(Server.Current, r.VirtualCurrency, -price);
                var items = new List<ItemInstance> { Server.Grant(Server.Current, r.ItemId) };
                if (r.ItemId == "Chest1")
                {
                    items.Add(Server.Grant(Server.Current, Server.Parts[Server.Random.Next(Server.Parts.Count)]));
                }
                return new PurchaseItemResult { Items = items.Select(Server.Copy).ToList() };
            }, resultCallback, errorCallback);
        }

        // The offered instances leave the offerer's inventory until the trade is filled or cancelled.
        public static void OpenTrade(OpenTradeRequest request, Action<OpenTradeResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r =>
            {
                var held = new List<ItemInstance>();
                foreach (string id in r.OfferedInventoryInstanceIds ?? new List<string>())
                {
                    held.Add(Server.Current.Items.FirstOrDefault(i => i.ItemInstanceId == id && !held.Contains(i))
                        ?? throw Server.Fail(PlayFabErrorCode.ItemInstanceNotFound, "item instance " + id + " is not in the inventory"));
                }
                if (held.Count == 0)
                {
                    throw Server.Fail(PlayFabErrorCode.InvalidParams, "a trade must offer something");
                }
                Server.Current.Items.RemoveAll(held.Contains);
                return new OpenTradeResponse { Trade = Server.Copy(Server.OpenTrade(r.AllowedPlayerIds, held)) };
            }, resultCallback, errorCallback);
        }

        public static void GetTradeStatus(GetTradeStatusRequest request, Action<GetTradeStatusResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r => new GetTradeStatusResponse { Trade = Server.Copy(Server.FindTrade(r.OfferingPlayerId, r.TradeId, false).Info) }, resultCallback, errorCallback);
        }

        // The accepter gets new instances of the offered items.
        public static void AcceptTrade(AcceptTradeRequest request, Action<AcceptTradeResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r =>
            {
                Trade trade = Server.FindTrade(r.OfferingPlayerId, r.TradeId, true);
                TradeInfo info = trade.Info;
                if (info.OfferingPlayerId == Server.Current.Id || (info.AllowedPlayerIds.Count > 0 && !info.AllowedPlayerIds.Contains(Server.Current.Id)))
                {
                    throw Server.Fail(PlayFabErrorCode.TradeNotAllowed, "this player may not accept trade " + r.TradeId);
                }
                trade.Held.ForEach(i => Server.Grant(Server.Current, i.ItemId));
                trade.Held.Clear();
                info.Status = TradeStatus.Filled;
                return new AcceptTradeResponse { Trade = Server.Copy(info) };
            }, resultCallback, errorCallback);
        }

        public static void CancelTrade(CancelTradeRequest request, Action<CancelTradeResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r =>
            {
                Trade trade = Server.FindTrade(Server.Current.Id, r.TradeId, true);
                Server.Current.Items.AddRange(trade.Held);
                trade.Held.Clear();
                trade.Info.Status = TradeStatus.Cancelled;
                return new CancelTradeResponse { Trade = Server.Copy(trade.Info) };
            }, resultCallback, errorCallback);
        }

        // StatusFilter applies to the trades the player opened.
        public static void GetPlayerTrades(GetPlayerTradesRequest request, Action<GetPlayerTradesResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(request, r => new GetPlayerTradesResponse
            {
                OpenedTrades = Server.Trades.Where(t => t.Info.OfferingPlayerId == Server.Current.Id && (r.StatusFilter == null || t.Info.Status == r.StatusFilter))
                    .Select(t => Server.Copy(t.Info)).ToList()
            }, resultCallback, errorCallback);
        }

        /// <summary>
        /// customData and extraHeaders are not used, and a failing script is answered through
        /// errorCallback; the SDK hands customData back on the result and sends the headers, and
        /// PlayFab reports an error raised while a script runs inside the result's Error, calling
        /// resultCallback.
        /// </summary>
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, r =>
            {
                CloudScript(r.FunctionName, r.FunctionParameter);
                return new ExecuteCloudScriptResult();
            }, resultCallback, errorCallback);
        }

        // The title's two scripts: AddBalloons (an int added to BA) and SentItem ({ tradeid, targetid }: the
        // target's user data gets key tradeid = the sender's PlayFabId).
        private static void CloudScript(string name, object parameter)
        {
            if (name == "AddBalloons")
            {
                Server.AddCurrency(Server.Current, "BA", parameter is int amount ? amount : throw Server.Fail(PlayFabErrorCode.InvalidParams, "AddBalloons needs an int"));
                return;
            }
            if (name == "SentItem")
            {
                var args = parameter as IDictionary<string, string>;
                if (args == null || !args.TryGetValue("tradeid", out string tradeId) || !args.TryGetValue("targetid", out string targetId))
                {
                    throw Server.Fail(PlayFabErrorCode.InvalidParams, "SentItem needs tradeid and targetid");
                }
                Server.SetUserData(Server.Find(targetId), Server.Required(tradeId, "tradeid"), Server.Current.Id);
                return;
            }
            throw Server.Fail(PlayFabErrorCode.CloudScriptNotFound, "no cloud script named " + name);
        }
    }
}
