/*
 * Shows one dropped card. Init sets the card id, which builds a card object from the matching
 * prototype inside the Container child, then fills it with the drop data. For a unit card that is
 * not yet owned, Init also prepares a new-card pane. Show makes the card visible and may play a
 * drop animation that blocks clicks for one second. With the click callback, the first click on a
 * new card presents its pane, and a later click slides the card away, destroys it and calls the
 * given delegate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31.GoKitLite;

public class ComposeDropCard : MonoBehaviour
{
    /// <summary>
    /// This pane exists only for unit ids missing from CardsInfo.HavedCard, and it is cleaned up on
    /// the closing click.
    /// </summary>
    private NewCardPane newCardPane;
    private int mDropCardBaseId;

    public BigCardControl bigCardCom;
    public Animation animation;
    public MultiAlphaControl alphaCom;
    public BoxCollider mCollider;

    public int Index { get; set; }

    public bool haveDropAni;

    /// <summary>
    /// The flag is true between Init for a missing unit id and the first click.
    /// </summary>
    private bool isNewCard { get; set; }

    // Property

    private int dropCardBaseId
    {
        get
        {
            return mDropCardBaseId;
        }

        set
        {
            mDropCardBaseId = value;

            // 更新卡牌参数，并进行显示卡片
            CardType ct = IDUtil.GetCardType(mDropCardBaseId);
            GameObject cardGo = null;
            Transform cardContainerTf = transform.FindChild("Container");
            Vector3 pos = new Vector3(0, 0, -80);
            if (cardContainerTf.FindChild("Card") != null)
            {
                cardGo = cardContainerTf.FindChild("Card").gameObject;
                // Object.Destroy takes effect only at the end of the frame, so the old card is
                // first moved out of the container; otherwise the FindChild("Card") lookups could
                // still find it.
                cardGo.transform.parent = UIInfo.Instance().tempNode.transform;
                Destroy(cardGo);
            }

            // Every handled type places the card the same way, and only the prototype differs. On
            // any other type nothing is created and bigCardCom keeps its earlier value.
            switch (ct)
            {
                case CardType.EQUIP:
                case CardType.TREASURE:
                    cardGo = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Card_Equip);

                    cardGo.transform.parent = cardContainerTf;
                    cardGo.transform.localPosition = pos;
                    cardGo.name = "Card";
                    // The card's own collider is turned off, so the card does not take the clicks
                    // meant for this object.
                    cardGo.collider.enabled = false;

                    bigCardCom = cardGo.GetComponent<BigCardControl>();

                    NGUITools.SetActive(cardGo, true);
                    break;
                case CardType.UNIT:
                    cardGo = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Card_Unit);

                    cardGo.transform.parent = cardContainerTf;
                    cardGo.transform.localPosition = pos;
                    cardGo.name = "Card";
                    cardGo.collider.enabled = false;

                    bigCardCom = cardGo.GetComponent<BigCardControl>();

                    NGUITools.SetActive(cardGo, true);
                    break;
                case CardType.MATERIAL:
                case CardType.PROPERTY:
                    cardGo = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Card_Mat);

                    cardGo.transform.parent = cardContainerTf;
                    cardGo.transform.localPosition = pos;
                    cardGo.name = "Card";
                    cardGo.collider.enabled = false;

                    bigCardCom = cardGo.GetComponent<BigCardControl>();

                    NGUITools.SetActive(cardGo, true);
                    break;
                default:
                    Debug.LogError("error");
                    break;
            }
        }
    }
    // Methods
    public void Init(DropItem data, bool haveDropAni)
    {
        this.haveDropAni = haveDropAni;

        // This must come before bigCardCom.Init, because the setter replaces the card object and
        // rebinds bigCardCom to it.
        dropCardBaseId = data.BaseId;
        bigCardCom.Init(data);

        if (IDUtil.GetCardType(data.BaseId) == CardType.UNIT)
        {
            if (!CardsInfo.HavedCard.Contains(data.BaseId))
            {
                isNewCard = true;
                newCardPane = new NewCardPane();
                newCardPane.Init(data.BaseId, data.Level);
            }
            else
            {
                isNewCard = false;
                CardsInfo.HavedCard.Add(data.BaseId);
            }
        }
    }

    public void Show()
    {
        NGUITools.SetActive(gameObject, true);

        // Without the drop animation, the card simply appears.
        if (haveDropAni)
        {
            animation.Play();
            UICoroutineManager.Instance().StartCoroutine(CoAnimation());
        }
    }

    IEnumerator CoAnimation()
    {
        // Clicks are blocked for the one second given to the drop animation; mCollider may be
        // unset, hence the null checks.
        if (mCollider != null)
            mCollider.enabled = false;
        animation.enabled = true;
        animation.Play();
        yield return new WaitForSeconds(1);
        if (mCollider != null)
            mCollider.enabled = true;
    }

    public void Destroy()
    {
        Hide();
        // The 0.5 second delay matches the tween in Hide, so the slide-out finishes before the
        // object is removed.
        Destroy(gameObject, 0.5f);
    }

    private void Hide()
    {
        // Only the Container moves, sliding to y -900 over 0.5 seconds with a steep ease-out while
        // x and z stay.
        Transform container = transform.FindChild("Container");
        Vector3 pos = container.localPosition;
        pos.y = -900;
        TweenPosition tp = TweenPosition.Begin(container.gameObject, 0.5f, pos);

        tp.method = UITweener.Method.EaseOut;
        tp.steeperCurves = true;
    }

    public UIEventListener.VoidDelegate ClickCallback
    {
        set
        {
            // Setting this property replaces any earlier click handler; the given delegate is
            // captured as value and is called only on a closing click.
            UIEventListener.Get(gameObject).onClick = (GameObject go) =>
            {
                if (isNewCard)
                {
                    // 运动效果
                    GoKitLite.instance.localPositionTo(transform, 0.2f, new Vector3(-400, 0, 0), 0f, GoKitLiteEasing.Linear.EaseNone, false);

                    newCardPane.Show();

                    NGUIToolsExt.AddWidgetCollider(gameObject);
                    // Once the flag is cleared, the next click takes the closing branch.
                    isNewCard = false;
                }
                else
                {
                    // On the closing click the card slides out and is destroyed, any new-card pane
                    // is hidden and dropped, and then the clicked object is passed to the caller's
                    // delegate.
                    Destroy();

                    if (newCardPane != null)
                    {
                        newCardPane.HideAndClean();
                        newCardPane = null;
                    }

                    value(go);
                }
            };
        }
    }
}
