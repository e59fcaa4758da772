// Stand-in for the PlayFab client SDK's request and result models: the game's server is not here, so these are plain data
// carriers for the in-memory server (Server.cs). They keep only the members the game reads or sets; they do no validation
// and no serialization.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest
    {
        public string TitleId;
        public string CustomId;
        public bool? CreateAccount;
    }

    public class LoginWithIOSDeviceIDRequest
    {
        public string TitleId;
        public string DeviceId;
        public bool? CreateAccount;
    }

    public class LoginWithAndroidDeviceIDRequest
    {
        public string TitleId;
        public string AndroidDeviceId;
        public bool? CreateAccount;
    }

    public class LoginWithFacebookRequest
    {
        public string TitleId;
        public string AccessToken;
        public bool? CreateAccount;
    }

    public class LoginResult
    {
        public string PlayFabId;
    }

    public class LinkCustomIDRequest
    {
        public string CustomId;
        public bool? ForceLink;
    }

    public class LinkCustomIDResult
    {
    }

    public class UnlinkCustomIDRequest
    {
        public string CustomId;
    }

    public class UnlinkCustomIDResult
    {
    }

    public class LinkIOSDeviceIDRequest
    {
        public string DeviceId;
        public bool? ForceLink;
    }

    public class LinkIOSDeviceIDResult
    {
    }

    public class UnlinkIOSDeviceIDRequest
    {
        public string DeviceId;
    }

    public class UnlinkIOSDeviceIDResult
    {
    }

    public class LinkAndroidDeviceIDRequest
    {
        public string AndroidDeviceId;
        public bool? ForceLink;
    }

    public class LinkAndroidDeviceIDResult
    {
    }

    public class UnlinkAndroidDeviceIDRequest
    {
        public string AndroidDeviceId;
    }

    public class UnlinkAndroidDeviceIDResult
    {
    }

    public class LinkFacebookAccountRequest
    {
        public string AccessToken;
        public bool? ForceLink;
    }

    public class LinkFacebookAccountResult
    {
    }

    public class UpdateUserTitleDisplayNameRequest
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult
    {
        public string DisplayName;
    }

    public class GetFriendsListRequest
    {
        public bool? IncludeFacebookFriends;
    }

    public class GetFriendsListResult
    {
        public List<FriendInfo> Friends;
    }

    public class FriendInfo
    {
        public string FriendPlayFabId;
        public string TitleDisplayName;
    }

    public class StatisticUpdate
    {
        public string StatisticName;
        public int Value;
    }

    public class UpdatePlayerStatisticsRequest
    {
        public List<StatisticUpdate> Statistics;
    }

    public class UpdatePlayerStatisticsResult
    {
    }

    public class GetPlayerStatisticsRequest
    {
        public List<string> StatisticNames;
    }

    public class GetPlayerStatisticsResult
    {
        public List<StatisticValue> Statistics;
    }

    public class StatisticValue
    {
        public string StatisticName;
        public int Value;
        public int Version;
    }

    public class GetUserDataRequest
    {
        public string PlayFabId;
        public List<string> Keys;
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UserDataRecord
    {
        public string Value;
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
        public List<string> KeysToRemove;
    }

    public class UpdateUserDataResult
    {
    }

    public class GetTitleNewsRequest
    {
    }

    public class GetTitleNewsResult
    {
        public List<TitleNewsItem> News;
    }

    public class TitleNewsItem
    {
        public string Title;
        public string Body;
    }

    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
    }

    public class GetUserInventoryRequest
    {
    }

    public class GetUserInventoryResult
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
    }

    public class SubtractUserVirtualCurrencyRequest
    {
        public string VirtualCurrency;
        public int Amount;
    }

    public class ModifyUserVirtualCurrencyResult
    {
        public int Balance;
    }

    public class GetCatalogItemsRequest
    {
    }

    public class GetCatalogItemsResult
    {
        public List<CatalogItem> Catalog;
    }

    public class CatalogItem
    {
        public string ItemId;
        public Dictionary<string, int> VirtualCurrencyPrices;
    }

    public class PurchaseItemRequest
    {
        public string ItemId;
        public string VirtualCurrency;
        public int Price;
    }

    public class PurchaseItemResult
    {
        public List<ItemInstance> Items;
    }

    /// <summary>
    /// The PlayFab SDK's TradeStatus also has Invalid, Opening, Accepting and Accepted. In this
    /// stub a trade can only be Open, Filled or Cancelled, so the numeric values differ from the
    /// SDK's.
    /// </summary>
    public enum TradeStatus
    {
        Open,
        Filled,
        Cancelled
    }

    public class TradeInfo
    {
        public string TradeId;
        public string OfferingPlayerId;
        public List<string> OfferedCatalogItemIds;
        public List<string> AllowedPlayerIds;
        public TradeStatus Status;
        public DateTime? OpenedAt;
    }

    public class OpenTradeRequest
    {
        public List<string> AllowedPlayerIds;
        public List<string> OfferedInventoryInstanceIds;
        public List<string> RequestedCatalogItemIds;
    }

    public class OpenTradeResponse
    {
        public TradeInfo Trade;
    }

    public class GetTradeStatusRequest
    {
        public string OfferingPlayerId;
        public string TradeId;
    }

    public class GetTradeStatusResponse
    {
        public TradeInfo Trade;
    }

    public class AcceptTradeRequest
    {
        public string OfferingPlayerId;
        public string TradeId;
    }

    public class AcceptTradeResponse
    {
        public TradeInfo Trade;
    }

    public class CancelTradeRequest
    {
        public string TradeId;
    }

    public class CancelTradeResponse
    {
        public TradeInfo Trade;
    }

    public class GetPlayerTradesRequest
    {
        public TradeStatus? StatusFilter;
    }

    public class GetPlayerTradesResponse
    {
        public List<TradeInfo> OpenedTrades;
    }

    public class ExecuteCloudScriptRequest
    {
        public string FunctionName;
        public object FunctionParameter;
    }

    /// <summary>
    /// In the PlayFab SDK this result carries the function's result, logs and error. Here it has no
    /// members.
    /// </summary>
    public class ExecuteCloudScriptResult
    {
    }
}
