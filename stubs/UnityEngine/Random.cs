// Stand-in for the Unity engine (UnityEngine): Random, a seeded number source.
namespace UnityEngine
{
    public sealed class Random
    {
        static System.Random rng = new System.Random();
        static int mSeed;

        public static int seed
        {
            get { return mSeed; }
            set { mSeed = value; rng = new System.Random(value); }
        }
        public static float value { get { return (float)rng.NextDouble(); } }

        // max exclusive; returns min when max <= min, as Unity.
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        // both ends inclusive.
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
    }
}
