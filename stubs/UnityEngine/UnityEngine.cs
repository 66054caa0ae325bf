// Stand-in for the Unity engine, which is the host and is not rebuilt here: only the members this
// library, its example and its tests call. The "scene" is every GameObject created and its components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Writes to standard error, unlike Unity, which sends it to the Unity console and log;
        /// tests capture warnings by redirecting Console.Error.
        /// </summary>
        public static void LogError(object message) => Console.Error.WriteLine(message);

        public static void LogWarning(object message) => Console.Error.WriteLine(message);
    }

    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Only checks for a null reference, unlike Unity, where a destroyed object also converts
        /// to false.
        /// </summary>
        public static implicit operator bool(Object exists) => !ReferenceEquals(exists, null);

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        public static Object[] FindObjectsOfType(Type type) =>
            GameObject.Scene.SelectMany(gameObject => new Object[] { gameObject }.Concat(gameObject.Components))
                .Where(type.IsInstanceOfType).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> Scene = new List<GameObject>();

        internal readonly List<Component> Components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            Components.Add(component);
            return component;
        }

        public Component GetComponent(Type type) => Components.FirstOrDefault(type.IsInstanceOfType);

        /// <summary>
        /// Matches the name exactly, unlike Unity, which also accepts hierarchy paths with '/' and
        /// skips inactive objects.
        /// </summary>
        public static GameObject Find(string name) => Scene.FirstOrDefault(gameObject => gameObject.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public override string name => gameObject.name;
    }

    public class MonoBehaviour : Component { }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public static class Application
    {
        /// <summary>
        /// Only ever reports WindowsPlayer or LinuxPlayer from the operating system, unlike Unity,
        /// which reports the real platform, editors included.
        /// </summary>
        public static RuntimePlatform platform =>
            Environment.OSVersion.Platform == PlatformID.Win32NT ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;
    }
}
