// Stand-in for Unity's Vector2, Vector3 and Quaternion, handing the math to System.Numerics.
using System;
using N = System.Numerics;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public float magnitude => ((N.Vector3)this).Length();
    /// <summary>
    /// Unity returns the zero vector when the vector is too small to normalize, but here a zero
    /// vector divides by a zero length and gives NaN components.
    /// </summary>
    public Vector3 normalized => N.Vector3.Normalize(this);
    public static implicit operator N.Vector3(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
    public static implicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => (N.Vector3)a + (N.Vector3)b;
    public static Vector3 operator -(Vector3 a, Vector3 b) => (N.Vector3)a - (N.Vector3)b;
    public static Vector3 operator *(Vector3 a, float f) => (N.Vector3)a * f;
    public static float Dot(Vector3 a, Vector3 b) => N.Vector3.Dot(a, b);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => N.Vector3.Lerp(a, b, Math.Clamp(t, 0, 1));
    public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
}

public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0, 0, 0, 1);
    public static implicit operator N.Quaternion(Quaternion q) => new N.Quaternion(q.x, q.y, q.z, q.w);
    public static implicit operator Quaternion(N.Quaternion q) => new Quaternion(q.X, q.Y, q.Z, q.W);
    public static Quaternion operator *(Quaternion a, Quaternion b) => (N.Quaternion)a * (N.Quaternion)b;
    public static Vector3 operator *(Quaternion q, Vector3 v) => N.Vector3.Transform(v, q);
    public static Quaternion Inverse(Quaternion q) => N.Quaternion.Inverse(q);
    public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => N.Quaternion.Lerp(a, b, Math.Clamp(t, 0, 1));

    // Unity applies Z, then X, then Y: the same order as yaw-pitch-roll.
    public static Quaternion Euler(float x, float y, float z) =>
        N.Quaternion.CreateFromYawPitchRoll(y * Deg, x * Deg, z * Deg);

    public Vector3 eulerAngles
    {
        get
        {
            float ex = MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1));
            float ey = MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
            float ez = MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
            return new Vector3(Angle(ex), Angle(ey), Angle(ez));
        }
    }

    /// <summary>
    /// Unity returns identity for a zero forward, but here a zero forward, or one parallel to the Y
    /// axis, makes the cross product zero and gives NaN.
    /// </summary>
    public static Quaternion LookRotation(Vector3 forward)
    {
        N.Vector3 f = N.Vector3.Normalize(forward), r = N.Vector3.Normalize(N.Vector3.Cross(N.Vector3.UnitY, f)), u = N.Vector3.Cross(f, r);
        return N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(r.X, r.Y, r.Z, 0, u.X, u.Y, u.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1));
    }

    const float Deg = MathF.PI / 180;
    static float Angle(float rad) => (rad / Deg % 360 + 360) % 360;
}
