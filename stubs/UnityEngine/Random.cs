// Stand-in for the Unity engine (UnityEngine): Random, a number source.
namespace UnityEngine
{
    public sealed class Random
    {
        static readonly System.Random rng = new System.Random();

        // max exclusive; returns min when max <= min, as Unity.
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
    }
}
