/*
 * Per-item partner of UILinearLayout: every LateUpdate it scales, lowers, pushes back and fades
 * the item by its horizontal distance from the viewport centre, and TryRecycle returns it to the
 * layout's cache once it leaves the viewport plus a margin.
 */
using UnityEngine;

public class UILinearLayoutDragContents : MonoBehaviour {
    public int relativePositionIndex;
    public PanelAlphaControl panelAlphaControl;
    public Camera camera;
    public float screenExcess=0.1f;
    public Vector3 screenPosition;
    public bool mark=false;
    public UILinearLayout linearLayout;
    // Update is called once per frame
    void LateUpdate () {
        // At the viewport centre (p.x=0.5) scale is 1.5*0.9=1.35, z=-67.5, y=0 and alpha
        // 0.125*5+0.4=1.025; at either edge scale is 0.9, z=-45, y=-25 and alpha 0.4. y is
        // rewritten every frame, replacing the 0 set by InitPosition.
        if (enabled&&NGUITools.GetActive(gameObject))
        {
            Vector3 p = camera.WorldToViewportPoint(transform.position);
            float s = 0.5f
              - Mathf.Abs(p.x - 0.5f) + 1;
            s *= 0.9f;
            transform.localScale = new Vector3(s, s, s);
            Vector3 pl = transform.localPosition;
            pl.z = -s * 50;
            pl.y = -Mathf.Abs(p.x - 0.5f) * 50;
            transform.localPosition = pl;
            panelAlphaControl.alpha=Mathf.Pow(0.5f-Mathf.Abs(p.x-0.5f),3)*5+0.4f;
        }
    }

    void Awake() {
        camera = UIInfo.Instance().D2UICamera;
    }
    public void InitPosition(){
        transform.localPosition=new Vector3(relativePositionIndex*linearLayout.step,0);
    }

    /// <summary>
    /// With the default margin, items whose viewport x lies strictly between -0.1 and 1.1 are kept.
    /// Others are deactivated, moved under tempNode and added to tfCache once. screenPosition is
    /// stored for Calc to read.
    /// </summary>
    public void TryRecycle () {
        screenPosition=camera.WorldToViewportPoint(transform.position);
        if (screenPosition.x > 0 - screenExcess && screenPosition.x < 1 + screenExcess) {
            mark = false;
        } else {
            mark=true;
            NGUITools.SetActive(gameObject,false);
            transform.parent = UIInfo.Instance().tempNode.transform;
            if(!linearLayout.tfCache.Contains(transform)){
                linearLayout.tfCache.Add (transform);
            }
        }
    }
    void OnEnable() {
        if (linearLayout == null) {
            linearLayout=NGUITools.FindInParents<UILinearLayout>(gameObject);
        }
    }
}
