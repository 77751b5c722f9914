// Stand-in for the Unity engine's values, assets, audio (logged) and Android.
using System;
using System.IO;

namespace UnityEngine;

/// <summary>
/// Equality is exact here, whereas Unity's == treats vectors a tiny distance apart as equal.
/// </summary>
public record struct Vector3(float x, float y, float z)
{
    public static Vector3 zero => new(0, 0, 0);
    public float magnitude => MathF.Sqrt(Dot(this, this));
    /// <summary>
    /// A zero vector gives NaN parts here, whereas Unity returns the zero vector.
    /// </summary>
    public Vector3 normalized => this * (1 / magnitude);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
}

public record struct Color(float r, float g, float b, float a)
{
    public static Color white => new(1, 1, 1, 1);
}

public class Sprite : Object { }

public class AudioClip : Object { }

public class WaitForFixedUpdate { }

public class CircleCollider2D : Behaviour { }

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public void Play() => Debug.Log(name + " plays");
    public void Pause() => Debug.Log(name + " pauses");
    public void PlayOneShot(AudioClip clip) => Debug.Log(name + " plays once");
}

// android_id is this machine's id.
public class AndroidJavaObject
{
    public static string DeviceId = File.ReadAllText("/etc/machine-id")[..16];
    public T Call<T>(string methodName, params object[] args) => (T)(object)this;
}

public class AndroidJavaClass : AndroidJavaObject
{
    public AndroidJavaClass(string className) { }
    public T GetStatic<T>(string fieldName) => (T)(object)this;
    public T CallStatic<T>(string methodName, params object[] args) => (T)(object)("android_id".Equals(args[1]) ? DeviceId : null);
}
