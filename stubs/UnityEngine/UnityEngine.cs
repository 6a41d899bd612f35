// A plain stand-in for the Unity engine, not the engine: it renders nothing and holds only the
// members that the game's scripts (src/) and the scene host (examples/MazeHost) call.
// Unity エンジンの代役 (エンジンそのものではない)。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }

    public class Transform
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal float yaw;    //Y軸まわりの向き(度)

        /// <summary>
        /// Moves along the object's own facing, as Unity's default Space.Self does. Yaw 90 turns
        /// +z (forward) into +x.
        /// </summary>
        public void Translate(float x, float y, float z)
        {
            double r = yaw * Math.PI / 180;
            position.x += (float)(x * Math.Cos(r) + z * Math.Sin(r));
            position.y += y;
            position.z += (float)(z * Math.Cos(r) - x * Math.Sin(r));
        }

        //呼び出し元はすべてY軸まわりの回転
        public void Rotate(float x, float y, float z)
        {
            // Only the y angle is kept and x and z are dropped, unlike Unity, which applies all
            // three axes.
            yaw += y;
        }
    }

    public class GameObject
    {
        /// <summary>
        /// The objects of the current scene, in the order they were made.
        /// </summary>
        public static List<GameObject> objects = new List<GameObject>();

        public string name;
        public Transform transform = new Transform();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            objects.Add(this);
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public void SetActive(bool value)
        {
            active = value;
        }

        public static GameObject Find(string name)
        {
            return objects.Find(o => o.active && o.name == name);
        }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            // The component is not recorded on the object, unlike Unity, where the GameObject
            // keeps its components.
            T c = new T();
            c.gameObject = this;
            return c;
        }
    }

    public class MonoBehaviour
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        //Start, Update などスクリプトのメソッドを名前で呼ぶ (無ければ何もしない)
        public void SendMessage(string methodName)
        {
            // Only this script is called, unlike Unity, which calls the method on every component
            // of the GameObject.
            Call(methodName);
        }

        /// <summary>
        /// Nothing is drawn, so the coroutine runs to its end at once.
        /// </summary>
        public void StartCoroutine(string methodName)
        {
            IEnumerator e = (IEnumerator)Call(methodName);
            while (e.MoveNext()) { }
        }

        private object Call(string methodName)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null) return null;
            return m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        public static GameObject Instantiate(GameObject original)
        {
            // Only position, scale, yaw and active state are copied, unlike Unity, which also
            // copies components and children.
            GameObject o = new GameObject(original.name + "(Clone)");
            o.transform.position = original.transform.position;
            o.transform.localScale = original.transform.localScale;
            o.transform.yaw = original.transform.yaw;
            o.SetActive(original.activeSelf);
            return o;
        }

        public static void Destroy(GameObject obj)
        {
            // Removal happens at once, unlike Unity, which destroys the object after the current
            // Update loop.
            if (obj != null) GameObject.objects.Remove(obj);
        }
    }

    public class WaitForSeconds
    {
        /// <summary>
        /// The time is ignored, so nothing waits.
        /// </summary>
        public WaitForSeconds(float seconds)
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public enum KeyCode
    {
        Space,
        C
    }

    public static class Input
    {
        /// <summary>
        /// The key the host pressed in this frame, by Unity's key names ("up", "space", "c"), or
        /// null.
        /// </summary>
        public static string key;

        public static bool GetKeyDown(string name)
        {
            return key == name;
        }

        public static bool GetKeyDown(KeyCode code)
        {
            return GetKeyDown(code.ToString().ToLower());
        }
    }

    public static class Application
    {
        public static bool quitRequested;   //終了の要求を記録するだけ。プロセスは終わらない

        public static void Quit()
        {
            quitRequested = true;
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> prefs = new Dictionary<string, string>();

        public static void SetString(string key, string value)
        {
            prefs[key] = value;
        }

        public static string GetString(string key)
        {
            string value;
            return prefs.TryGetValue(key, out value) ? value : "";
        }

        //メモリ上にだけ持つ
        public static void Save()
        {
        }
    }

    /// <summary>
    /// Public fields only, dictionaries left out, as Unity's JsonUtility does.
    /// </summary>
    public static class JsonUtility
    {
        private class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return objectType.GetFields(BindingFlags.Public | BindingFlags.Instance)
                    .Where(f => !typeof(IDictionary).IsAssignableFrom(f.FieldType))
                    .Cast<MemberInfo>().ToList();
            }
        }

        private static JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, settings);
        }

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }
    }

    public static class Random
    {
        //上限は含まない
        public static int Range(int min, int max)
        {
            return System.Random.Shared.Next(min, max);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static string loadedScene;   //読み込みを求められたシーン名

        //前のシーンのオブジェクトはなくなる
        public static void LoadScene(string sceneName)
        {
            loadedScene = sceneName;
            // This takes effect at once, unlike Unity, which completes the load in the next frame.
            GameObject.objects.Clear();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }
}
