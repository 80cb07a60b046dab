using UnityEngine;

namespace Zalritor
{
    public class mgChat : MonoBehaviour
    {
        public static mgChat s;
        public bool isFocused { get; private set; }

        void Awake()
        {
            s = this;
        }

        public void AddMessage(string text)
        {
        }

        public void startAddLobbyPlayer()
        {
        }

        public void startRemoveLobbyPlayer()
        {
        }
    }
}
