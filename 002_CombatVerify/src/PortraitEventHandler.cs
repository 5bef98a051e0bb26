/*
 * Lets a portrait in the formation editor be dragged between six slots. The slots are kept in
 * RoleStanceInfo's editing array. On press it remembers where it was. On release it snaps into the
 * slot whose square contains it, swapping with any portrait already there, or returns to where it
 * started. A press released without a drag is treated as a tap and reported through a static
 * callback with the slot and unit id.
 */
using UnityEngine;


public class PortraitEventHandler : MonoBehaviour {
    public delegate void Callback(int posId, int timeId);
    /// <summary>
    /// Shared by every portrait. It is invoked without a null check, so it must be assigned before
    /// any tap is released.
    /// </summary>
    public static Callback callback;


    /// <summary>
    /// Captured on press so that a drop outside every slot can restore the portrait.
    /// </summary>
    private Vector3 prePosition;

    public int posID;
    public int unitID;
    /// <summary>
    /// Set by each drag event and cleared on each release; it separates a tap from a drag.
    /// </summary>
    private bool draged;


    void Awake() {
        UIEventListener.Get(gameObject).onPress = PressCallBack;
        UIEventListener.Get(gameObject).onDrag = DragCallBack;

    }

    
    void Update () {
        
    }

    public void PressCallBack(GameObject go, bool state) {
        if (state) {
            prePosition = gameObject.transform.localPosition;
        }
        else {
            int i;
            for (i = 0; i < RoleStanceInfo.RoleNum; ++i) {
                // Each slot's drop area is a 160x160 square centred on its combatSetPos entry. For
                // example, slot 1 at (182,0) spans x 102..262 and y -80..80. The two rows overlap
                // vertically between y -80 and -55, and the break takes the first match, so a drop
                // there lands in the top row.
                if (new Rect(RoleStanceInfo.combatSetPos[i, 0] - RoleStanceInfo.Distance, RoleStanceInfo.combatSetPos[i, 1] - RoleStanceInfo.Distance, 2 * RoleStanceInfo.Distance, 2 * RoleStanceInfo.Distance).Contains(gameObject.transform.localPosition)) {
                    gameObject.transform.localPosition = new Vector3(RoleStanceInfo.combatSetPos[i, 0], RoleStanceInfo.combatSetPos[i, 1], RoleStanceInfo.portraitDepth);
                    // If another portrait holds the target slot, it is tweened over 0.3 s into
                    // this portrait's old slot and its posID updated. Otherwise the old slot is
                    // emptied. Dropping back on its own slot clears it, and the next assignment
                    // refills it.
                    if (RoleStanceInfo.Instance().EditingPortaits[i] != null && i != posID) {
                        RoleStanceInfo.Instance().EditingPortaits[posID] = RoleStanceInfo.Instance().EditingPortaits[i];
                        Prime31.GoKitLite.GoKitLite.instance.localPositionTo(RoleStanceInfo.Instance().EditingPortaits[posID].transform, 0.3F, new Vector3(RoleStanceInfo.combatSetPos[posID, 0], RoleStanceInfo.combatSetPos[posID, 1], RoleStanceInfo.portraitDepth), 0f, GoKitLiteEasing.Exponential.EaseOut);
                        RoleStanceInfo.Instance().EditingPortaits[posID].GetComponent<PortraitEventHandler>().posID = posID;
                    }
                    else {
                        RoleStanceInfo.Instance().EditingPortaits[posID] = null;
                    }
                    RoleStanceInfo.Instance().EditingPortaits[i] = gameObject;
                    posID = i;
                    break;
                }
            }
            // The loop ran to its end without a match, so no slot contains the drop point.
            if (i == RoleStanceInfo.RoleNum) {
                gameObject.transform.localPosition = prePosition;
            }
            if (!draged) {
                callback.Invoke(posID, unitID);
            }
            draged = false;
        }
    }

    public void DragCallBack(GameObject go, Vector2 delta) {
        // Follows the pointer in the parent's local space, then offsets z by portraitDepth.
        gameObject.transform.localPosition = NGUIToolsExt.GetRelativeMousePosition(UIInfo.Instance().D2UICamera, transform);
        gameObject.transform.Translate(0, 0, RoleStanceInfo.portraitDepth);
        draged = true;
    }
}
