/*
 * Holds the results screen's UI references, reachable through a static instance set in Awake: the
 * panel, message and countdown texts, and a row prefab with its parent.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalritor
{
    public class ResultsScreen : MonoBehaviour
    {
        public static ResultsScreen s;
        public GameObject mainPanel;
        public Text resultsMsgTxt;
        public Text countdownTxt;
        public GameObject playerResultPrefab;
        public Transform playerResultsParentTF;

        void Awake()
        {
            s = this;
        }
    }
}
