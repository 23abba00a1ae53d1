namespace ComponentEngine
{
	/// <summary>
	/// Park-Miller generator with multiplier 16807 and modulus 2^31-1; Q and R are M / A and M % A
	/// for Schrage's split.
	/// </summary>
	public class Minstd
	{
		const uint M=2147483647;
		const uint A=16807;
		const uint Q=127773;
		const uint R=2836;

		uint x;

		uint minstd_get()
		{
			uint hi , lo , test ;
			uint ret = x;

			hi = ret / Q ;
			lo = ret % Q ;

			/* Uses the assumption that HI < Q to avoid an overflow */

			test = A * lo - R * hi ;

			// uint cannot go below zero: when R * hi is the larger product the difference wraps,
			// and adding M brings it back into range.
			if (A * lo < R * hi)
				ret = test + M;
			else 
				ret = test ;
			
			x = ret;
			return ret;
		}

		double minstd_get_double()
		{
			return minstd_get() / (double)M;
		}

		void minstd_set(uint s)
		{
			// Zero would be a fixed point of the multiply, so it is replaced with 1.
			if (s==0)
				s=1;
			
			x = s;
		}
	}
}
