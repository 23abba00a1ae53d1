/*
 * Helpers for building UI: AddChild instantiates a prefab under a parent, and GetComponent looks
 * up a named child and returns one of its components.
 */
using UnityEngine;
using UnityEngine.UI;

public static class GameTools
{
    private static Transform temp;

    //添加子物体
    public static GameObject AddChild(Transform parent, GameObject prefab)
    {
        GameObject go = GameObject.Instantiate(prefab);

        if (go != null && parent != null)
        {
            Transform transform = go.transform;
            // Passing false keeps the prefab's local layout instead of its world position; copying
            // the parent's layer keeps the copy visible to the same cameras.
            transform.SetParent(parent, false);
            go.layer = parent.gameObject.layer;
        }
        return go;
    }

    public static T GetComponent<T>(Transform trans, string name)
    {
        // A missing child yields default(T), which is null for component types.
        temp = trans.FindChild(name);
        if (temp == null)
        {
            return default(T);
        }
        return temp.gameObject.GetComponent<T>();
    }
}
