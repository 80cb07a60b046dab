using UnityEngine;
using UnityEngine.UI;

namespace Zalritor
{
    public class LoginPanel : MonoBehaviour
    {
        public static LoginPanel s;
        public enum LoginPanelMode { Login, NewAccount }
        public Text txtInfo;
        public InputField inputLogin;
        public InputField inputPass;
        public InputField inputNickname;
        public GameObject lockFormsObj;

        void Awake()
        {
            s = this;
        }

        public void SetMode(LoginPanelMode mode)
        {
        }
    }
}
