/*
 * A screen with no setup of its own; Open and Close only show and hide its game object.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingGUI : IGUI
{
    static Rect rect;

    public LoadingGUI()
    {
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);
    }

    public override void Init()
    {

    }

    public override void GUIEvent(int eventType)
    {

    }
}
