/*
 * Draws a rotated position marker and a second drop icon over a unit with immediate-mode GUI.
 * Updated projects the unit's mid-height point to the screen and caches the marker rect, rotation
 * angle and pivot. OnGUI only draws from those cached values. Init and Activated may run in either
 * order, because each recomputes whether both the transform and the marker texture are present.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace ComponentEngine
{
    public sealed class PosSignComponent : DomeComponent, DomeSceneUpdateEvent, DomeSceneRenderUIEvent
    {
		Texture2D signTex;

		Rect rect;
		Vector2 pivot;
		float angle;

		float fControllerHeight = 0f;
		Transform trans;

		bool isEnable = false;
		bool isDrawPosSian = false;

		bool isDeath = false;
		
		Texture2D dropTex;
		Rect dropRect;

        public PosSignComponent()
            : base()
        {
		}

		override public void Activated()
		{
			DomeUnitCore unit = Entity as DomeUnitCore;
			if(unit != null)
			{
				trans = unit.Transform;
				if(unit.Controller != null)
				{
					fControllerHeight = unit.Controller.height * 0.5f;
				}
			}
			// Width and height both scale by imageScaleX, so the 63 by 60 proportion is kept.
			rect = new Rect(0f, 0f, 63f * ComponentUtils.imageScaleX, 60 * ComponentUtils.imageScaleX);
			angle = 0;

			DomeComponentMeta.RegistryObject(this);

			isEnable = trans != null && signTex != null;
		}

		public void Init(Texture2D sign_tex, Texture2D drop_tex)
		{
			signTex = sign_tex;
			dropTex = drop_tex;
			isEnable = trans != null && signTex != null;
		}

		override public void Deactivated()
        {
            DomeComponentMeta.UnRegistryObject(this);
        }

		public bool IsDeath
		{
			set { isDeath = value; }
		}

		public void Updated(DomeSceneCore scene)
		{
			// Cleared every frame, so the marker is drawn only on frames where
			// GetWorldToScreenPoint returned true and filled rect.
			isDrawPosSian = false;
			if(!isDeath && isEnable)
			{
				if(ComponentUtils.GetWorldToScreenPoint(trans.position + Vector3.up * fControllerHeight, ref rect))
				{
					isDrawPosSian = true;

					// Vector2.Angle gives an unsigned 0 to 180 degree angle from screen center,
					// with y flipped so it points up; rects above center are mirrored into 180 to
					// 360. Example: a rect 100 right of and 100 above center gives 45, then 315.
					angle = Vector2.Angle(Vector2.right, new Vector2(rect.x - Screen.width * 0.5f, Screen.height * 0.5f - rect.y));
					if( rect.y <  Screen.height * 0.5f)
					{
						angle = 360 - angle;
					}

					pivot.x = rect.x + rect.width * 0.5f;
					pivot.y  = rect.y + rect.height * 0.5f;
				}

				// Updated even on frames when the marker is not drawn, then lifted by half its own
				// height.
				dropRect = ComponentUtils.GetRect(42f, 42f, Camera.main, trans.position + Vector3.up * fControllerHeight);
				dropRect.y -= dropRect.height * 0.5f;
			}
		}

		public void OnGUI(DomeSceneCore scene)
		{
			if(isDrawPosSian)
			{
				Matrix4x4 oldMatrix = GUI.matrix;
				
				GUIUtility.RotateAroundPivot(angle, pivot);
				GUI.DrawTexture(rect, signTex);
				GUI.matrix = oldMatrix;
			}

			if(!isDeath && dropTex != null)
				GUI.DrawTexture(dropRect, dropTex);
		}
    }
}
