/*
 * Combined Tausworthe generator with three 32-bit state words. Each taus2_get shifts and masks
 * every word and returns their XOR. The constructor seeds the state through taus2_set, which
 * spreads the seed with a 69069 multiplier and discards six outputs.
 */
namespace ComponentEngine
{
    public class Taus2
    {
        const uint M = 0xffffffff;
        const uint Y1 = 0xfffffffe;
        const uint Y2 = 0xfffffff8;
        const uint Y3 = 0xfffffff0;

        uint s1;
        uint s2;
        uint s3;

        public Taus2(uint s)
        {
            taus2_set(s);
        }

        uint TAUSWORTHE(uint s, int a, int b, uint c, int d)
        {
            // The mask c drops the low bits of s before the left shift by d, and the right part
            // feeds back s shifted by a, XORed with s and shifted right by b.
            return ((s & c) << d) & M ^ (((s << a) & M) ^ s) >> b;
        }

        public uint taus2_get()
        {
            s1 = TAUSWORTHE(s1, 13, 19, Y1, 12);
            s2 = TAUSWORTHE(s2, 2, 25, Y2, 4);
            s3 = TAUSWORTHE(s3, 3, 11, Y3, 17);
            return s1 ^ s2 ^ s3;
        }

        public double taus2_get_double()
        {
            // Divides by 2^32, so the result lies in [0,1).
            return taus2_get() / 4294967296.0;
        }

        uint LCG(uint n)
        {
            return (69069 * n) & M;
        }

        public void taus2_set(uint s)
        {
            // A zero seed is replaced with 1.
            if (s == 0)
                s = 1;	    /* default seed is 1 */

            s1 = LCG(s);
            // The masks drop 1, 3 and 4 low bits, so these adds keep s1, s2 and s3 at least 2, 8
            // and 16 and leave each word with a bit the mask keeps.
            if (s1 < 2) s1 += 2;

            s2 = LCG(s1);
            if (s2 < 8) s2 += 8;

            s3 = LCG(s2);
            if (s3 < 16) s3 += 16;

            /* "warm it up" */
            taus2_get();
            taus2_get();
            taus2_get();
            taus2_get();
            taus2_get();
            taus2_get();
        }
    }
}
