/*
 * Single quadratic Bezier segment from st to en, pulled toward ctrl, with a position, a first
 * derivative and an editor gizmo.
 */
using UnityEngine;
using System;

namespace ComponentEngine
{
// Quadratic Bezier Curve
[Serializable]
public class QuadBez {
	public Vector3 st; // start end
	public Vector3 en;
	public Vector3 ctrl; // control point

	public QuadBez(Vector3 st,Vector3 en,Vector3 ctrl) {
		this.st=st;
		this.en=en;
		this.ctrl=ctrl;
	}

	public Vector3 Interp(float t) {
		float rt=1-t;
		// At t=0.5 the weights are 1/4, 1/2 and 1/4, so the midpoint is (st+2*ctrl+en)/4.
		return rt*rt*st+2*rt*t*ctrl+t*t*en;
	}

	// First Deriviative
	public Vector3 Velocity(float t) {
		// At t=0 this gives 2*(ctrl-st) and at t=1 it gives 2*(en-ctrl), tangent to the control
		// arms.
		return (2*st-4*ctrl+2*en)*t+2*ctrl-2*st;
	}

	// Debug 2d
	public void GizmoDraw(float t) {
		Gizmos.color=Color.red;
		Gizmos.DrawLine(st,ctrl);
		Gizmos.DrawLine(ctrl,en);

		Gizmos.color=Color.white;
		int SEG=20;
		Vector3 prev=st;
		for(int i=1;i<=SEG;i++) {
			float rt=(float)i/SEG;
			Vector3 curr=Interp(rt);
			Gizmos.DrawLine(curr,prev);
			prev=curr;
		}

		Gizmos.color=Color.blue;
		Vector3 pos=Interp(t);
		Gizmos.DrawLine(pos,pos+Velocity(t));
	}
}
} // end ComponentEngine
