/*
 * Animates a picked-up item's icon: it first rises above a world position, then glides to the
 * player, after which IsDone is set for the owner to check. InitAttr starts the sequence and each
 * call to Action advances it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGainPropItem : UIBaseItem
{
    private const float UP_TIME = 1f;
    private const float UP_SPEED = 20f;
    enum EStatus
    {
        ENone,
        EUp,
        EMoveToPlayer
    }
    const float SMOOTH_TIME = 0.2f;

    Vector3 screenPos;
    Vector3 name_pos;
    string strIcon;
    Texture2D tex;
    EStatus status;
    float up_value;
    RectTransform parent;
    Vector2 out_point;
    RawImage rimg_tex;
    public bool IsDone = false;
    float fStartTime;

    Vector2 currPosition;
    Vector2 targetPosition;
    float velocity_x;
    float velocity_y;

    public UIGainPropItem(Transform trans) :base(null, trans)
    {
        rimg_tex = trans.GetComponent<RawImage>();
    }

    /// <summary>
    /// Loads a 60 by 60 icon, parents the object under parent without keeping its world position,
    /// and starts the rise timer.
    /// </summary>
    public void InitAttr(RectTransform parent,Vector3 pos,string icon)
    {
        this.parent = parent;
        name_pos = pos;
        strIcon = icon;
        tex = Resource.GetIcon(icon, 60, 60);
        status = EStatus.EUp;
        rimg_tex.texture = tex;
        trans.SetParent(parent, false);
        fStartTime = Time.time;
        rimg_tex.SetNativeSize();
    }

    public override void Action()
    {
        switch(status)
        {
            case EStatus.EUp:
                // For UP_TIME seconds the icon follows the world point on screen, raised by
                // UP_SPEED per second, about 20 units in all.
                if (Time.time - fStartTime < UP_TIME)
                {
                    up_value += Time.deltaTime * UP_SPEED;
                    screenPos = Camera.main.WorldToScreenPoint(name_pos);
                    if (RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, screenPos, null, out out_point))
                        trans.localPosition = new Vector3(out_point.x, out_point.y + up_value, 0);
                }
                else
                {
                    // The target is the player's center, projected once here; later player
                    // movement does not update it.
                    fStartTime = Time.time;
                    status = EStatus.EMoveToPlayer;
                    currPosition = trans.localPosition;
                    screenPos = Camera.main.WorldToScreenPoint(PlayerManager.currPlayerUnit.CenterPos);
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, screenPos, null, out targetPosition);
                }
                break;
            case EStatus.EMoveToPlayer:
                currPosition.x = Mathf.SmoothDamp(currPosition.x, targetPosition.x, ref velocity_x, SMOOTH_TIME);
                currPosition.y = Mathf.SmoothDamp(currPosition.y, targetPosition.y, ref velocity_y, SMOOTH_TIME);
                trans.localPosition = currPosition;
                // IsDone follows elapsed time, not arrival: after SMOOTH_TIME the icon may still
                // be short of the target.
                if(Time.time - fStartTime > SMOOTH_TIME)
                    IsDone = true;
                break;
        }
    }

    /// <summary>
    /// Releases the icon by its name and destroys the object.
    /// </summary>
    public override void Free()
    {
        Resource.FreeIcon(strIcon);
        trans.SetParent(null);
        GameObject.Destroy(gameObject);
    }
}
