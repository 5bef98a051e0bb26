/*
 * Turns one server social-feed message into a list item. Init takes the message's type id, fetches
 * that type's text template from DBManager and fills it with the message parameters. It then
 * resizes the content background, the button position and the outer background to fit the rendered
 * text. The Callback setter wires the item's click handler, and ID, MsgTypeId and Content keep
 * what Init read so a handler can tell which message was clicked.
 */
using UnityEngine;

/// <summary>
/// 微博消息
/// </summary>
class Item_Weibo : MonoBehaviour
{
    public UILabel contentLabel;            //消息内容
    public Transform contentBgTf;           //消息内容背景
    public Transform bgTf;                  //背景
    public Transform buttonTf;              //按钮
    //初始化
    public void Init(User_GetSNSMessage.nest_data data)
    {
        MsgTypeId = data.msgId;
        ID = data.id;
        mc_sns_message snsMsg = DBManager.Instance().GetSNSMsgById(MsgTypeId);
        // Only the six listed type ids set Content; for any other id Content keeps its previous
        // value, which is null on a fresh item.
        switch (MsgTypeId)
        {
            case (int)WeiboMsgType.招募获得金卡:
                Content = string.Format(snsMsg.content, data.parameters);
                break;
            case (int)WeiboMsgType.战斗全部消灭:
                Content = string.Format(snsMsg.content, data.parameters);
                break;
            case (int)WeiboMsgType.战斗首次打败BOSS:
                Content = string.Format(snsMsg.content, data.parameters);
                break;
            case (int)WeiboMsgType.战斗首次击杀Epic级:
                Content = string.Format(snsMsg.content, data.parameters);
                break;
            case (int)WeiboMsgType.战斗获得Epic碎片:
                Content = string.Format(snsMsg.content, data.parameters);
                break;
            case (int)WeiboMsgType.战斗获得Epic武器或装备:
                Content = string.Format(snsMsg.content, data.parameters);
                break;
        }
        contentLabel.text = Content;
        // The layout is derived from the rendered label height. For example, a height of 60 gives
        // a content background of 90, puts the button at y -120 and makes the outer background
        // 175.
        int height = Mathf.RoundToInt(contentLabel.relativeSize.y * contentLabel.gameObject.transform.localScale.y);
        Vector3 scale = contentBgTf.localScale;
        scale.y = height + 30;
        contentBgTf.localScale = scale;
        Vector3 pos = buttonTf.localPosition;
        pos.y = -(scale.y + 20f + 10);
        buttonTf.localPosition = pos;
        scale = contentBgTf.localScale;
        scale.y += 85;
        Vector3 scale1 = bgTf.localScale;
        scale1.y = scale.y;
        bgTf.localScale = scale1;
        NGUITools.SetActive(gameObject, true);
        NGUIToolsExt.AddWidgetCollider(gameObject);
    }
    public UIEventListener.VoidDelegate Callback
    {
        set { UIEventListener.Get(gameObject).onClick = value; }
    }
    //消息ID
    public int ID { get; private set; }
    public int MsgTypeId { get; private set; }
    public string Content { get; private set; }
}
