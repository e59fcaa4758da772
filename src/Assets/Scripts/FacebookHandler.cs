using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class FacebookHandler : MonoBehaviour
{
    public static FacebookHandler Instance;

    // Text of the trophy panel's share button
    [SerializeField] private string m_shareButtonText = "Share";
    [SerializeField] private string m_shareUrl = "https://example.com/";

    private string m_name = string.Empty;
    private int m_figShareID;

    private void Awake()
    {
        Instance = this;
    }

    // _ret 1: a returning player logs in with Facebook, otherwise Facebook is linked to the account played now
    public void FBLogin(int _ret)
    {
        FB.LogInWithReadPermissions(new List<string>() { "public_profile", "user_friends" }, result =>
        {
            if (result.Error != null || result.AccessToken == null)
            {
                Debug.LogError("Facebook login failed: " + result.Error);
                return;
            }

            // m_name is set only when this answer comes, and keeps its previous value on error.
            // The PlayFab call below does not wait for it.
            FB.API("me?fields=name", HttpMethod.GET, graph =>
            {
                if (graph.Error == null)
                {
                    m_name = graph.ResultDictionary["name"].ToString();
                }
            });

            if (_ret == 1)
            {
                PlayFabHandler.Instance.AutoAuthenticateWithFB(result.AccessToken.TokenString);
            }
            else
            {
                PlayFabHandler.Instance.LinkFacebookAccount(result.AccessToken.TokenString);
            }
        });
    }

    public string GetName()
    {
        return m_name;
    }

    /// <summary>
    /// The reward after a share goes to this id; it stays 0 until set.
    /// </summary>
    public void SetFigShareID(int _id)
    {
        m_figShareID = _id;
    }

    /// <summary>
    /// Hides the thank-you text that a successful share shows.
    /// </summary>
    public void SetScreenToShare()
    {
        AchievementController.Instance.sharetext.SetActive(false);
        AchievementController.Instance.shareButText.text = m_shareButtonText;
    }

    // The trophy panel's share button
    public void ShareButtonHandler()
    {
        GameManager.Instance.ButtonSound();
        if (AchievementController.Instance.GetShare())
        {
            FB.ShareLink(new Uri(m_shareUrl), "", "", null, result =>
            {
                if (result.Error == null && !result.Cancelled)
                {
                    AchievementController.Instance.sharetext.SetActive(true);
                    AchievementController.Instance.RewardForShare(m_figShareID);
                }
            });
        }
        else
        {
            AchievementController.Instance.trophypanel.SetActive(false);
        }
    }
}
