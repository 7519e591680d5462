/*
 * Generates 32-bit MT19937 numbers: the constructor spreads the seed over 624 state words, Twist
 * regenerates them all at once, and extract_number tempers one word per call, twisting again once
 * all are used.
 */
namespace BrilaLix.hyperDroid.ClientCommon
{
    /// <summary>
    /// The MT19937 pseudo-random generator, 32-bit output.
    /// </summary>
    public class MersenneTwister
    {
        private const int N = 624;
        private const int M = 397;
        private readonly uint[] mState = new uint[N];
        private int mIndex;

        public MersenneTwister(ulong seed)
        {
            // Only the low 32 bits of the seed are used.
            mState[0] = (uint)seed;
            for (int i = 1; i < N; i++)
            {
                mState[i] = 1812433253u * (mState[i - 1] ^ (mState[i - 1] >> 30)) + (uint)i;
            }
            // Index N makes the first extract_number call twist before reading.
            mIndex = N;
        }

        public uint extract_number()
        {
            if (mIndex >= N)
            {
                Twist();
            }
            uint y = mState[mIndex++];
            y ^= y >> 11;
            y ^= (y << 7) & 0x9d2c5680u;
            y ^= (y << 15) & 0xefc60000u;
            y ^= y >> 18;
            return y;
        }

        private void Twist()
        {
            for (int i = 0; i < N; i++)
            {
                // Indices wrap modulo N, so the last words mix with the state's start.
                uint y = (mState[i] & 0x80000000u) | (mState[(i + 1) % N] & 0x7fffffffu);
                mState[i] = mState[(i + M) % N] ^ (y >> 1) ^ ((y & 1u) * 0x9908b0dfu);
            }
            mIndex = 0;
        }
    }
}
