/*
 * Fills one mailbox entry from a MailInfo and lays it out by mail type. Friend invitations get
 * refuse and accept buttons, user mail gets a reply button, and system mail builds a row of reward
 * items from its attachment. The buttons are wired to four static callbacks shared by every Mail;
 * Init copies their current values into the click listeners, so they must be set before Init.
 * Backgrounds are sized from measured text or widget bounds after the content is placed. Any other
 * type only logs an error, but the read state, sender name and icon are still set.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 邮件
/// </summary>
class Mail : MonoBehaviour
{
    public MailInfo mailInfo;
    public Transform sysIconTf;             //系统头像
    public Transform userIconTf;//玩家头像
    public Transform bgTf;//背景
    public Transform button1Tf;//按钮1
    public Transform button2Tf;//按钮2
    //名字
    public SysFontControl nameSysFontControl;
    //内容
    public SysFontControl contentSysFontControl;
    //时间
    public UILabel timeLabel;
    //内容背景
    public Transform contentBgTf;
    //奖励
    public Transform table1Tf;
    //奖励
    public Transform table2Tf;
    //等级
    public UILabel levelLabel;
    //初始化
    public void Init(MailInfo info)
    {
        mailInfo = info;
        if (mailInfo.Type == (int)MailType.USER_INVITE_MAIL)//好友邀请
        {
            // System senders show the system portrait and hide the player one; the hidden portrait
            // is scaled almost to zero rather than deactivated.
            if (IDUtil.IsSystemUserId(mailInfo.SenderId))
            {
                sysIconTf.localScale = Vector3.one;
                userIconTf.localScale = UIInfo.closeToZero;
            }
            else
            {
                sysIconTf.localScale = UIInfo.closeToZero;
                userIconTf.localScale = Vector3.one;
            }
            levelLabel.text = string.Format("Lv.{0}", info.Level);
            contentSysFontControl.text = Localization.instance.Get("m_ReqTobeYourFriend");

            UIEventListener.Get(button1Tf.gameObject).onClick = RefuseInvitationCallback;
            UIEventListener.Get(button2Tf.gameObject).onClick = AcceptInvitationCallback;
        }
        else if (mailInfo.Type == (int)MailType.USER_MAIL)//系统文本
        {
            levelLabel.text = string.Format("Lv.{0}", info.Level);
            contentSysFontControl.text = mailInfo.Content;//内容

            timeLabel.text = UIUtil.CalTimePast(mailInfo.SendTime);//时间
            NGUITools.SetActive(gameObject, true);//显示

            //背景
            Vector3 scale = contentBgTf.localScale;
            // The content background is the text height plus 27, e.g. 40 gives 67; the outer
            // background then follows the bounds of all widgets under this mail plus 20.
            scale.y = contentSysFontControl.textHeight + 27;
            contentBgTf.localScale = scale;
            //背景
            Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(transform);
            scale = bgTf.localScale;
            scale.y = bound.size.y + 20;
            bgTf.localScale = scale;

            UIEventListener.Get(button1Tf.gameObject).onClick = ReplyCallback;
            NGUIToolsExt.AddWidgetCollider(gameObject);
        }
        else if (mailInfo.Type == (int)MailType.SYSTEM_MAIL)//附件
        {
            timeLabel.text = UIUtil.CalTimePast(mailInfo.SendTime);//时间
            UIEventListener.Get(button1Tf.gameObject).onClick = ReceiveRewardCallback;
            Mail_Get.nest_data.nest_ext attachment = mailInfo.Attachment;
            contentSysFontControl.text = mailInfo.Content;
            
            //奖励物品下排
            UITable table1 = table1Tf.GetComponent<UITable>();
            //奖励物品上排
            UITable table2 = table2Tf.GetComponent<UITable>();
            // Each reward becomes one DropItem; currency fields are added only when non-zero.
            List<DropItem> items = new List<DropItem>();
            //钻石
            if (attachment.giftCash != 0)
            {
                items.Add(new DropItem(DropType.CRYSTAL, attachment.giftCash, 0));
            }
            //活力
            if (attachment.energy != 0)
            {
                items.Add(new DropItem(DropType.ENERGY, attachment.energy, 0));
            }
            //黄金
            if (attachment.gold != 0)
            {
                items.Add(new DropItem(DropType.GOLD, attachment.gold, 0));
            }
            //声望
            if (attachment.reputation != 0)
            {
                items.Add(new DropItem(DropType.REPUTATION, attachment.reputation, 0));
            }
            //卡片
            if (attachment.cards.Length != 0)
            {
                for (int i = 0; i < attachment.cards.Length; i++)
                {
                    // Card ids are classed by leading digits. 612345 / 100000 is 6, so it is a
                    // fragment kept as one entry with its count; 71234 / 10000 is 7, so it is a
                    // property item handled the same way; anything else is a card.
                    if (attachment.cards[i].cardId / 100000 == 6)//碎片
                    {
                        items.Add(new DropItem(DropType.CARD_FRAGMENT, attachment.cards[i].cardId, attachment.cards[i].number));
                    }
                    else if (attachment.cards[i].cardId / 10000 == 7)
                    {
                        items.Add(new DropItem(DropType.PROPERTY_ITEM, attachment.cards[i].cardId, attachment.cards[i].number));
                    }
                    else//卡片
                    {
                        // Whole cards are expanded into one entry per copy, so a count of 3 shows
                        // three icons, each carrying the card level.
                        for (int j = 0; j < attachment.cards[i].number; j++)
                        {
                            items.Add(new DropItem(DropItem.GetCardDropType(attachment.cards[i].cardId), attachment.cards[i].cardId, attachment.cards[i].level));
                        }
                    }
                }
            }

            foreach (DropItem item in items)
            {
                GameObject go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Item_Attachment);
                // Every reward goes into table2Tf; table1Tf is only repositioned and measured.
                go.transform.parent = table2Tf;
                go.GetComponent<RewardControl>().Init(item);
            }
            // The mail is shown and both tables are repositioned before bounds are measured, so
            // the background sizes follow the laid-out rewards.
            NGUITools.SetActive(gameObject, true);//显示

            table2.ForceReposition();
            table1.ForceReposition();

            //背景
            Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(transform);
            Vector3 scale = bgTf.localScale;
            scale.y = bound.size.y + 20;
            bgTf.localScale = scale;
            //奖励背景
            bound = NGUIMath.CalculateRelativeWidgetBounds(table1Tf);
            scale = contentBgTf.localScale;
            scale.y = bound.size.y + 17;
            contentBgTf.localScale = scale;
            NGUIToolsExt.AddWidgetCollider(gameObject);
        }
        else
        {
            Debug.LogError("error");
        }
        isNew = info.IsNew;//是否已读
        nameSysFontControl.text = mailInfo.SenderName;//发送者名字
        //头像
        if (mailInfo.Type != (int)MailType.SYSTEM_MAIL)//附件
        {
            Transform t = transform.FindChild("Icon").FindChild("Sprite1");
            UISprite sp = t.GetComponent<UISprite>();
            UIAtlasManager.Instance().SetIconSprite(sp, mailInfo.SenderIcon);
        }
    }

    /// <summary>
    /// Static and write-only from outside: one handler serves all mails and is read once per Init,
    /// so changing it later leaves already-built mails unchanged.
    /// </summary>
    public static UIEventListener.VoidDelegate ReplyCallback { private get; set; }

    public static UIEventListener.VoidDelegate ReceiveRewardCallback { private get; set; }

    public static UIEventListener.VoidDelegate AcceptInvitationCallback { private get; set; }

    public static UIEventListener.VoidDelegate RefuseInvitationCallback { private get; set; }

    
    /// <summary>
    /// 是否已读
    /// </summary>
    public bool isNew { get; private set; }
}
