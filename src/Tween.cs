/// <summary>
/// Easing curves that map elapsed time t over duration d to a value starting at b when t is 0 and
/// reaching b+c when t equals d.
/// </summary>
public class Tween {
	
	
	public class Back
	{
		public static float EaseOut (float t, float b , float c, float d, float s){
			// The s argument is ignored because the overshoot is fixed at 1.70158.
			s = 1.70158f;
			t = t / d - 1;
				return c*(t*t*( ( s + 1 )*t + s ) + 1) + b;
		}
		public static float EaseInOut (float t, float b , float c, float d, float s){
			s = 1.70158f;
			if ( ( t = t / (d/2f) ) < 1) {
				s = s*(1.525f);
				return c/2f*( t*t*( ( (s)+1 )*t - s ) ) + b;
			}
			t = t - 2f;
			s = s*(1.525f);
			return c/2f*( t*t*( ( (s) + 1)*t + s ) + 2) + b;
		}
	}
	public class Expo
	{
		public static float EaseOut (float t, float b , float c, float d){
			// t equal to d is handled separately because the exponential term only approaches b+c.
			return (t==d) ? b+c : c*(-UnityEngine.Mathf.Pow(2, -10 * t/d) + 1) + b;
		}
		
	}
	public class Quint
	{
		public static float EaseOut (float t, float b , float c, float d){
			t = t / d - 1;
			return c*( t * t * t * t * t + 1) + b;
		}	
	}
	public class Quartic
	{
		public static float EaseIn (float t, float b , float c, float d){
			t = t / d;
			return c*t*t*t*t + b;
				
		}
		public static float EaseOut (float t, float b , float c, float d){
			t = t / d - 1;
			return -c*( t * t * t * t -1) + b;
				
		}
		public static float EaseInOut (float t, float b , float c, float d){
			t = t / d * 2;
			if (t < 1)	return c/2*t*t*t*t + b;
			t = t - 2;
			return -c/2*( t * t * t * t - 2) + b;
		}
	}
}
