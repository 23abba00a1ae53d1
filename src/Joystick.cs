/*
 * Turns WASD keys and one captured touch into a 2D offset from the drawn pad's centre, which the
 * position property exposes scaled by the pad width. Each frame, Update rebuilds the offset. Keys
 * set an axis to plus or minus width. A finger whose touch began inside rect is then locked by
 * fingerId and followed until its phase is Ended. OnGUI draws the pad and knob from the same
 * offset, and the static isEnable flag, set true in Awake, gates drawing for every instance.
 */
using UnityEngine;

public class Joystick : MonoBehaviour {
	public Texture2D joystick;
	public Texture2D background;
	public Rect rect;
	private Vector3 _position;

	public static bool isEnable;

	private float width =  240f * Utils.scaleX;
	
	/// <summary>
	/// -1 means no finger is captured; any other value is the fingerId being followed.
	/// </summary>
	private int finger_id = -1;

	public void SetView(bool isView){
		if (isView) {
			rect.width = width;
			rect.height = width;
		} else {
			rect.width = 0;
			rect.height = 0;
		}
	}

	/// <summary>
	/// Keys give exactly plus or minus 1 per axis; with width 240, a touch 60 pixels right of
	/// centre gives x = 0.25.
	/// </summary>
	public Vector2 position {get { 
			return _position/width;
		}}

	void Awake(){
		isEnable = true;
	}

	void Start () {
        rect = new Rect (30f * Utils.scaleX,  Screen.height - width - (40 * Utils.scaleX), width, width);

		if (!joystick) {
            joystick = Resources.Load<Texture2D>("UI/uiyaogananniu");
		}
		if (!background) {
            background = Resources.Load<Texture2D>("UI/uiyaogandikuang");
		}
    }

    void Update ()
    {
		// Clearing first drops the offset when keys are released; D overrides A and S overrides W
		// when both are held.
		_position = Vector3.zero;

		if (Input.GetKey (KeyCode.W)) {
			_position.y = width;
		}
		if (Input.GetKey (KeyCode.A)) {
			_position.x = -width;
		}
		if (Input.GetKey (KeyCode.S)) {
			_position.y = -width;
		}
		if (Input.GetKey (KeyCode.D)) {
			_position.x = width;
		}

        if (Control.inputManager.GetTouchCount()>0 )
        {
            if (finger_id == -1)
            {
                for (int i = 0; i < Control.inputManager.GetTouchCount(); i++)
                {
                    Vector2 posTemp = Control.inputManager.GetScaledTouchPos(i);
                    Touch touch = Control.inputManager.GetTouch(i);
                    if (touch.phase == TouchPhase.Began && rect.Contains(posTemp))
                    {
                        finger_id= touch.fingerId;
                        break;
                    }
                }
            }
        }
        else {
			//clear finger_id when no touch remains
			finger_id = -1;

		}

		if (finger_id != -1) {
			for (int i = 0; i < Control.inputManager.GetTouchCount(); i++) {
				Touch touchtemp = Control.inputManager.GetTouch (i);

				if (touchtemp.fingerId == finger_id) {
					if (touchtemp.phase == TouchPhase.Ended) {
						_position = Vector3.zero;
						finger_id = -1;
					} else {
						_position = Control.inputManager.GetScaledTouchPos(touchtemp) - rect.center;
						// Negated so the stored y runs opposite to the touch coordinates, matching
						// the positive y the W key sets.
						_position.y = -_position.y;
					}
					break;
				}
			}
		}
    }

    void OnGUI ()
    {
		if (!isEnable) {
			return;
		}
        if (Event.current.type != EventType.Repaint)
        {
            return;
        }

        GUI.DrawTexture(rect, background);
        Vector2 _posTest = (Vector2)_position;
        // Flipped back for drawing, then the knob offset is capped at half the width, e.g. 120
        // when width is 240.
        _posTest.y = -_posTest.y;
		float _widthTemp = width * 0.5f;
		if (_posTest.sqrMagnitude > _widthTemp*_widthTemp) {
			_posTest = _posTest.normalized *_widthTemp;
		}
        GUI.DrawTexture(new Rect(rect.x + _posTest.x, rect.y + _posTest.y, rect.width, rect.height), joystick);
    }

    public void ResetJoystick()
    {
        _position = Vector3.zero;
		finger_id = -1;
	}

	public bool IsEnable {
		set { 
			isEnable = value; 
		}
		get{ 
			return isEnable; 
		}
	}
}
