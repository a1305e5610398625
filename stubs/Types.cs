// Stand-in for the Unity engine: values, input, logging, renderers, physics, audio and UI components.
// Sprites and clips are blank placeholders with a name.
using System;
using System.Collections.Generic;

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

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    public struct Color
    {
        public float r, g, b;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>The upper bound is excluded.</summary>
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public enum KeyCode
    {
        Space
    }

    public static class Input
    {
        /// <summary>The axes that the start holds.</summary>
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>
        {
            ["Horizontal"] = 0,
            ["Vertical"] = 0
        };

        /// <summary>
        /// The held value is returned at once, without the smoothing Unity applies to keyboard
        /// axes.
        /// </summary>
        public static float GetAxis(string axisName) => axes[axisName];

        /// <summary>The console start holds no keys.</summary>
        public static bool GetKey(KeyCode key) => false;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class Sprite : Object
    {
        public Sprite(string name) => this.name = name;
    }

    public class AudioClip : Object
    {
        public readonly float length;

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1);
    }

    public class Collider2D : Component
    {
        /// <summary>
        /// Unity's Collider2D has no radius; here every collider is a circle of this radius.
        /// </summary>
        public float radius = 0.5f;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 position => new Vector2(transform.position.x, transform.position.y);

        /// <summary>
        /// Moves the transform at once, whereas Unity applies the move in the next physics step.
        /// </summary>
        public void MovePosition(Vector2 position) =>
            transform.position = new Vector3(position.x, position.y, transform.position.z);
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        double end;

        /// <summary>Until Stop or the clip's length has passed.</summary>
        public bool isPlaying => Time.time < end;

        public void Play() => end = Time.time + clip.length;

        public void Stop() => end = 0;
    }

    public class Canvas : Component
    {
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Button : Component
    {
    }

    public class Text : Component
    {
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
