using UnityEngine;

/// <summary>
/// 输入: mouse and touches for the game. Scaled positions are in screen pixels from the top-left
/// corner, as the IMGUI rects of Joystick and MyButton are; MousePosition is Unity's (from the
/// bottom-left), as RectTransformUtility takes it. It makes the move joystick, shown while the
/// game loop runs.
/// </summary>
public class InputManager : MonoBehaviour
{
    public static Joystick moveJoystick;
    /// <summary>Screen area of the skill buttons: a press there does not move the player.</summary>
    public static Rect rectSkillShow;

    void Awake()
    {
        moveJoystick = gameObject.AddComponent<Joystick>();
    }

    void Update()
    {
        moveJoystick.IsEnable = Control.gameStatus == Control.STATUS_GAMELOOP;
    }

    public bool GetMouseButtonDown(int button)
    {
        return Input.GetMouseButtonDown(button);
    }

    public bool GetMouseButtonUp(int button)
    {
        return Input.GetMouseButtonUp(button);
    }

    public bool GetMouseButton(int button)
    {
        return Input.GetMouseButton(button);
    }

    public int GetTouchCount()
    {
        return Input.touchCount;
    }

    public Touch GetTouch(int index)
    {
        return Input.GetTouch(index);
    }

    public Vector2 GetScaledTouchPos(int index)
    {
        return GetScaledTouchPos(Input.GetTouch(index));
    }

    public Vector2 GetScaledTouchPos(Touch touch)
    {
        return new Vector2(touch.position.x, Screen.height - touch.position.y);
    }

    public Vector2 ScaledScreenMousePosition
    {
        get { return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); }
    }

    public Vector2 MousePosition
    {
        get { return Input.mousePosition; }
    }
}
