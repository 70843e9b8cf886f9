/// <summary>
/// A seeded generator whose only state is m_uCurrent. Next multiplies it by 279470273 modulo
/// 0xFFFFFFFB, and both Range methods draw from Next.
/// </summary>
public class PTRandom
{
    protected uint m_uCurrent = 12345678;			

	public PTRandom(uint uSeed, bool bDCSeed=false)
    {
		if (!bDCSeed)
		{
	        Seed(uSeed);
		}
		else
		{
			// The seed's decimal digits are split: 12345678 gives uA=12, uB=34 and uC=5678, so the
			// state becomes 12243648+1930826+5678 = 14180152.
			uint uA = uSeed / 1000000;
			uint uB = (uSeed / 10000) % 100;
			uint uC = uSeed % 10000;

			m_uCurrent = (uA * 1020304) + (uB * 56789) + uC;
	        MakeMoreRandom();
		}
    }

    private const ulong A = 279470273;
    private const ulong M = 0xFFFFFFFB;
    public uint Next()
    {
        m_uCurrent = (uint)(((ulong)m_uCurrent * A) % M);
        return m_uCurrent;
    }

	public void Seed(uint uSeed)
	{
		m_uCurrent = uSeed;
	}

    public void MakeMoreRandom()
    {
        for ( int i = 0; i < 10; i++ )
        {
            int iBurn = Range(0, 10);
            for ( int j = 0; j < iBurn; j++ )
                Next();

            uint uNewSeed = (uint)(Next() ^ Next());
            Seed(uNewSeed);
        }
    }

    public float Range ( float fMin, float fMax)
    {
        uint n = Next();
        double result = n;
        result /= 4294967295.0; // 2^32  0.. 4294967295
        return UnityEngine.Mathf.Lerp(fMin, fMax, (float)result);
    }

    public int Range ( int iMin, int iMax)
    {
        uint n = Next();   // pseudo-random generation of numbers
        int wiggle = iMax - iMin;
        if ( wiggle == 0 )
            return iMin;

        // iMax is exclusive. For spans of 256 or less, the high 16 bits are used; for example,
        // with n=0x12345678 and wiggle 10, 0x1234=4660 gives iMin+0.
        if ( wiggle <= 256 )
            n = n >> 16;

        int r = iMin + (int)(n % wiggle);
        return r;
    }
}
