public class Tween {
	
	
	/// <summary>
	/// Arguments follow the usual easing form: t elapsed, b start, c change, d duration. The result
	/// goes from b at t=0 to b+c at t=d.
	/// </summary>
	public class Back
	{
		public static float EaseOut (float t, float b , float c, float d, float s){
			// The overshoot argument is ignored and fixed at 1.70158, about a 10% overshoot.
			s = 1.70158f;
			float a = c;
			float t0 = t / d - 1;
			t = t0;
				return a*(t*t*( ( s + 1 )*t + s ) + 1) + b;
		}
		public static float EaseInOut (float t, float b , float c, float d, float s){
			s = 1.70158f;
			if ( ( t = t / (d/2f) ) < 1) {
				float a = c/2f;
				float tt = t*t;
				// Scaled by 1.525 so the in-out curve overshoots about as much as the one-sided
				// form.
				s = s*(1.525f);
				return a*( tt*( ( (s)+1 )*t - s ) ) + b;
			}
			float a2 = c/2f;
			float t0 = t - 2f;
			t = t0;
			float t1 = t0 * t;
			s = s*(1.525f);
			return a2*( t1*( ( (s) + 1)*t + s ) + 2) + b;
		}
	}
	public class Expo
	{
		public static float EaseOut (float t, float b , float c, float d){
			// Special-cased because 2^-10 leaves about 0.001 of c short at t=d.
			return (t==d) ? b+c : c*(-UnityEngine.Mathf.Pow(2, -10 * t/d) + 1) + b;
		}
		
	}
	public class Quint
	{
		public static float EaseOut (float t, float b , float c, float d){
			float a = c;
			float t0 = t / d - 1;
			t = t0;
			return a*( t0 * t * t * t * t + 1) + b;
		}	
	}
	public class Quartic
	{
		public static float EaseIn (float t, float b , float c, float d){
			float a = c;
			float t0 = t / d;
			t = t0;
			return a*t0*t*t*t + b;
				
		}
		public static float EaseOut (float t, float b , float c, float d){
			float a = -c;
			float t0 = t / d - 1;
			t = t0;
			return a*( t0 * t * t * t -1) + b;
				
		}
		public static float EaseInOut (float t, float b , float c, float d){
			float t0 = t / d * 2;
			t = t0;
			if (t0 < 1)	return c/2*t*t*t*t + b;
			float a = -c/2;
			float t1 = t - 2;
			t = t1;
			return a*( t1 * t * t * t - 2) + b;
		}
	}
}
