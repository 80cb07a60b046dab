using UnityEngine;
using UnityEngine.Networking;

namespace Zalritor
{
    /// <summary>
    /// The project's helpers and extension methods over Unity's types.
    /// </summary>
    public static class mgExtensions
    {
        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }

        /// <summary>
        /// A random offset within area times scale on each axis; flatY keeps it horizontal.
        /// </summary>
        public static Vector3 rnd(Vector3 scale, float area, bool flatY)
        {
            return new Vector3(Random.Range(-area, area) * scale.x,
                flatY ? 0f : Random.Range(-area, area) * scale.y,
                Random.Range(-area, area) * scale.z);
        }

        public static void DestroyChildren(Transform tf)
        {
            foreach (Transform child in tf)
                Object.Destroy(child.gameObject);
        }

        /// <summary>
        /// The vector with its y set to 0.
        /// </summary>
        public static Vector3 ClampY0(this Vector3 v)
        {
            return new Vector3(v.x, 0f, v.z);
        }

        public static Vector3 newY(this Vector3 v, float y)
        {
            return new Vector3(v.x, y, v.z);
        }

        /// <summary>
        /// Thousands separated by commas: 12345 gives "12,345".
        /// </summary>
        public static string commas(this int n)
        {
            return n.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture);
        }

        public static bool GetActive(this GameObject obj)
        {
            return obj.activeSelf;
        }

        public static string text(this UnityWebRequest www)
        {
            return www.downloadHandler.text;
        }

        public static bool hasError(this UnityWebRequest www)
        {
            return www.isNetworkError || www.isHttpError;
        }

        public static string text(this WWW www)
        {
            return www.text;
        }

        public static bool hasError(this WWW www)
        {
            return !string.IsNullOrEmpty(www.error);
        }

        public static bool isFinished(this WWW www)
        {
            return www.isDone;
        }
    }
}
