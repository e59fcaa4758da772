// Stand-in for the game's PlayFab title, the server side of the PlayFab client SDK: the game's server is not here, so this
// in-memory server keeps, for the life of the process, accounts and their links (custom ids, device ids, Facebook users),
// display names, statistics, user data, title news, the currencies BA, ST and CT, the catalog, inventories and trades.
// A plain stand-in: nothing is kept on disk; no leaderboards, receipts, rate limits, time-outs or other titles.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
    internal sealed class Account
    {
        public string Id;
        public string DisplayName;
        public readonly Dictionary<string, int> Currency = Server.Currencies.ToDictionary(c => c, c => 0);
        public readonly Dictionary<string, int> Statistics = new Dictionary<string, int>();
        public readonly Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
        public readonly List<ItemInstance> Items = new List<ItemInstance>();
    }

    internal sealed class Trade
    {
        public TradeInfo Info;
        public List<ItemInstance> Held;
    }

    internal sealed class PlayFabException : Exception
    {
        public readonly PlayFabError Error;

        public PlayFabException(PlayFabErrorCode code, string message)
            : base(message)
        {
            bool unauthorized = code == PlayFabErrorCode.NotAuthenticated;
            Error = new PlayFabError
            {
                HttpCode = unauthorized ? 401 : 400,
                HttpStatus = unauthorized ? "Unauthorized" : "BadRequest",
                Error = code,
                ErrorMessage = message
            };
        }
    }

    internal static class Server
    {
        public static readonly string[] Currencies = { "BA", "ST", "CT" };
        public static readonly List<string> Parts = new[] { "scroll", "tea", "sign", "mouse", "turtle", "dog", "walrus", "rabbit",
            "spider", "twins", "castle", "hatter" }.SelectMany(f => new[] { f + "_part_1", f + "_part_2", f + "_part_3" }).ToList();
        public static readonly List<CatalogItem> Catalog = Parts
            .Select(p => Item(p, null, 0))
            .Append(Item("Chest1", "CT", 0)).Append(Item("PrizeWheel1", "ST", 1)).ToList();

        public static Account Current;
        public static readonly List<Account> Accounts = new List<Account>();
        public static readonly Dictionary<string, Account> Links = new Dictionary<string, Account>();
        public static readonly List<TitleNewsItem> News = new List<TitleNewsItem>();
        public static readonly List<Trade> Trades = new List<Trade>();
        public static Random Random = new Random();
        public static int? Seed;
        private static long accounts, instances, trades;

        private static CatalogItem Item(string id, string currency, int price)
        {
            var prices = new Dictionary<string, int>();
            if (currency != null)
            {
                prices[currency] = price;
            }
            return new CatalogItem { ItemId = id, VirtualCurrencyPrices = prices };
        }

        public static void Reset()
        {
            Current = null;
            Accounts.Clear();
            Links.Clear();
            News.Clear();
            Trades.Clear();
            accounts = instances = trades = 0;
            Random = Seed.HasValue ? new Random(Seed.Value) : new Random();
        }

        public static PlayFabException Fail(PlayFabErrorCode code, string message)
        {
            return new PlayFabException(code, message);
        }

        public static Account Find(string playFabId)
        {
            return Accounts.FirstOrDefault(a => a.Id == playFabId) ?? throw Fail(PlayFabErrorCode.AccountNotFound, "no account " + playFabId);
        }

        public static string Required(string value, string name)
        {
            return string.IsNullOrEmpty(value) ? throw Fail(PlayFabErrorCode.InvalidParams, name + " is required") : value;
        }

        public static LoginResult Login(string kind, string id, bool? createAccount)
        {
            string key = kind + ":" + Required(id, kind + " id");
            bool created = !Links.TryGetValue(key, out Account account);
            if (created)
            {
                if (createAccount != true)
                {
                    throw Fail(PlayFabErrorCode.AccountNotFound, "no account is linked to that " + kind + " id");
                }
                account = new Account { Id = (++accounts).ToString("X16") };
                Accounts.Add(account);
                Links[key] = account;
            }
            Current = account;
            // The result carries only PlayFabId; PlayFab also answers a SessionTicket,
            // NewlyCreated and other login details.
            return new LoginResult { PlayFabId = account.Id };
        }

        public static string FacebookUser(string accessToken)
        {
            return Facebook.Unity.FB.UserIdOfToken(accessToken) ?? throw Fail(PlayFabErrorCode.InvalidFacebookToken, "unknown Facebook access token");
        }

        // A Facebook user is one per account; custom and device ids may be several.
        public static T Link<T>(string kind, string id, bool? forceLink, PlayFabErrorCode claimed, T result)
        {
            string key = kind + ":" + Required(id, kind + " id");
            if (Links.TryGetValue(key, out Account owner) && owner != Current && forceLink != true)
            {
                throw Fail(claimed, "that " + kind + " id is linked to another account");
            }
            if (kind == "facebook")
            {
                Links.Where(l => l.Value == Current && l.Key.StartsWith("facebook:")).Select(l => l.Key).ToList().ForEach(k => Links.Remove(k));
            }
            Links[key] = Current;
            return result;
        }

        public static T Unlink<T>(string kind, string id, T result)
        {
            string key = kind + ":" + Required(id, kind + " id");
            if (!Links.TryGetValue(key, out Account owner) || owner != Current)
            {
                throw Fail(PlayFabErrorCode.AccountNotLinked, "that " + kind + " id is not linked to this account");
            }
            Links.Remove(key);
            return result;
        }

        public static int AddCurrency(Account account, string code, int amount)
        {
            if (!Currencies.Contains(code))
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "unknown virtual currency " + code);
            }
            if (account.Currency[code] + amount < 0)
            {
                throw Fail(PlayFabErrorCode.InsufficientFunds, "not enough " + code + ": " + account.Currency[code] + " held");
            }
            return account.Currency[code] += amount;
        }

        public static ItemInstance Grant(Account account, string itemId)
        {
            var instance = new ItemInstance { ItemId = itemId, ItemInstanceId = (++instances).ToString("X16") };
            account.Items.Add(instance);
            return instance;
        }

        public static ItemInstance Copy(ItemInstance i)
        {
            return new ItemInstance { ItemId = i.ItemId, ItemInstanceId = i.ItemInstanceId };
        }

        public static void SetUserData(Account account, string key, string value)
        {
            if (value == null)
            {
                account.Data.Remove(key);
            }
            else
            {
                account.Data[key] = new UserDataRecord { Value = value };
            }
        }

        public static void PublishNews(string title, string body)
        {
            News.Insert(0, new TitleNewsItem { Title = title, Body = body });
        }

        public static TradeInfo OpenTrade(List<string> allowed, List<ItemInstance> held)
        {
            var info = new TradeInfo
            {
                TradeId = (++trades).ToString("X16"), OfferingPlayerId = Current.Id, Status = TradeStatus.Open, OpenedAt = DateTime.UtcNow,
                OfferedCatalogItemIds = held.Select(i => i.ItemId).ToList(), AllowedPlayerIds = allowed?.ToList() ?? new List<string>()
            };
            Trades.Add(new Trade { Info = info, Held = held });
            return info;
        }

        public static Trade FindTrade(string offeringPlayerId, string tradeId, bool mustBeOpen)
        {
            Trade trade = Trades.FirstOrDefault(t => t.Info.TradeId == tradeId && t.Info.OfferingPlayerId == offeringPlayerId)
                ?? throw Fail(PlayFabErrorCode.TradeNotFound, "no trade " + tradeId + " offered by " + offeringPlayerId);
            if (mustBeOpen && trade.Info.Status != TradeStatus.Open)
            {
                throw Fail(PlayFabErrorCode.TradeNotOpen, "trade " + tradeId + " is " + trade.Info.Status);
            }
            return trade;
        }

        public static TradeInfo Copy(TradeInfo t)
        {
            return new TradeInfo
            {
                TradeId = t.TradeId, OfferingPlayerId = t.OfferingPlayerId, Status = t.Status, OpenedAt = t.OpenedAt,
                OfferedCatalogItemIds = t.OfferedCatalogItemIds.ToList(), AllowedPlayerIds = t.AllowedPlayerIds.ToList()
            };
        }
    }
}
