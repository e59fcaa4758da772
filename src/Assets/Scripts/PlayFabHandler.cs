/*
 * Connects the game to the PlayFab client API. It logs the device or a Facebook account in, reads
 * and writes player statistics, user data, inventory and virtual currencies, and runs gift trades
 * between friends. After a login succeeds, the login callbacks send parallel requests for trades,
 * statistics, user data, news and friends; the user data answer then examines each pending trade
 * and reads the inventory. Most request methods start the iOS activity indicator before sending
 * and stop it in their success callback or in OnApiCallError. Seen pieces travel as two-digit
 * codes packed into seven integer statistics by SetSeenUserData and unpacked by GetUserStatistics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene component reached through the static Instance. Its Inspector fields supply the UI objects
/// that the PlayFab callbacks enable, fill, destroy or parent new panels under, so each must be
/// assigned for the matching callback to work.
/// </summary>
public class PlayFabHandler : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts can use it only after this component has awoken; a second
    /// instance would overwrite the reference.
    /// </summary>
    public static PlayFabHandler Instance;

    //UI
    [SerializeField] public Text titleNews;
    /// <summary>
    /// PlayFab ids of friends in the order GetFriendList appended them. A send panel's number is
    /// used as an index into this list by GetCurFriendID and OfferToTrade.
    /// </summary>
    [SerializeField] private List<string> friends;
    /// <summary>
    /// Parent of the incoming gift panels built by ExamineTrade; AcceptTrade searches its children
    /// by trade id to remove one.
    /// </summary>
    [SerializeField] private GameObject tradePanelContent;
    /// <summary>
    /// Parent of the friend panels built by GetFriendList.
    /// </summary>
    [SerializeField] private GameObject sendPanelContent;
    [SerializeField] private GameObject tradePanelPrefab;
    [SerializeField] private GameObject sendPanelPrefab;
    /// <summary>
    /// Hidden once OfferToTrade's trade has been opened successfully.
    /// </summary>
    [SerializeField] private GameObject sendingPanelParent;
    [SerializeField] private GameObject tradingPanelReal;

    [SerializeField] private Button loginClose;
    [SerializeField] private GameObject login;

    [SerializeField] private Button FBbut;
    [SerializeField] private Button FBbut2;
    [SerializeField] private Button MessagesBut;
    [SerializeField] private Button QuestButton1;
    [SerializeField] private Button QuestButton2;
    [SerializeField] private Button QuestButton3;
    [SerializeField] private Button QuestButton4;
    [SerializeField] private Button QuestButton5;
    [SerializeField] private Button QuestButton6;
    /// <summary>
    /// Disabled in Awake when offline. GetInventoryCallback enables it only while the player holds
    /// some ST currency and the tutorial is done.
    /// </summary>
    [SerializeField] private Button secretBut;
    /// <summary>
    /// Shows how many user data entries GetUserData read; each entry is handled as one incoming
    /// trade.
    /// </summary>
    [SerializeField] private Text offercount;
    //-------------------------

    private TempPart mtpart;
    /// <summary>
    /// Filled by the login callbacks and used by GetUserData to read this player's own data; it
    /// stays empty until a login succeeds.
    /// </summary>
    private string PlayFabID = string.Empty;
    /// <summary>
    /// Sent as TitleId with every login request in this class.
    /// </summary>
    private string TitleID = "YOUR_TITLE_ID";

    /// <summary>
    /// Login count from the loggedin statistic, incremented before it is written back.
    /// </summary>
    private int loggedin;
    /// <summary>
    /// Value of the bought statistic from the last statistics read; returned by GetStuffID and
    /// written through Stuffing.
    /// </summary>
    private int stuffid;

    /// <summary>
    /// Grows by one text entry, trade id plus open time, for each open trade that GetOpenTrades
    /// reads; nothing in this class removes entries.
    /// </summary>
    public List<string> openTradeIds;

    //profile texts
    public string[] TradingTexts;

    //catalogue parts
    public Sprite[] allparts;
    /// <summary>
    /// Maps catalogue item ids to part icons. Built in Awake and used by ExamineTrade to show the
    /// offered part.
    /// </summary>
    public Dictionary<string, Sprite> allPartIcons;

    /// <summary>
    /// Maps a part's catalogue item id to one inventory instance id of that part.
    /// GetInventoryCallback fills it, SetPartToTrade reads it and OfferToTrade clears it.
    /// </summary>
    Dictionary<string, string> PartList = new Dictionary<string, string>();
    /// <summary>
    /// Inventory instance id that OfferToTrade offers; SetPartToTrade sets it.
    /// </summary>
    private string PartToShareId = string.Empty;
    private string PartToAskId = string.Empty;
    /// <summary>
    /// PlayFab id of the friend who receives the next offer, taken from friends by index.
    /// </summary>
    private string PlayerToShareTo = string.Empty;
    /// <summary>
    /// The seven seen statistics joined into one digit string, which GetUserStatistics decodes two
    /// digits at a time.
    /// </summary>
    private string seenall = string.Empty;

    //CloudData
    private int iter = 0;
    /// <summary>
    /// Seen statistics as last read. A stored zero is replaced with 99, so it still adds two digits
    /// to seenall, and those digits match no piece code.
    /// </summary>
    private int seen1;
    private int seen2;
    private int seen3;
    private int seen4;
    private int seen5;
    private int seen6;
    private int seen7;

    /// <summary>
    /// Throws ArgumentOutOfRangeException when i is not a valid index into friends.
    /// </summary>
    public void GetCurFriendID(int i)
    {
        PlayerToShareTo = friends[i];
    }

    /// <summary>
    /// Returns the bought statistic from the last GetUserStatistics result, or zero before any
    /// answer arrives.
    /// </summary>
    public int GetStuffID()
    {
        return stuffid;
    }

    /// <summary>
    /// Opens a fixed web address synchronously and returns true if the response stream opens. Any
    /// exception, such as no network or a timeout, yields false. Because the call blocks, the
    /// calling frame waits until the request finishes or fails.
    /// </summary>
    public static bool CheckForInternetConnection()
    {
        try
        {
            // Both the client and the response stream are disposed when the using blocks exit,
            // including on the early return.
            using (WebClient client = new WebClient())
            using (client.OpenRead("http://clients3.google.com/generate_204"))
            {
                return true;
            }
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Runs before any Start method in the scene, so Instance and allPartIcons are ready when other
    /// scripts start.
    /// </summary>
    private void Awake()
    {
        // Assigned before the connection check, so Instance is set even when the device is
        // offline.
        Instance = this;

        // When offline, the network features are disabled and the login screen is hidden.
        // GameManager's timer is started here directly. The only other call to InvokeTime in this
        // class comes after the tutholder statistic is read, which needs a login.
        if (CheckForInternetConnection() == false)
        {
            Debug.Log("Unable to open web");

            FBbut.interactable = false;
            FBbut2.interactable = false;
            MessagesBut.interactable = false;
            QuestButton1.interactable = false;
            QuestButton2.interactable = false;
            QuestButton3.interactable = false;
            QuestButton4.interactable = false;
            QuestButton5.interactable = false;
            QuestButton6.interactable = false;
            secretBut.interactable = false;
            login.SetActive(false);
            GameManager.Instance.InvokeTime();
            titleNews.text = "No internet connection. Some features will not be available.";
        }

        // Requires allparts to hold at least 36 sprites in exactly this order: three parts each
        // for scroll, tea, sign, mouse, turtle, dog, walrus, rabbit, spider, twins, castle and
        // hatter. A shorter array throws IndexOutOfRangeException here.
        allPartIcons = new Dictionary<string, Sprite>()
        {
            { "scroll_part_1", allparts[0] },
            { "scroll_part_2", allparts[1] },
            { "scroll_part_3", allparts[2] },
            { "tea_part_1", allparts[3] },
            { "tea_part_2", allparts[4] },
            { "tea_part_3", allparts[5] },
            { "sign_part_1", allparts[6] },
            { "sign_part_2", allparts[7] },
            { "sign_part_3", allparts[8] },
            { "mouse_part_1", allparts[9] },
            { "mouse_part_2", allparts[10] },
            { "mouse_part_3", allparts[11] },
            { "turtle_part_1", allparts[12] },
            { "turtle_part_2", allparts[13] },
            { "turtle_part_3", allparts[14] },
            { "dog_part_1", allparts[15] },
            { "dog_part_2", allparts[16] },
            { "dog_part_3", allparts[17] },
            { "walrus_part_1", allparts[18] },
            { "walrus_part_2", allparts[19] },
            { "walrus_part_3", allparts[20] },
            { "rabbit_part_1", allparts[21] },
            { "rabbit_part_2", allparts[22] },
            { "rabbit_part_3", allparts[23] },
            { "spider_part_1", allparts[24] },
            { "spider_part_2", allparts[25] },
            { "spider_part_3", allparts[26] },
            { "twins_part_1", allparts[27] },
            { "twins_part_2", allparts[28] },
            { "twins_part_3", allparts[29] },
            { "castle_part_1", allparts[30] },
            { "castle_part_2", allparts[31] },
            { "castle_part_3", allparts[32] },
            { "hatter_part_1", allparts[33] },
            { "hatter_part_2", allparts[34] },
            { "hatter_part_3", allparts[35] }
        };
    }

    #region LOGIN / LINKING / ERRORS

    // Silently authenticate anonymously (if not linked):
    public void AutoAuthenticateAnonymously()
    {
        // Picks the login call by platform and uses the device's unique identifier as the id.
        // CreateAccount true makes PlayFab create a new account the first time this id is seen.
        // Success goes to OnLoginCallback.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            var request = new LoginWithIOSDeviceIDRequest { TitleId = TitleID, DeviceId = SystemInfo.deviceUniqueIdentifier, CreateAccount = true };
            PlayFabClientAPI.LoginWithIOSDeviceID(request, OnLoginCallback, OnApiCallError);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            // On Android the same identifier is sent as AndroidDeviceId; other platforms fall back
            // to a custom id.
            var request = new LoginWithAndroidDeviceIDRequest { TitleId = TitleID, AndroidDeviceId = SystemInfo.deviceUniqueIdentifier, CreateAccount = true };
            PlayFabClientAPI.LoginWithAndroidDeviceID(request, OnLoginCallback, OnApiCallError);
        }
        else
        {
            var request = new LoginWithCustomIDRequest { TitleId = TitleID, CustomId = SystemInfo.deviceUniqueIdentifier, CreateAccount = true };
            PlayFabClientAPI.LoginWithCustomID(request, OnLoginCallback, OnApiCallError);
        }
    }

    /// <summary>
    /// Same as AutoAuthenticateAnonymously but with CreateAccount false, so the login fails through
    /// OnApiCallError while no account is linked to this device id.
    /// </summary>
    public void ReAuthenticate()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            var request = new LoginWithIOSDeviceIDRequest { TitleId = TitleID, DeviceId = SystemInfo.deviceUniqueIdentifier, CreateAccount = false };
            PlayFabClientAPI.LoginWithIOSDeviceID(request, OnLoginCallback, OnApiCallError);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            var request = new LoginWithAndroidDeviceIDRequest { TitleId = TitleID, AndroidDeviceId = SystemInfo.deviceUniqueIdentifier, CreateAccount = false };
            PlayFabClientAPI.LoginWithAndroidDeviceID(request, OnLoginCallback, OnApiCallError);
        }
        else
        {
            var request = new LoginWithCustomIDRequest { TitleId = TitleID, CustomId = SystemInfo.deviceUniqueIdentifier, CreateAccount = false };
            PlayFabClientAPI.LoginWithCustomID(request, OnLoginCallback, OnApiCallError);
        }
    }

    /// <summary>
    /// Removes this device's id from the logged-in account on the current platform. Success has no
    /// follow-up, and failures are only logged.
    /// </summary>
    private void UnlinkDeviceID()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            var request = new UnlinkIOSDeviceIDRequest { DeviceId = SystemInfo.deviceUniqueIdentifier };
            PlayFabClientAPI.UnlinkIOSDeviceID(request, result =>
            {
            }, OnApiCallError);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            var request = new UnlinkAndroidDeviceIDRequest { AndroidDeviceId = SystemInfo.deviceUniqueIdentifier };
            PlayFabClientAPI.UnlinkAndroidDeviceID(request, result =>
            {
            }, OnApiCallError);
        }
        else
        {
            var request = new UnlinkCustomIDRequest { CustomId = SystemInfo.deviceUniqueIdentifier };
            PlayFabClientAPI.UnlinkCustomID(request, result =>
            {
            }, OnApiCallError);
        }
    }
    /// <summary>
    /// Links this device's id to the account that is now logged in. ForceLink moves the id even if
    /// another account holds it, so later device logins reach this account.
    /// </summary>
    private void ReLinkDevice()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            var request = new LinkIOSDeviceIDRequest { DeviceId = SystemInfo.deviceUniqueIdentifier, ForceLink = true };
            PlayFabClientAPI.LinkIOSDeviceID(request, result =>
            {
            }, OnApiCallError);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            var request = new LinkAndroidDeviceIDRequest { AndroidDeviceId = SystemInfo.deviceUniqueIdentifier, ForceLink = true };
            PlayFabClientAPI.LinkAndroidDeviceID(request, result =>
            {
            }, OnApiCallError);
        }
        else
        {
            var request = new LinkCustomIDRequest { CustomId = SystemInfo.deviceUniqueIdentifier, ForceLink = true };
            PlayFabClientAPI.LinkCustomID(request, result =>
            {
            }, OnApiCallError);
        }
    }

    /// <summary>
    /// Only logs each catalogue item id; nothing is stored.
    /// </summary>
    public void GetCatalogue()
    {
        PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest(), result =>
        {
            for (int i = 0; i < result.Catalog.Count; i++)
            {
                Debug.Log("Got item in catalogue: " + result.Catalog[i].ItemId);
            }
        }, OnApiCallError);
    }

    /// <summary>
    /// Logs in with a Facebook access token without creating an account, so it succeeds only for an
    /// account already linked to that Facebook user.
    /// </summary>
    public void AutoAuthenticateWithFB(string _token)
    {
        var request = new LoginWithFacebookRequest { TitleId = TitleID, AccessToken = _token, CreateAccount = false };
        PlayFabClientAPI.LoginWithFacebook(request, FBAuthenticateCallback, OnApiCallError);
    }

    /// <summary>
    /// After a Facebook login the device id is force-linked, so later AutoAuthenticateAnonymously
    /// or ReAuthenticate calls on this device reach the same account.
    /// </summary>
    private void FBAuthenticateCallback(LoginResult res)
    {
        // Stored before the reads below, because GetUserData sends PlayFabID.
        PlayFabID = res.PlayFabId;
        ReLinkDevice();

        loginClose.interactable = true;
        login.SetActive(false);
        // These calls only send requests. The catch handles a FormatException thrown while
        // sending, not one thrown later in their callbacks. Unlike OnLoginCallback, this path does
        // not call GetOpenTrades.
        try
        {
            GetUserStatistics();
            GetUserData();
            GetPlayFabNews();
            GetFriendList();
        }
        catch (System.FormatException)
        {

        }

        // The display name comes from FacebookHandler and is sent in parallel with the reads
        // above.
        UpdateUserTitleDisplayNameRequest updateRequest = new UpdateUserTitleDisplayNameRequest();
        updateRequest.DisplayName = FacebookHandler.Instance.GetName();
        PlayFabClientAPI.UpdateUserTitleDisplayName(updateRequest, resultCallback =>
        {
            Debug.Log("Name set!");
        },
        OnApiCallError);
    }

    /// <summary>
    /// Links a Facebook token to the current account; because of ForceLink it takes the link over
    /// from any other account.
    /// </summary>
    public void LinkFacebookAccount(string _token)
    {
        var request = new LinkFacebookAccountRequest { AccessToken = _token, ForceLink = true };
        PlayFabClientAPI.LinkFacebookAccount(request, OnFBLinked, OnApiCallError);
    }

    /// <summary>
    /// Each successful link grants 10 through AddBalloons, whose callback rereads the inventory.
    /// </summary>
    private void OnFBLinked(LinkFacebookAccountResult FBLinkResult)
    {
        AddBalloons(10);
    }

    // OnLoginCallback is just one possible way to handle the result of login api calls:
    private void OnLoginCallback(LoginResult result)
    {
        // Just record the user's PlayFabId for later reference
        PlayFabID = result.PlayFabId;
        // Lets the login screen be closed again and hides it once a login succeeds.
        loginClose.interactable = true;
        login.SetActive(false);
        // The five reads run in parallel, and their answers can arrive in any order. The only
        // chained step is that GetUserData reads the inventory after its own answer.
        try
        {
            GetOpenTrades();
            GetUserStatistics();
            GetUserData();
            GetPlayFabNews();
            GetFriendList();
        }
        catch (System.FormatException)
        {

        }
    }

    /// <summary>
    /// Shows the body of the first news item returned; when there is no news the existing text
    /// stays.
    /// </summary>
    private void GetPlayFabNews()
    {
        PlayFabClientAPI.GetTitleNews(new GetTitleNewsRequest(), result =>
        {
            if (result.News.Count != 0)
            {
                titleNews.text = result.News[0].Body;
            }
        },
        error =>
        {
            Debug.LogError(error.GenerateErrorReport());
        });
    }

    #endregion

    #region FRIEND METHODS

    /// <summary>
    /// Builds one send panel per friend, Facebook friends included, and appends each friend's
    /// PlayFab id to friends. The panel number i is the index later passed to OfferToTrade or
    /// GetCurFriendID.
    /// </summary>
    public void GetFriendList()
    {
        PlayFabClientAPI.GetFriendsList(new GetFriendsListRequest() { IncludeFacebookFriends = true }, result =>
        {
            for (int i = 0; i < result.Friends.Count; i++)
            {
                // Instantiated without a parent and reparented below.
                GameObject _holder = Instantiate(sendPanelPrefab);
                // Turns the panel 90 degrees about z before parenting. SetParent keeps the world
                // transform by default, so the rotation carries over.
                _holder.transform.Rotate(new Vector3(0, 0, 90.0f));
                _holder.transform.GetComponent<PanelNum>().SetFriendNum(i);
                _holder.GetComponent<PanelNum>().playerName.text = result.Friends[i].TitleDisplayName;
                // TradingTexts must hold at least four entries; entry 3 is the send button label.
                _holder.GetComponent<PanelNum>().buttonTxt.text = TradingTexts[3];
                _holder.transform.SetParent(sendPanelContent.transform);
                friends.Add(result.Friends[i].FriendPlayFabId);
            }

            // Only stops the indicator. This method does not start it, so it ends one that another
            // method started.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Handheld.StopActivityIndicator();
            }
        },
        OnApiCallError);
    }
    #endregion

    #region READ_WRITE DATA

    //Stores allready seen inventory parts, to avoid people getting kinda spoilered for other stuff
    public void SetSeenUserData(List<string> _pieces)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Handheld.StartActivityIndicator();
        }

        // Nothing is written unless a login has succeeded; in that case the method returns without
        // sending.
        if (PlayFabClientAPI.IsClientLoggedIn() == true)
        {
            // s1 collects one two-digit code per known piece name, in list order. The seven
            // strings then receive these codes four at a time.
            string s1 = string.Empty;
            string StringOne = string.Empty;
            string StringTwo = string.Empty;
            string StringThree = string.Empty;
            string StringFour = string.Empty;
            string StringFive = string.Empty;
            string StringSix = string.Empty;
            string StringSeven = string.Empty;

            // Unknown names add nothing, and a repeated name adds its code again. Every code is
            // between 13 and 45, so no code starts with zero and each keeps both digits when the
            // groups are parsed as integers.
            for (int i = 0; i < _pieces.Count; i++)
            {
                switch (_pieces[i])
                {
                    case "potion":
                        s1 += "13";
                        break;
                    case "kettle":
                        s1 += "14";
                        break;
                    case "mouse":
                        s1 += "15";
                        break;
                    case "dog":
                        s1 += "16";
                        break;
                    case "rabbit":
                        s1 += "17";
                        break;
                    case "twins":
                        s1 += "18";
                        break;
                    case "madhatter":
                        s1 += "19";
                        break;
                    case "egg":
                        s1 += "20";
                        break;
                    case "caterpillar":
                        s1 += "21";
                        break;
                    case "unicorn":
                        s1 += "22";
                        break;
                    case "cat":
                        s1 += "23";
                        break;
                    case "alicequeen":
                        s1 += "24";
                        break;
                    case "alice":
                        s1 += "25";
                        break;
                    case "scroll":
                        s1 += "33";
                        break;
                    case "sign":
                        s1 += "34";
                        break;
                    case "turtle":
                        s1 += "35";
                        break;
                    case "walrus":
                        s1 += "36";
                        break;
                    case "spider":
                        s1 += "37";
                        break;
                    case "castle":
                        s1 += "38";
                        break;
                    case "flammingo":
                        s1 += "39";
                        break;
                    case "dragon":
                        s1 += "40";
                        break;
                    case "sword":
                        s1 += "41";
                        break;
                    case "cake":
                        s1 += "42";
                        break;
                    case "throne":
                        s1 += "43";
                        break;
                    case "knight":
                        s1 += "44";
                        break;
                    case "queen":
                        s1 += "45";
                        break;
                }
            }

            // Splits s1 into eight-digit groups: indices 0 to 7 go to StringOne, 8 to 15 to
            // StringTwo, and so on up to index 55. For example, pieces potion, dog, scroll, egg,
            // sign give s1 1316332034, so StringOne is 13163320 and StringTwo is 34. Codes from
            // index 56 on, the 29th piece onwards, fall in no branch and are not stored.
            for (int i = 0; i < s1.Length; i += 2)
            {
                if (i < 8)
                {
                    // s1 has even length, since each case appends two characters, so s1[i + 1]
                    // exists for every i the loop visits.
                    StringOne = StringOne + s1[i].ToString() + s1[i + 1].ToString();
                }
                else if (i < 16)
                {
                    StringTwo = StringTwo + s1[i].ToString() + s1[i + 1].ToString();
                }
                else if (i < 24)
                {
                    StringThree = StringThree + s1[i].ToString() + s1[i + 1].ToString();
                }
                else if (i < 32)
                {
                    StringFour = StringFour + s1[i].ToString() + s1[i + 1].ToString();
                }
                else if (i < 40)
                {
                    StringFive = StringFive + s1[i].ToString() + s1[i + 1].ToString();
                }
                else if (i < 48)
                {
                    StringSix = StringSix + s1[i].ToString() + s1[i + 1].ToString();
                }
                else if (i < 56)
                {
                    StringSeven = StringSeven + s1[i].ToString() + s1[i + 1].ToString();
                }
            }

            int a;
            int b;
            int c;
            int d;
            int e;
            int f;
            int g;

            // Eight digits stay below int.MaxValue (the largest group, 45454545, fits), so a full
            // group parses. An empty group fails to parse and leaves 0, which GetUserStatistics
            // reads back as 99, meaning no pieces.
            int.TryParse(StringOne, out a);
            int.TryParse(StringTwo, out b);
            int.TryParse(StringThree, out c);
            int.TryParse(StringFour, out d);
            int.TryParse(StringFive, out e);
            int.TryParse(StringSix, out f);
            int.TryParse(StringSeven, out g);

            // All seven seen statistics are sent on each call, with empty groups sent as 0.
            List<StatisticUpdate> update = new List<StatisticUpdate>();
            update.Add(new StatisticUpdate { StatisticName = "seen1", Value = a });
            update.Add(new StatisticUpdate { StatisticName = "seen2", Value = b });
            update.Add(new StatisticUpdate { StatisticName = "seen3", Value = c });
            update.Add(new StatisticUpdate { StatisticName = "seen4", Value = d });
            update.Add(new StatisticUpdate { StatisticName = "seen5", Value = e });
            update.Add(new StatisticUpdate { StatisticName = "seen6", Value = f });
            update.Add(new StatisticUpdate { StatisticName = "seen7", Value = g });

            var request = new UpdatePlayerStatisticsRequest { Statistics = update };
            PlayFabClientAPI.UpdatePlayerStatistics(request, result =>
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    Handheld.StopActivityIndicator();
                }
            },
            OnApiCallError);
        }
    }


    /// <summary>
    /// Reads all of this player's user data (Keys null) and treats each entry as a pending incoming
    /// trade. The key is passed as the trade id and the value as the offering player's id. After
    /// queuing ExamineTrade for every entry, it reads the inventory.
    /// </summary>
    public void GetUserData()
    {
        // PlayFabId is this player's own id, stored at login.
        PlayFabClientAPI.GetUserData(request: new GetUserDataRequest() { PlayFabId = PlayFabID, Keys = null },
            resultCallback: result =>
            {
                // The count shown includes every data key, whatever it holds.
                offercount.text = result.Data.Count.ToString();
                // iter counts entries from 1, so each ExamineTrade call can copy its own position
                // before the loop moves on.
                iter = 0;

                foreach (var eachData in result.Data)
                {
                    iter++;
                    Debug.Log("User data entry: " + eachData.Key + " : " + eachData.Value.Value);
                    // ExamineTrade only sends a request; its panels are built later, in the order
                    // the trade status answers arrive.
                    ExamineTrade(eachData.Key, eachData.Value.Value);
                }

                // The inventory is requested after the user data answer, not after the trade
                // status answers.
                GetInventory();
            },
            errorCallback: OnApiCallError);
    }


    /// <summary>
    /// Writes the tutdone statistic; GetUserStatistics treats any nonzero value as tutorial done.
    /// </summary>
    public void UpdatePlayerStatistics(int _tutdone)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Handheld.StartActivityIndicator();
        }

        var request = new UpdatePlayerStatisticsRequest
        {
            Statistics = new List<StatisticUpdate> {
            new StatisticUpdate { StatisticName = "tutdone", Value = _tutdone }
        }
        };

        PlayFabClientAPI.UpdatePlayerStatistics(request, result =>
        {
            Debug.Log("User statistics set");

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Handheld.StopActivityIndicator();
            }
        },
        OnApiCallError);
    }

    /// <summary>
    /// Writes one named statistic; GetUserStatistics uses it to write back the login count.
    /// </summary>
    public void SetUserStatistics(string _statistic, int _value)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Handheld.StartActivityIndicator();
        }
        var request = new UpdatePlayerStatisticsRequest
        {
            Statistics = new List<StatisticUpdate> {
                        new StatisticUpdate { StatisticName = _statistic, Value = _value },
        }
        };

        PlayFabClientAPI.UpdatePlayerStatistics(request, result =>
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Handheld.StopActivityIndicator();
            }
            Debug.Log("Statistics updated: " + _statistic + _value.ToString());
        },
        OnApiCallError);
    }

    /// <summary>
    /// Reads the eleven named statistics and applies them: tutorial flag, login count, bought
    /// value, tutholder time, and the seven seen groups. The seen groups are then decoded into
    /// GameManager.seenPieces.
    /// </summary>
    public void GetUserStatistics()
    {
        var request = new GetPlayerStatisticsRequest
        {
            StatisticNames = new List<string>()
            {
                "tutdone",
                "loggedin",
                "bought",
                "seen1",
                "seen2",
                "seen3",
                "seen4",
                "seen5",
                "seen6",
                "seen7",
                "tutholder"
            }
        };

        PlayFabClientAPI.GetPlayerStatistics(request, result =>
        {
            for (int i = 0; i < result.Statistics.Count; i++)
            {
                // tutorialDone is only ever set to true here, never back to false.
                if (result.Statistics[i].StatisticName.Equals("tutdone") && result.Statistics[i].Value != 0)
                {
                    GameManager.Instance.tutorialDone = true;
                }

                // When loggedin is in the result, it is raised by one and written back. A stored 6
                // becomes 7, so each such read counts as one login.
                if (result.Statistics[i].StatisticName.Equals("loggedin") == true)
                {
                    loggedin = result.Statistics[i].Value;
                    loggedin++;
                    SetUserStatistics("loggedin", loggedin);
                }

                if (result.Statistics[i].StatisticName.Equals("bought") == true)
                {
                    // Kept for GetStuffID.
                    stuffid = result.Statistics[i].Value;
                }

                // The saved time is handed to GameManager before its timer is started.
                if (result.Statistics[i].StatisticName.Equals("tutholder") == true)
                {
                    GameManager.Instance.tutHolderTimeSpent = result.Statistics[i].Value;
                    GameManager.Instance.InvokeTime();
                }

                // A zero group, as SetSeenUserData writes for an empty group, becomes 99.
                if (result.Statistics[i].StatisticName.Equals("seen1"))
                {
                    seen1 = result.Statistics[i].Value;
                    if (seen1 == 0)
                    {
                        seen1 = 99;
                    }
                }

                if (result.Statistics[i].StatisticName.Equals("seen2"))
                {
                    seen2 = result.Statistics[i].Value;
                    if (seen2 == 0)
                    {
                        seen2 = 99;
                    }

                }

                if (result.Statistics[i].StatisticName.Equals("seen3"))
                {
                    seen3 = result.Statistics[i].Value;
                    if (seen3 == 0)
                    {
                        seen3 = 99;
                    }

                }

                if (result.Statistics[i].StatisticName.Equals("seen4"))
                {
                    seen4 = result.Statistics[i].Value;
                    if (seen4 == 0)
                    {
                        seen4 = 99;
                    }

                }

                if (result.Statistics[i].StatisticName.Equals("seen5"))
                {
                    seen5 = result.Statistics[i].Value;
                    if (seen5 == 0)
                    {
                        seen5 = 99;
                    }

                }

                if (result.Statistics[i].StatisticName.Equals("seen6"))
                {
                    seen6 = result.Statistics[i].Value;
                    if (seen6 == 0)
                    {
                        seen6 = 99;
                    }

                }

                if (result.Statistics[i].StatisticName.Equals("seen7"))
                {
                    seen7 = result.Statistics[i].Value;
                    if (seen7 == 0)
                    {
                        seen7 = 99;
                    }
                }
            }

            // For example, seen1 13163320, seen2 34, and seen3 to seen7 stored as zero (so 99)
            // give 13163320349999999999. Its pairs decode to potion, dog, scroll, egg, sign, and
            // each 99 matches no case.
            seenall = seen1.ToString() + seen2.ToString() + seen3.ToString() + seen4.ToString() + seen5.ToString() + seen6.ToString() + seen7.ToString();

            string _currentval = string.Empty;
            // Length - 1 stops before a lone final digit. Pairs stay aligned while every seen
            // value has an even digit count, as stored codes and 99 do.
            for (int i = 0; i < seenall.Length - 1; i += 2)
            {
                _currentval = seenall[i].ToString() + seenall[i + 1].ToString();
                Debug.Log(_currentval);

                // Inverse of the switch in SetSeenUserData; a code added there needs a matching
                // case here.
                switch (_currentval)
                {
                    case "13":
                        GameManager.Instance.seenPieces.Add("potion");
                        break;
                    case "14":
                        GameManager.Instance.seenPieces.Add("kettle");
                        break;
                    case "15":
                        GameManager.Instance.seenPieces.Add("mouse");
                        break;
                    case "16":
                        GameManager.Instance.seenPieces.Add("dog");
                        break;
                    case "17":
                        GameManager.Instance.seenPieces.Add("rabbit");
                        break;
                    case "18":
                        GameManager.Instance.seenPieces.Add("twins");
                        break;
                    case "19":
                        GameManager.Instance.seenPieces.Add("madhatter");
                        break;
                    case "20":
                        GameManager.Instance.seenPieces.Add("egg");
                        break;
                    case "21":
                        GameManager.Instance.seenPieces.Add("caterpillar");
                        break;
                    case "22":
                        GameManager.Instance.seenPieces.Add("unicorn");
                        break;
                    case "23":
                        GameManager.Instance.seenPieces.Add("cat");
                        break;
                    case "24":
                        GameManager.Instance.seenPieces.Add("alicequeen");
                        break;
                    case "25":
                        GameManager.Instance.seenPieces.Add("alice");
                        break;
                    case "33":
                        GameManager.Instance.seenPieces.Add("scroll");
                        break;
                    case "34":
                        GameManager.Instance.seenPieces.Add("sign");
                        break;
                    case "35":
                        GameManager.Instance.seenPieces.Add("turtle");
                        break;
                    case "36":
                        GameManager.Instance.seenPieces.Add("walrus");
                        break;
                    case "37":
                        GameManager.Instance.seenPieces.Add("spider");
                        break;
                    case "38":
                        GameManager.Instance.seenPieces.Add("castle");
                        break;
                    case "39":
                        GameManager.Instance.seenPieces.Add("flammingo");
                        break;
                    case "40":
                        GameManager.Instance.seenPieces.Add("dragon");
                        break;
                    case "41":
                        GameManager.Instance.seenPieces.Add("sword");
                        break;
                    case "42":
                        GameManager.Instance.seenPieces.Add("cake");
                        break;
                    case "43":
                        GameManager.Instance.seenPieces.Add("throne");
                        break;
                    case "44":
                        GameManager.Instance.seenPieces.Add("knight");
                        break;
                    case "45":
                        GameManager.Instance.seenPieces.Add("queen");
                        break;
                }
            }
        },
        OnApiCallError);
    }

    #endregion

    #region TRADE

    /// <summary>
    /// Opens a trade that offers the instance chosen by SetPartToTrade to one friend and asks
    /// nothing back. _friendnum indexes friends as numbered by GetFriendList. SetPartToTrade must
    /// run first; otherwise PartToShareId holds whatever was last set, or empty at start.
    /// </summary>
    public void OfferToTrade(int _friendnum)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Handheld.StartActivityIndicator();
        }
        // Throws ArgumentOutOfRangeException if _friendnum is outside friends.
        PlayerToShareTo = friends[_friendnum];
        var request = new OpenTradeRequest
        {
            AllowedPlayerIds = new List<string>() { PlayerToShareTo },
            OfferedInventoryInstanceIds = new List<string>() { PartToShareId },
            RequestedCatalogItemIds = new List<string>(),
        };
        // On success the trade id and receiver go to SetItemOfferToPlayer, whose callback stops
        // the indicator and rereads the inventory. PartList is cleared here so that this reread
        // rebuilds it from the current inventory.
        PlayFabClientAPI.OpenTrade(request, result =>
        {
            Debug.Log("Trade offer successful." + result.Trade.ToString());
            SetItemOfferToPlayer(result.Trade.TradeId, PlayerToShareTo);
            PartList.Clear();
            sendingPanelParent.SetActive(false);
        }, OnApiCallError);
    }

    /// <summary>
    /// Accepts the given trade, then deletes the user data key named by the trade id so GetUserData
    /// no longer lists it. It then removes the matching panel and rereads the inventory. The key is
    /// removed only after the accept succeeds.
    /// </summary>
    public void AcceptTrade(string trade_id, string player_id, int _tradesnum)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Handheld.StartActivityIndicator();
        }

        Debug.Log("Accepting trade from: " + player_id);
        // OfferingPlayerId must be the id of the player who opened the trade, as held in the user
        // data value.
        PlayFabClientAPI.AcceptTrade(new AcceptTradeRequest { TradeId = trade_id, OfferingPlayerId = player_id }
            , result =>
            {
                PlayFabClientAPI.UpdateUserData(request: new UpdateUserDataRequest() { KeysToRemove = new List<string>() { trade_id } },
                        resultCallback: resultCallback =>
                        {
                            // Stops at the first panel whose trade id matches; if none matches, no
                            // panel is removed.
                            foreach (Transform _panel in tradePanelContent.transform)
                            {
                                if (_panel.GetComponent<PanelNum>().obj_trade_id == trade_id)
                                {
                                    Destroy(_panel.gameObject);
                                    break;
                                }
                            }

                            if (Application.platform == RuntimePlatform.IPhonePlayer)
                            {
                                Handheld.StopActivityIndicator();
                            }
                            Debug.Log("Trade data removed.");
                            GetInventory();
                        },
                        errorCallback: OnApiCallError);
            },
            OnApiCallError);

    }

    /// <summary>
    /// Fetches one trade's status and builds a gift panel for it, showing the icon of the offered
    /// part and passing TradingTexts[1] and TradingTexts[0] to SetStuff.
    /// </summary>
    public void ExamineTrade(string trade_id, string player_id)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Handheld.StartActivityIndicator();
        }

        Debug.Log("Examining trade from: " + player_id);
        // Copies iter now, because the callback runs after GetUserData's loop has moved iter on.
        // Without the copy, every panel would get the final count.
        int _iter = iter;
        PlayFabClientAPI.GetTradeStatus(new GetTradeStatusRequest { TradeId = trade_id, OfferingPlayerId = player_id }
            , result =>
            {
                // Only the first offered catalogue item is shown or used.
                Debug.Log(player_id + " is giving us stuff.  --- catalogue id: " + result.Trade.OfferedCatalogItemIds[0]);

                GameObject _holder = Instantiate(tradePanelPrefab);
                _holder.transform.Rotate(new Vector3(0, 0, 90.0f));
                // The number in the label is the panel count when the answer arrives, so it
                // follows arrival order.
                _holder.transform.GetComponent<PanelNum>().SetStuff("Your amazing friend Nr." + tradePanelContent.transform.childCount, TradingTexts[1], TradingTexts[0],
                  _iter, result.Trade.TradeId, result.Trade.OfferingPlayerId);
                // The offered item id must be one of the 36 keys built in Awake; the dictionary
                // indexer throws KeyNotFoundException for any other id.
                _holder.GetComponent<PanelNum>().giftIcon.sprite = allPartIcons[result.Trade.OfferedCatalogItemIds[0]];
                _holder.transform.SetParent(tradePanelContent.transform);
            },
            OnApiCallError);
    }


    /// <summary>
    /// Reads this player's open trades, records each one in openTradeIds, and cancels those opened
    /// more than four whole days ago.
    /// </summary>
    public void GetOpenTrades()
    {
        PlayFabClientAPI.GetPlayerTrades(request: new GetPlayerTradesRequest { StatusFilter = TradeStatus.Open },
            resultCallback: result =>
            {
                Debug.Log("Open trade results: ");
                for (int i = 0; i < result.OpenedTrades.Count; i++)
                {
                    // Entries are display text with the open time appended, not bare trade ids.
                    openTradeIds.Add(result.OpenedTrades[i].TradeId + " at: " + result.OpenedTrades[i].OpenedAt);
                    // Days counts whole days only. A trade open 4 days 23 hours gives 4 and stays
                    // open; one open 5 days gives 5 and is cancelled.
                    int _diff = (System.DateTime.UtcNow - result.OpenedTrades[i].OpenedAt.Value).Days;

                    //Cancel trades that are older than 4 days
                    if (_diff > 4)
                    {
                        // Each cancel is a separate request, and each success rereads the
                        // inventory.
                        CancelTrades(result.OpenedTrades[i].TradeId);
                    }
                }
            },
            errorCallback: OnApiCallError);
    }

    /// <summary>
    /// Cancels one trade and rereads the inventory on success.
    /// </summary>
    public void CancelTrades(string trade_id)
    {
        PlayFabClientAPI.CancelTrade(request: new CancelTradeRequest { TradeId = trade_id },
            resultCallback: result =>
            {
                Debug.Log("Trade cancelled." + result.Trade.TradeId);

                GetInventory();
            },
            errorCallback: OnApiCallError);
    }

    /// <summary>
    /// Throws KeyNotFoundException unless an inventory read has found the part since PartList was
    /// last cleared.
    /// </summary>
    public void SetPartToTrade(string _partid)
    {
        PartToAskId = _partid;
        PartToShareId = PartList[_partid];
    }

    // Set PlayFabId and TradeId as metadata on trade so players can keep track of whose trade we add the item to
    public void SetItemOfferToPlayer(string _tradeid, string _targetid)
    {
        // The cloud script receives tradeid and targetid together as one dictionary parameter.
        var request = new ExecuteCloudScriptRequest
        {
            FunctionName = "SentItem",
            FunctionParameter = new Dictionary<string, string>{
                { "tradeid", _tradeid},
                {"targetid", _targetid}
            }
        };

        // Ends the indicator started in OfferToTrade and refreshes the inventory. The two trailing
        // nulls leave custom data and extra headers unset.
        PlayFabClientAPI.ExecuteCloudScript(request, resultCallback =>
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Handheld.StopActivityIndicator();
            }
            Debug.Log("We sent to " + _targetid + ". With trade ID: " + _tradeid);
            GetInventory();

        }, OnApiCallError, null, null);
    }
    #endregion

    #region VIRTUAL_CURRENCIES_ITEMS

    /// <summary>
    /// Buys PrizeWheel1 for a price of 1 in ST.
    /// </summary>
    public void TryToSpin()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Handheld.StartActivityIndicator();
        }
        Debug.Log("Attempting to spin...");

        PurchaseItemRequest request = new PurchaseItemRequest
        {
            ItemId = "PrizeWheel1",
            VirtualCurrency = "ST",
            Price = 1
        };
        PlayFabClientAPI.PurchaseItem(request, result =>
        {
            // The notification and the wheel press happen only after the server confirms the
            // purchase.
            GameManager.Instance.SetWheelNotification();
            Wheel.Instance.WheelButtonPress();

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Handheld.StopActivityIndicator();
            }
        }, OnApiCallError);
    }


    /// <summary>
    /// Runs the AddBalloons cloud script with the amount as its parameter. The callback rereads the
    /// inventory, so the new balance is shown.
    /// </summary>
    public void AddBalloons(int _amount)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Handheld.StartActivityIndicator();
        }

        var request = new ExecuteCloudScriptRequest
        {
            FunctionName = "AddBalloons",
            FunctionParameter = _amount
        };
        PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptCallback, OnApiCallError, null, null);
    }

    /// <summary>
    /// Ends the indicator and rereads the inventory, which sets handsLeft and the shown balance
    /// from the server's BA value.
    /// </summary>
    private void CloudScriptCallback(ExecuteCloudScriptResult result)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Handheld.StopActivityIndicator();
        }
        GetInventory();
    }

    /// <summary>
    /// Takes 1 from BA on the server; the success handler shows the new server balance.
    /// </summary>
    public void PayOneBalloon()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Handheld.StartActivityIndicator();
        }

        PlayFabClientAPI.SubtractUserVirtualCurrency(
         new SubtractUserVirtualCurrencyRequest
         {
             VirtualCurrency = "BA",
             Amount = 1,
         },
         PayOneBalloonSuccessful,
         OnApiCallError
        );
    }

    /// <summary>
    /// The text shows the balance returned by the server, while handsLeft is decremented locally.
    /// The next inventory read sets handsLeft from BA again.
    /// </summary>
    private void PayOneBalloonSuccessful(ModifyUserVirtualCurrencyResult result)
    {
        GameManager.Instance.GodHands.text = result.Balance.ToString();
        GameManager.Instance.handsLeft--;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Handheld.StopActivityIndicator();
        }
    }

    /// <summary>
    /// Formats a PlayFab error the same way as OnApiCallError, but without the leading text and
    /// without stopping the indicator.
    /// </summary>
    void OnBalloonFail(PlayFabError err)
    {
        var httpCode = String.Format("HTTP:{0}", err.HttpCode);
        var error = String.Format("ERROR:{0} -- {1}", err.Error.ToString(), err.ErrorMessage);
        var details = String.Empty;

        if (err.ErrorDetails != null)
        {
            foreach (var pair in err.ErrorDetails)
            {
                details += String.Format("{0} \n", pair.ToString());
            }
        }

        Debug.LogError(String.Format("{0}\n {1}\n {2}\n", httpCode, error, details));
    }

    /// <summary>
    /// Buys Chest1 at a price of 0 in CT.
    /// </summary>
    public void TryOpenChest()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Handheld.StartActivityIndicator();
        }
        PurchaseItemRequest request = new PurchaseItemRequest
        {
            ItemId = "Chest1",
            VirtualCurrency = "CT",
            Price = 0
        };
        PlayFabClientAPI.PurchaseItem(request, TryToOpenChestCallback, OnApiCallError);
    }

    /// <summary>
    /// Uses result.Items[1], the second item the purchase returned, as the part won. The result
    /// needs at least two items, or this throws ArgumentOutOfRangeException.
    /// </summary>
    private void TryToOpenChestCallback(PurchaseItemResult result)
    {
        FigurePartHelper.Instance.SetActualPart(result.Items[1].ItemId);
        // The helper's image is shown only when SetActualPart left rewardNum nonzero.
        if (FigurePartHelper.Instance.rewardNum != 0)
        {
            FigurePartHelper.Instance.gameObject.GetComponent<Image>().enabled = true;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Handheld.StopActivityIndicator();
        }

        // Rereads the inventory so the won part appears in the collection counts.
        GetInventory();
    }

    /// <summary>
    /// Inventory refreshes in this class go through here. The indicator started here is stopped
    /// half a second after the callback, in InvCallBackExecute, or by OnApiCallError.
    /// </summary>
    private void GetInventory()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Handheld.StartActivityIndicator();
        }

        Debug.Log("Getting the player inventory...");
        GetUserInventoryRequest request = new GetUserInventoryRequest();
        PlayFabClientAPI.GetUserInventory(request, GetInventoryCallback, OnApiCallError);
    }

    /// <summary>
    /// Applies the inventory: ST decides the wheel button, BA sets handsLeft, and each part item is
    /// counted into CollectionBox's FigureParts.
    /// </summary>
    private void GetInventoryCallback(GetUserInventoryResult result)
    {
        int _count;

        // TryGetValue leaves 0 when ST is absent, which takes the else branch and disables the
        // button.
        result.VirtualCurrency.TryGetValue("ST", out _count);

        // With some ST but the tutorial not done, the button keeps its current state.
        if (_count > 0)
        {
            if (GameManager.Instance.tutorialDone == true)
            {
                Debug.Log("wheel ticket found");
                secretBut.interactable = true;
            }
        }
        else
        {
            secretBut.interactable = false;
        }

        int _balloons;
        result.VirtualCurrency.TryGetValue("BA", out _balloons);
        // When BA is absent, TryGetValue leaves 0.
        GameManager.Instance.handsLeft = _balloons;

        // Counts are zeroed first, so a part that has left the inventory shows 0 instead of its
        // old count.
        foreach (FigurePart _part in CollectionBox.Instance.FigureParts)
        {
            _part.parts1Amount = _part.parts2Amount = _part.parts3Amount = 0;
        }

        // Each inventory entry is one item instance, and counts rise by one per instance.
        // FigureParts indices: scroll 0, tea 1, sign 2, mouse 3, turtle 4, dog 5, walrus 6, rabbit
        // 7, spider 8, twins 9, castle 10, hatter 11.
        for (int i = 0; i < result.Inventory.Count; i++)
        {
            //ref parts
            if (result.Inventory[i].ItemId == "scroll_part_1")
            {
                // Only the first instance met for each item id is kept. A key left from an earlier
                // read keeps its old instance id until OfferToTrade clears PartList.
                if (!PartList.ContainsKey("scroll_part_1"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                // mtpart accumulates across the loop, and the amount is reassigned on every match,
                // so after the loop it holds the total. For example, two scroll_part_1 instances
                // set the amount to 1 and then 2.
                mtpart.scrollparts1++;
                CollectionBox.Instance.FigureParts[0].parts1Amount = mtpart.scrollparts1;
            }

            if (result.Inventory[i].ItemId == "scroll_part_2")
            {
                if (!PartList.ContainsKey("scroll_part_2"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.scrollparts2++;
                CollectionBox.Instance.FigureParts[0].parts2Amount = mtpart.scrollparts2;
            }

            if (result.Inventory[i].ItemId == "scroll_part_3")
            {
                if (!PartList.ContainsKey("scroll_part_3"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.scrollparts3++;
                CollectionBox.Instance.FigureParts[0].parts3Amount = mtpart.scrollparts3;
            }

            if (result.Inventory[i].ItemId == "sign_part_1")
            {
                if (!PartList.ContainsKey("sign_part_1"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.signparts1++;
                // Sign parts go to index 2 and tea parts to index 1, which differs from the order
                // of the blocks in this loop.
                CollectionBox.Instance.FigureParts[2].parts1Amount = mtpart.signparts1;
            }

            if (result.Inventory[i].ItemId == "sign_part_2")
            {
                if (!PartList.ContainsKey("sign_part_2"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.signparts2++;
                CollectionBox.Instance.FigureParts[2].parts2Amount = mtpart.signparts2;
            }

            if (result.Inventory[i].ItemId == "sign_part_3")
            {
                if (!PartList.ContainsKey("sign_part_3"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.signparts3++;
                CollectionBox.Instance.FigureParts[2].parts3Amount = mtpart.signparts3;
            }

            if (result.Inventory[i].ItemId == "tea_part_1")
            {
                if (!PartList.ContainsKey("tea_part_1"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.teaparts1++;
                CollectionBox.Instance.FigureParts[1].parts1Amount = mtpart.teaparts1;
            }

            if (result.Inventory[i].ItemId == "tea_part_2")
            {
                if (!PartList.ContainsKey("tea_part_2"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.teaparts2++;
                CollectionBox.Instance.FigureParts[1].parts2Amount = mtpart.teaparts2;
            }

            if (result.Inventory[i].ItemId == "tea_part_3")
            {
                if (!PartList.ContainsKey("tea_part_3"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.teaparts3++;
                CollectionBox.Instance.FigureParts[1].parts3Amount = mtpart.teaparts3;
            }

            if (result.Inventory[i].ItemId == "mouse_part_1")
            {
                if (!PartList.ContainsKey("mouse_part_1"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.mouseparts1++;
                CollectionBox.Instance.FigureParts[3].parts1Amount = mtpart.mouseparts1;
            }

            if (result.Inventory[i].ItemId == "mouse_part_2")
            {
                if (!PartList.ContainsKey("mouse_part_2"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.mouseparts2++;
                CollectionBox.Instance.FigureParts[3].parts2Amount = mtpart.mouseparts2;
            }

            if (result.Inventory[i].ItemId == "mouse_part_3")
            {
                if (!PartList.ContainsKey("mouse_part_3"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.mouseparts3++;
                CollectionBox.Instance.FigureParts[3].parts3Amount = mtpart.mouseparts3;
            }

            if (result.Inventory[i].ItemId == "dog_part_1")
            {
                if (!PartList.ContainsKey("dog_part_1"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.dogparts1++;
                // Dog parts use index 5 and turtle parts index 4.
                CollectionBox.Instance.FigureParts[5].parts1Amount = mtpart.dogparts1;
            }

            if (result.Inventory[i].ItemId == "dog_part_2")
            {
                if (!PartList.ContainsKey("dog_part_2"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.dogparts2++;
                CollectionBox.Instance.FigureParts[5].parts2Amount = mtpart.dogparts2;
            }

            if (result.Inventory[i].ItemId == "dog_part_3")
            {
                if (!PartList.ContainsKey("dog_part_3"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.dogparts3++;
                CollectionBox.Instance.FigureParts[5].parts3Amount = mtpart.dogparts3;
            }

            if (result.Inventory[i].ItemId == "turtle_part_1")
            {
                if (!PartList.ContainsKey("turtle_part_1"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.turtleparts1++;
                CollectionBox.Instance.FigureParts[4].parts1Amount = mtpart.turtleparts1;
            }

            if (result.Inventory[i].ItemId == "turtle_part_2")
            {
                if (!PartList.ContainsKey("turtle_part_2"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.turtleparts2++;
                CollectionBox.Instance.FigureParts[4].parts2Amount = mtpart.turtleparts2;
            }

            if (result.Inventory[i].ItemId == "turtle_part_3")
            {
                if (!PartList.ContainsKey("turtle_part_3"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.turtleparts3++;
                CollectionBox.Instance.FigureParts[4].parts3Amount = mtpart.turtleparts3;
            }

            if (result.Inventory[i].ItemId == "walrus_part_1")
            {
                if (!PartList.ContainsKey("walrus_part_1"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.walrusparts1++;
                CollectionBox.Instance.FigureParts[6].parts1Amount = mtpart.walrusparts1;
            }

            if (result.Inventory[i].ItemId == "walrus_part_2")
            {
                if (!PartList.ContainsKey("walrus_part_2"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.walrusparts2++;
                CollectionBox.Instance.FigureParts[6].parts2Amount = mtpart.walrusparts2;
            }

            if (result.Inventory[i].ItemId == "walrus_part_3")
            {
                if (!PartList.ContainsKey("walrus_part_3"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.walrusparts3++;
                CollectionBox.Instance.FigureParts[6].parts3Amount = mtpart.walrusparts3;
            }

            if (result.Inventory[i].ItemId == "rabbit_part_1")
            {
                if (!PartList.ContainsKey("rabbit_part_1"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.rabbitparts1++;
                CollectionBox.Instance.FigureParts[7].parts1Amount = mtpart.rabbitparts1;
            }

            if (result.Inventory[i].ItemId == "rabbit_part_2")
            {
                if (!PartList.ContainsKey("rabbit_part_2"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.rabbitparts2++;
                CollectionBox.Instance.FigureParts[7].parts2Amount = mtpart.rabbitparts2;
            }

            if (result.Inventory[i].ItemId == "rabbit_part_3")
            {
                if (!PartList.ContainsKey("rabbit_part_3"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.rabbitparts3++;
                CollectionBox.Instance.FigureParts[7].parts3Amount = mtpart.rabbitparts3;
            }

            if (result.Inventory[i].ItemId == "spider_part_1")
            {
                if (!PartList.ContainsKey("spider_part_1"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.spiderparts1++;
                CollectionBox.Instance.FigureParts[8].parts1Amount = mtpart.spiderparts1;
            }

            if (result.Inventory[i].ItemId == "spider_part_2")
            {
                if (!PartList.ContainsKey("spider_part_2"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.spiderparts2++;
                CollectionBox.Instance.FigureParts[8].parts2Amount = mtpart.spiderparts2;
            }

            if (result.Inventory[i].ItemId == "spider_part_3")
            {
                if (!PartList.ContainsKey("spider_part_3"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.spiderparts3++;
                CollectionBox.Instance.FigureParts[8].parts3Amount = mtpart.spiderparts3;
            }

            if (result.Inventory[i].ItemId == "twins_part_1")
            {
                if (!PartList.ContainsKey("twins_part_1"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.twinsparts1++;
                CollectionBox.Instance.FigureParts[9].parts1Amount = mtpart.twinsparts1;
            }

            if (result.Inventory[i].ItemId == "twins_part_2")
            {
                if (!PartList.ContainsKey("twins_part_2"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.twinsparts2++;
                CollectionBox.Instance.FigureParts[9].parts2Amount = mtpart.twinsparts2;
            }

            if (result.Inventory[i].ItemId == "twins_part_3")
            {
                if (!PartList.ContainsKey("twins_part_3"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.twinsparts3++;
                CollectionBox.Instance.FigureParts[9].parts3Amount = mtpart.twinsparts3;
            }

            if (result.Inventory[i].ItemId == "castle_part_1")
            {
                if (!PartList.ContainsKey("castle_part_1"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.castleparts1++;
                CollectionBox.Instance.FigureParts[10].parts1Amount = mtpart.castleparts1;
            }

            if (result.Inventory[i].ItemId == "castle_part_2")
            {
                if (!PartList.ContainsKey("castle_part_2"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.castleparts2++;
                CollectionBox.Instance.FigureParts[10].parts2Amount = mtpart.castleparts2;
            }

            if (result.Inventory[i].ItemId == "castle_part_3")
            {
                if (!PartList.ContainsKey("castle_part_3"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.castleparts3++;
                CollectionBox.Instance.FigureParts[10].parts3Amount = mtpart.castleparts3;
            }

            if (result.Inventory[i].ItemId == "hatter_part_1")
            {
                if (!PartList.ContainsKey("hatter_part_1"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.hatterparts1++;
                CollectionBox.Instance.FigureParts[11].parts1Amount = mtpart.hatterparts1;
            }

            if (result.Inventory[i].ItemId == "hatter_part_2")
            {
                if (!PartList.ContainsKey("hatter_part_2"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.hatterparts2++;
                CollectionBox.Instance.FigureParts[11].parts2Amount = mtpart.hatterparts2;
            }

            if (result.Inventory[i].ItemId == "hatter_part_3")
            {
                if (!PartList.ContainsKey("hatter_part_3"))
                {
                    PartList.Add(result.Inventory[i].ItemId, result.Inventory[i].ItemInstanceId);
                }

                mtpart.hatterparts3++;
                CollectionBox.Instance.FigureParts[11].parts3Amount = mtpart.hatterparts3;
            }
        }

        // nulla tempPartti
        mtpart = new TempPart();

        // The collection is redrawn only after every count has been set.
        CollectionBox.Instance.UpdateTheCollection();

        // The shown balance is set half a second later, in InvCallBackExecute.
        StartCoroutine(InvCallBackExecute(_balloons));
    }

    /// <summary>
    /// Waits 0.5 seconds of scaled time, so a zero timeScale delays it until time runs again. It
    /// then shows the balance and ends the indicator started by GetInventory.
    /// </summary>
    private IEnumerator InvCallBackExecute(int _ba)
    {
        yield return new WaitForSeconds(0.5f);
        GameManager.Instance.GodHands.text = _ba.ToString();
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Handheld.StopActivityIndicator();
        }
    }
    #endregion

    /// <summary>
    /// Writes how much tutholder time is spent, but only while logged in; GetUserStatistics reads
    /// it back into GameManager at the next login.
    /// </summary>
    public void UpdateTutHolderSlotSpent(int _spent)
    {
        if (PlayFabClientAPI.IsClientLoggedIn() == true)
        {
            var request = new UpdatePlayerStatisticsRequest
            {
                Statistics = new List<StatisticUpdate> {
                        new StatisticUpdate { StatisticName = "tutholder", Value = _spent }
                    }
            };

            PlayFabClientAPI.UpdatePlayerStatistics(request, result =>
            {
                //nothing to do
            },
            OnApiCallError);
        }
    }

    /// <summary>
    /// Writes the bought statistic, which GetUserStatistics later reads into stuffid.
    /// </summary>
    public void Stuffing(int _one)
    {
        var request = new UpdatePlayerStatisticsRequest
        {
            Statistics = new List<StatisticUpdate> {
                new StatisticUpdate { StatisticName = "bought", Value = _one },
            }
        };

        PlayFabClientAPI.UpdatePlayerStatistics(request, result =>
        {
            //nothing to do
        },
        OnApiCallError);
    }

    /// <summary>
    /// Error callback for most requests in this class. It logs the HTTP status, the error code and
    /// message, and any detail entries, then stops the iOS activity indicator so a failed request
    /// does not leave it running.
    /// </summary>
    private void OnApiCallError(PlayFabError err)
    {
        var httpCode = String.Format("HTTP:{0}", err.HttpCode);
        var error = String.Format("ERROR:{0} -- {1}", err.Error.ToString(), err.ErrorMessage);
        var details = String.Empty;

        // ErrorDetails can be null; when present, each pair is written on its own line.
        if (err.ErrorDetails != null)
        {
            foreach (var pair in err.ErrorDetails)
            {
                details += String.Format("{0} \n", pair.ToString());
            }
        }

        Debug.LogError(String.Format("Playfab ran into a snag: {0}\n {1}\n {2}\n", httpCode, error, details));

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Handheld.StopActivityIndicator();
        }
    }
}

// Part counts while the inventory is read
public struct TempPart
{
    /// <summary>
    /// Value type: new TempPart() sets every counter to zero, which is how GetInventoryCallback
    /// resets mtpart after counting. The three counters per figure hold part 1, 2 and 3.
    /// </summary>
    public int scrollparts1, scrollparts2, scrollparts3;
    public int signparts1, signparts2, signparts3;
    public int teaparts1, teaparts2, teaparts3;
    public int mouseparts1, mouseparts2, mouseparts3;
    public int dogparts1, dogparts2, dogparts3;
    public int turtleparts1, turtleparts2, turtleparts3;
    public int walrusparts1, walrusparts2, walrusparts3;
    public int rabbitparts1, rabbitparts2, rabbitparts3;
    public int spiderparts1, spiderparts2, spiderparts3;
    public int twinsparts1, twinsparts2, twinsparts3;
    public int castleparts1, castleparts2, castleparts3;
    public int hatterparts1, hatterparts2, hatterparts3;
}
