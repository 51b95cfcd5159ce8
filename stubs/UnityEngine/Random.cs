// Stand-in for Unity's Random (engine not available here). The same seed gives the same run.
namespace UnityEngine
{
	public static class Random
	{
		static int s_seed;
		static uint s0, s1, s2, s3;

		// Each start seeds from the clock, as the engine does (tests set their own seed).
		static Random() { seed = (int)System.DateTime.Now.Ticks; }

		/// <summary>Setting the seed restarts the sequence.</summary>
		public static int seed
		{
			set
			{
				s_seed = value;
				s0 = (uint)value;
				s1 = s0 * 1812433253u + 1u;
				s2 = s1 * 1812433253u + 1u;
				s3 = s2 * 1812433253u + 1u;
			}
		}

		static uint Next()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1; s1 = s2; s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		/// <summary>0..1, both ends included.</summary>
		public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }

		/// <summary>min..max, both included; min greater than max gives a value between them too.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }

		/// <summary>min included, max excluded; min greater than max gives (max, min]; equal gives min.</summary>
		public static int Range(int min, int max)
		{
			if (min < max) return (int)(min + (long)(Next() % (uint)((long)max - min)));
			if (min > max) return (int)(min - (long)(Next() % (uint)((long)min - max)));
			return min;
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = Range(0f, Mathf.PI * 2f);
				float r = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r);
			}
		}
	}
}
