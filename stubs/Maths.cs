// Stand-in for the Unity engine (not Unity's code): vectors, rotations and the maths the scripts use.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 down { get { return new Vector2(0, -1); } }
        public static Vector2 right { get { return new Vector2(1, 0); } }

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }

        public float magnitude { get { return (float)System.Math.Sqrt(x * x + y * y + z * z); } }

        /// <summary>
        /// The vector divided by its length; zero stays zero.
        /// </summary>
        public Vector3 normalized { get { float longueur = magnitude; return longueur > 0 ? this / longueur : zero; } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        private static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double demi = angle * System.Math.PI / 360;
            Vector3 a = (float)System.Math.Sin(demi) * axis.normalized;
            return new Quaternion(a.x, a.y, a.z, (float)System.Math.Cos(demi));
        }

        /// <summary>
        /// Rotates by z degrees around z, then x around x, then y around y.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, new Vector3(0, 0, 1));
        }

        /// <summary>
        /// The rotation that turns fromDirection onto toDirection, around the axis normal to both.
        /// </summary>
        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 a = fromDirection.normalized, b = toDirection.normalized;
            double cosinus = System.Math.Clamp(a.x * b.x + a.y * b.y + a.z * b.z, -1, 1);
            // For opposite directions this cross product is zero, so this stub returns roughly (0,
            // 0, 0, 0) rather than the 180° turn about a perpendicular axis that Unity gives.
            Vector3 axe = new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
            return AngleAxis((float)(System.Math.Acos(cosinus) * 180 / System.Math.PI), axe);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return System.Math.Abs(f); }
        public static int FloorToInt(float f) { return (int)System.Math.Floor(f); }

        /// <summary>
        /// t brought into [0, length).
        /// </summary>
        public static float Repeat(float t, float length)
        {
            return t - (float)System.Math.Floor(t / length) * length;
        }
    }

    public static class Random
    {
        private static System.Random generateur = new System.Random();

        public static void InitState(int seed) { generateur = new System.Random(seed); }

        /// <summary>
        /// An integer from minInclusive to maxExclusive - 1.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive) { return generateur.Next(minInclusive, maxExclusive); }

        /// <summary>
        /// value here is always below 1, so unlike Unity, whose float Range can return
        /// maxInclusive, this stub never returns it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) { return minInclusive + value * (maxInclusive - minInclusive); }

        public static float value { get { return (float)generateur.NextDouble(); } }
    }
}
