/*
 * Second-order multiplicative recursive generator modulo MM = 2^31-1: each step computes x1 =
 * AA1*x1 + AA2*x0 mod MM and shifts the old x1 into x0. Products use Schrage's method so that
 * intermediate values stay within 32 bits. knuthran2_set seeds both state words, and the getters
 * advance the state.
 */
namespace ComponentEngine
{
    public class Knuthran2
    {
        const uint AA1 = 271828183;
        const uint AA2 = 1833324378;
        const uint MM = 2147483647;
        const uint CEIL_SQRT_MM = 46341;

        uint x0;
        uint x1;

        private static uint schrage(uint a, uint b, uint m)
        {
            if (a == 0)
                return 0;

            // With q = m/a, a*b mod m is split into parts that each fit; starting from 2*m keeps
            // the subtraction from dropping below zero before the reductions.
            uint q = m / a;
            uint s = 2 * m - (m % a) * (b / q);
            if (s >= m)
                s -= m;
            s += a * (b % q);
            if (s >= m)
                s -= m;
           
            return s;
        }

        private static uint schrage_mult(uint a, uint b, uint m, uint sqrtm)
        {
            // a can exceed sqrt(m), so it is split as (a/sqrtm)*sqrtm + a%sqrtm, and each piece
            // goes through schrage.
            uint a1 = schrage(sqrtm, b, m);
            uint a2 = schrage(a / sqrtm, a1, m);
            uint a3 = schrage(a % sqrtm, b, m);
            uint a4 = a2 + a3;
            return (a4 >= m) ? a4 - m : a4;
        }

        uint knuthran2_get()
        {
            uint ret = x1;

            // Two values below MM sum to less than 2^32, so one subtraction reduces the result.
            x1 = schrage_mult(AA1, x1, MM, CEIL_SQRT_MM) + schrage_mult(AA2, x0, MM, CEIL_SQRT_MM);
            if (x1 >= MM)
                x1 -= MM;

            x0 = ret;
            return x1;
        }

        double knuthran2_get_double()
        {
            // x1 is below MM, so the result lies in [0,1).
            return knuthran2_get() / (double)MM;
        }

        void knuthran2_set(uint s)
        {
            // A multiple of MM would zero both words, and the recurrence would then stay at zero,
            // so it is replaced by 1.
            if (s % MM == 0)
                s = 1;
            x0 = (s) % MM;
            x1 = (s) % MM;
        }
    }
}
