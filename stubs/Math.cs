// Stand-in for Unity's maths types (UnityEngine): vectors, colours, rectangles, layers and random numbers.
using System;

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

        public static Vector2 zero => default;
        public float sqrMagnitude => x * x + y * y;
        public float magnitude => MathF.Sqrt(sqrMagnitude);
        public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            var delta = target - current;
            return delta.magnitude <= maxDistanceDelta ? target : current + delta.normalized * maxDistanceDelta;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0f);
        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new(1f, 1f, 1f);
        public float sqrMagnitude => x * x + y * y + z * z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        /// <summary>
        /// Only x and y are printed here, whereas Unity's Vector3 also prints z.
        /// </summary>
        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    public record struct Vector3Int(int x, int y, int z)
    {
        public static Vector3Int right => new(1, 0, 0);
        public static Vector3Int left => new(-1, 0, 0);
        public static Vector3Int up => new(0, 1, 0);
        public static Vector3Int down => new(0, -1, 0);

        public static Vector3Int operator +(Vector3Int a, Vector3Int b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        /// <summary>
        /// Only x and y are printed, whereas Unity's Vector3Int prints all three components.
        /// </summary>
        public override string ToString() => $"({x}, {y})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion identity => new() { w = 1f };
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color HSVToRGB(float H, float S, float V)
        {
            float Channel(float n)
            {
                var k = (n + H * 6f) % 6f;
                return V - V * S * Mathf.Max(0f, Mathf.Min(Mathf.Min(k, 4f - k), 1f));
            }
            return new Color(Channel(5f), Channel(3f), Channel(1f));
        }

        public override string ToString() => $"RGBA({r:0.00}, {g:0.00}, {b:0.00}, {a:0.00})";
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public override string ToString() => $"(x:{x:0}, y:{y:0}, width:{width:0}, height:{height:0})";
    }

    public struct LayerMask
    {
        private static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new() { value = value };
        /// <summary>
        /// Only Unity's built-in layer slots are known here, so a layer name defined in the
        /// project's settings gives -1, whereas Unity would return that layer's index.
        /// </summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(_names, layerName);
    }

    public static class Mathf
    {
        public static float Min(float a, float b) => MathF.Min(a, b);
        public static float Max(float a, float b) => MathF.Max(a, b);
        public static float Abs(float f) => MathF.Abs(f);
        public static float Clamp(float value, float min, float max) => MathF.Max(min, MathF.Min(max, value));
        public static int Clamp(int value, int min, int max) => Math.Max(min, Math.Min(max, value));
        public static int FloorToInt(float f) => (int)MathF.Floor(f);
        /// <summary>
        /// A fixed absolute tolerance of 1e-6 is used, whereas Unity scales its tolerance with the
        /// larger magnitude of the two values, so large values compare differently here.
        /// </summary>
        public static bool Approximately(float a, float b) => MathF.Abs(a - b) < 1e-6f;
    }

    public static class Random
    {
        private static readonly System.Random _random = new();

        public static float value => (float)_random.NextDouble();

        public static Vector2 insideUnitCircle
        {
            get
            {
                var angle = value * 2f * MathF.PI;
                var radius = MathF.Sqrt(value);
                return new Vector2(MathF.Cos(angle), MathF.Sin(angle)) * radius;
            }
        }

        public static int Range(int minInclusive, int maxExclusive) => _random.Next(minInclusive, maxExclusive);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + value * (maxInclusive - minInclusive);

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax) =>
            Color.HSVToRGB(Range(hueMin, hueMax), Range(saturationMin, saturationMax), Range(valueMin, valueMax));
    }
}
