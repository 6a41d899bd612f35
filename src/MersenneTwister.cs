namespace MersenneTwisterRandom
{
    /// <summary>
    /// MT19937 with its init_genrand seeding. The same seed always gives the same draws, which is
    /// what makes each floor reproducible from its level. Shared by the game and the viewer.
    /// </summary>
    public class MersenneTwister
    {
        private const int N = 624;
        private const int M = 397;
        private uint[] mt = new uint[N];
        private int mti;

        public MersenneTwister(int seed)
        {
            mt[0] = (uint)seed;
            for (mti = 1; mti < N; mti++)
            {
                mt[mti] = 1812433253u * (mt[mti - 1] ^ (mt[mti - 1] >> 30)) + (uint)mti;
            }
        }

        private uint genrand()
        {
            if (mti >= N)
            {
                for (int k = 0; k < N; k++)
                {
                    uint y = (mt[k] & 0x80000000u) | (mt[(k + 1) % N] & 0x7fffffffu);
                    mt[k] = mt[(k + M) % N] ^ (y >> 1) ^ ((y & 1) == 0 ? 0u : 0x9908b0dfu);
                }
                mti = 0;
            }
            uint r = mt[mti++];
            r ^= r >> 11;
            r ^= (r << 7) & 0x9d2c5680u;
            r ^= (r << 15) & 0xefc60000u;
            r ^= r >> 18;
            return r;
        }

        /// <summary>
        /// The next 32-bit output shifted right by one (0 to 2^31-1), so that myNext() % n is
        /// always a valid index.
        /// </summary>
        public int myNext()
        {
            return (int)(genrand() >> 1);
        }
    }
}
