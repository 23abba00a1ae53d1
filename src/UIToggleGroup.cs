using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tab bar: the Toggles on the children, in order, form one group where only one is on; a click
/// reports the tab's index to onToggleGroupClick.
/// </summary>
public class UIToggleGroup : MonoBehaviour
{
    public delegate void OnToggleGroupClick(int index, bool isOn, bool click);

    public OnToggleGroupClick onToggleGroupClick;

    Toggle[] toggles;

    void Awake()
    {
        toggles = new Toggle[transform.childCount];
        for (int i = 0; i < toggles.Length; i++)
        {
            int index = i;
            toggles[i] = transform.GetChild(i).GetComponent<Toggle>();
            toggles[i].onValueChanged.AddListener(ok => OnValueChanged(index, ok));
        }
    }

    /// <summary>
    /// Turning one tab on turns the others off, which reports them as off.
    /// </summary>
    void OnValueChanged(int index, bool ok)
    {
        if (ok)
        {
            for (int i = 0; i < toggles.Length; i++)
            {
                if (i != index && toggles[i].isOn)
                {
                    toggles[i].isOn = false;
                }
            }
        }
        if (onToggleGroupClick != null)
        {
            onToggleGroupClick(index, ok, true);
        }
    }
}
