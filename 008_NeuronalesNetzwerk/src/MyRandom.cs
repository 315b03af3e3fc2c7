/*
 * Pseudo-random helpers: Uniform1 and Uniform2 each keep the fractional part of a linear step from
 * their own seed, so they repeat exactly for the same seeds, and Normal and Exponential turn those
 * values into normal and exponential draws. EvolutionäreZufallszahlen draws integers from one
 * cryptographic byte for maxima below 256 and otherwise from a System.Random seeded with the
 * current millisecond.
 */
using System;

namespace NeuronalesNetzwerk
{
    class MyRandom
    {
        //<----------------------------------> Zufallsgen
        double m_uniform1 = 0.0, m_uniform2 = 0.0, m_normal = 0.0, m_exponential = 0.0;
        const double PI = 3.141592653589793;

        readonly Random m_random = new Random();

        public MyRandom(double init1, double init2) //ZufallsGenerator alt
        {
            m_uniform1 = init1;
            m_uniform2 = init2;
            m_normal = 0.0;
            m_exponential = 0.0;
            // Replaces the generator from the field initializer; a millisecond seed allows only
            // 1000 different sequences.
            m_random = new Random(System.DateTime.Now.Millisecond);

        }

        public double Uniform1()
        {
            // From 0.71036: 2001·0.71036 + 33333.333… = 34754.76369…, so the next value is about
            // 0.76369; for non-negative state the result stays in [0,1).
            m_uniform1 = 2001 * m_uniform1 + 33333.333333333336;
            m_uniform1 -= (int)(m_uniform1);
            return m_uniform1;

        }

        public double Uniform2()
        {
            m_uniform2 = 1701 * m_uniform2 + 33333.333333333336;
            m_uniform2 -= (int)(m_uniform2);
            return m_uniform2;
        }

        public double Normal(double mean, double sigma)
        {
            // Box-Muller with a natural logarithm. A zero uniform value makes the log infinite.
            m_normal = sigma * Math.Sqrt(-2 * Math.Log(Uniform1())) * Math.Sin(2 * PI * Uniform2()) + mean;
            return m_normal;
        }

        public double Exponential(double lambda)
        {
            // Adding 1e-12 keeps the log finite when Uniform1 returns 0; lambda 2 and a uniform
            // 0.5 give 0.5·ln 2 ≈ 0.347.
            m_exponential = -(1 / lambda) * Math.Log(Uniform1() + 0.1e-11);
            return m_exponential;
        }

        /// <summary>
        /// Liefert eine Evolutionär generierte Zufallszahl zwischen min und max
        /// </summary>
        /// <param name="min">Von</param>
        /// <param name="max">Bis</param>
        /// <returns>Rückgabewert ist eine Zufallszahl</returns>
        public int EvolutionäreZufallszahlen(int min, int max)


        {
            int result = 0;
            if (max < 256)
            {
                int bufSize = 1;
                var provider = new System.Security.Cryptography.RNGCryptoServiceProvider();
                byte[] buf = new byte[bufSize];
                provider.GetBytes(buf);
                // The byte is divided by 256/(max−min+1) and offset by min, so both bounds can
                // occur: min 10 and max 19 give 25.6, and byte 255 maps to 19.96, truncated to 19.
                // The full range 0 to 255 returns the byte unchanged.
                double faktor = 256.0 / ((byte)max - (byte)min + 1);
                if ((min > 0) || (max < 255))
                {
                    buf[0] = (byte)(buf[0] / faktor + min);
                }
                result = buf[0];
            }
            else
            {
                // Random.Next excludes max, so on this path the upper bound never occurs.
                return m_random.Next(min, max);
            }
            return result;
        }
    }
}
