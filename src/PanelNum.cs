/*
 * Backs one friend or trade row in the UI. SetStuff fills the row's texts and stores the trade id,
 * sender and trade count, and SetFriendNum stores a friend index. The two button handlers forward
 * those stored values to PlayFabHandler.Instance, so a row must be filled before its buttons are
 * pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelNum : MonoBehaviour
{
    public int FriendNum;
    public int tradesNumber;
    public GameObject sharebutref;
    public UnityEngine.UI.Text buttonTxt;
    public UnityEngine.UI.Text descr;
    public UnityEngine.UI.Image giftIcon;
    public UnityEngine.UI.Text playerName;
    public Sprite ask;
    public Sprite send;
    public Image playerFace;
    public string obj_trade_id;
    public string fromWho;

    public void SetFriendNum(int _num)
    {
        FriendNum = _num;
    }

    public void SetStuff(string _name, string _buttext, string _descr, int _iter, string _tradeid, string _from)
    {
        playerName.text = _name;
        buttonTxt.text = _buttext;
        descr.text = _descr;
        tradesNumber = _iter;
        obj_trade_id = _tradeid;
        fromWho = _from;
    }

    public void ReceiveItemButtonPress()
    {
        // Sends the values stored by the most recent SetStuff call.
        PlayFabHandler.Instance.AcceptTrade(obj_trade_id, fromWho, tradesNumber);
    }

    public void SendButtonPress()
    {
        PlayFabHandler.Instance.OfferToTrade(FriendNum);
    }
}
