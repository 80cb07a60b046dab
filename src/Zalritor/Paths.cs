/*
 * Publishes a list of path Transforms through a static reference that Awake sets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zalritor
{
    public class Paths : MonoBehaviour
    {
        public static Paths s;
        public List<Transform> points = new List<Transform>();

        void Awake()
        {
            s = this;
        }
    }
}
