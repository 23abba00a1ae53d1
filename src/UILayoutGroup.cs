/*
 * Creates copies of the item prefab under this transform and keeps them in order. A fixed group
 * pre-creates Count copies in Awake and refuses AddItem and ClearAllItem; any other group grows
 * and shrinks on demand.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// GUI的Item管理，一处添加,一处删除。
/// </summary>
public class UILayoutGroup : MonoBehaviour
{
    public GameObject item;
    public bool isFixed;
    public int Count;
    Transform trans;
    List<GameObject> list;
    // Use this for initialization
    void Awake()
    {
        trans = transform;
        list = new List<GameObject>();
        if (isFixed && Count > 0)
        {
            GameObject go = null;
            for (int i = 0; i < Count; i++)
            {
                go = GameObject.Instantiate(item);
                go.transform.SetParent(trans, false);
                list.Add(go);
            }
        }
    }

    /// <summary>
    /// Passing -1 leaves a size unchanged: AddItem(120) sets only minWidth to 120, and only if the
    /// copy has a LayoutElement. Fixed groups get null.
    /// </summary>
    public GameObject AddItem(float width = -1, float height = -1)
    {
        if (isFixed)
            return null;
        GameObject go = GameObject.Instantiate(item);
        if (width != -1 || height != -1)
        {
            LayoutElement element = go.GetComponent<LayoutElement>();
            if (element != null)
            {
                if (width != -1)
                    element.minWidth = width;
                if (height != -1)
                    element.minHeight = height;
            }
        }
        go.transform.SetParent(trans, false);
        list.Add(go);
        return go;
    }

    public void DelItem(int index)
    {
        if (list.Count > index && index >= 0)
        {
            // Detached first because Destroy takes effect at the end of the frame, and until then
            // the layout would still count the copy.
            list[index].transform.SetParent(null);
            GameObject.Destroy(list[index]);
            list.RemoveAt(index);
        }
    }

    public void ClearAllItem()
    {
        if (isFixed)
            return;
        // Detaches every child, including any not created here, before destroying the tracked
        // copies.
        trans.DetachChildren();
        for (int i = 0; i < list.Count; i++)
        {
            GameObject.Destroy(list[i]);
        }
        list.Clear();
    }

    public GameObject[] AllItem
    {
        get
        {
            // Returns a new array on each call.
            return list.ToArray();
        }
    }
}
