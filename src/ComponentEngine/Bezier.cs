/*
 * Two serializable curve types give positions and tangents for a parameter t that runs from the
 * start at 0 to the end at 1. CubicBez is one cubic Bezier segment from st to en, bent by two
 * control points. CRSpline picks a formula by its point count, from a straight line up to a
 * Catmull-Rom spline. In each type, Interp gives the point and Velocity gives its first
 * derivative. GizmoDraw traces the curve as short lines for editor debugging; the cubic also draws
 * its control arms and the tangent at t.
 */
using UnityEngine;
using System;

namespace ComponentEngine
{
// Cubic Bezier Curve
[Serializable]
public class CubicBez {
	public Vector3 st; // start end
	public Vector3 en;
	public Vector3 ctrl1; // first control point
	public Vector3 ctrl2; // second control point

	public CubicBez(Vector3 st,Vector3 en,Vector3 ctrl1,Vector3 ctrl2) {
		this.st=st;
		this.en=en;
		this.ctrl1=ctrl1;
		this.ctrl2=ctrl2;
	}

	public Vector3 Interp(float t) {
		float rt=1-t;
		// Bernstein weights: at t=0 only st remains and at t=1 only en, so the curve starts and
		// ends exactly there; at t=0.5 the weights are 1/8, 3/8, 3/8 and 1/8.
		return rt*rt*rt*st+3*rt*rt*t*ctrl1+3*rt*t*t*ctrl2+t*t*t*en;
	}

	// First Deriviative
	public Vector3 Velocity(float t) {
		// Expanded derivative of Interp; at t=0 it reduces to 3*(ctrl1-st), so the tangent leaves
		// st toward the first control point.
		return (-3*st+9*ctrl1-9*ctrl2+3*en)*t*t+(6*st-12*ctrl1+6*ctrl2)*t-3*st+3*ctrl1;
	}

	// Debug 2d
	public void GizmoDraw(float t) {
		Gizmos.color=Color.red;
		Gizmos.DrawLine(st,ctrl1);
		Gizmos.DrawLine(ctrl2,en);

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

// Catmull Rom Spline
[Serializable]
public class CRSpline {
	public Vector3[] pts;

	public CRSpline(params Vector3[] pts) {
		this.pts=pts;
	}

	// Starting point at 1
	public Vector3 Interp(float t) {
		// With fewer than two points the result is the origin, and with two it is a straight line.
		if(pts.Length<2) {
			// Zero
			return Vector3.zero;
		} else if(pts.Length<3) {
			// Line
			return pts[0]+(pts[1]-pts[0])*t;
		} else if(pts.Length<4) {
			// Quadratic bezier
			float rt=1-t;
			return rt*rt*pts[0]+2*rt*t*pts[1]+t*t*pts[2];
		} else {
			// Catmull Rom spline
			int n=pts.Length-3;
			// With n = pts.Length-3 segments, t selects a segment and Min keeps t=1 in the last
			// one; for example, 6 points give n=3, and t=0.5 gives i=1 and tt=0.5.
			int i=Mathf.Min(Mathf.FloorToInt(t*n),n-1);
			float tt=t*n-i;
			Vector3 p0=pts[i];
			Vector3 p1=pts[i+1];
			Vector3 p2=pts[i+2];
			Vector3 p3=pts[i+3];
			// At tt=0 this equals p1 and at tt=1 it equals p2, so the curve runs from pts[1] to
			// pts[Length-2], and the end points only shape the tangents.
			return 0.5f*((-p0+3*p1-3*p2+p3)*tt*tt*tt+(2*p0-5*p1+4*p2-p3)*tt*tt+(-p0+p2)*tt+2*p1);
		}
	}

	// First Derivative, per unit of t over the whole curve
    public Vector3 Velocity(float t)
    {
        // Differentiates only the Catmull-Rom branch of Interp.
        int n = pts.Length - 3;
        int i = Mathf.Min(Mathf.FloorToInt(t * n), n - 1);
        float tt = t * n - i;
        Vector3 p0 = pts[i];
        Vector3 p1 = pts[i + 1];
        Vector3 p2 = pts[i + 2];
        Vector3 p3 = pts[i + 3];
        // Derivative in tt, multiplied by n because tt changes n times as fast as t.
        return (1.5f * (-p0 + 3 * p1 - 3 * p2 + p3) * tt * tt + (2 * p0 - 5 * p1 + 4 * p2 - p3) * tt + 0.5f * p2 - 0.5f * p0) * n;
    }

    // Debug 2d
	public void GizmoDraw(float t) {
		Gizmos.color=Color.white;
		Vector3 prev=Interp(0);
		// The segment count grows with the points, at 15 per group of four, with a minimum of 15
		// and a cap of 100; for example, 9 points give 2*15=30.
		int seg=pts.Length/4;
		seg=(seg>0?seg:1)*15;
		seg=seg<100?seg:100;
		for(int i=1;i<=seg;i++) {
			float rt=(float)i/seg;
			Vector3 curr=Interp(rt);
			Gizmos.DrawLine(curr,prev);
			prev=curr;
		}
	}
}
} // end ComponentEngine
