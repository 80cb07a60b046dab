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

        /// <summary>
        /// Switches phpLogin's form between logging in and creating an account; the nickname is
        /// only editable for a new account.
        /// </summary>
        public void SetMode(LoginPanelMode mode)
        {
            bool isNew = mode == LoginPanelMode.NewAccount;
            phpLogin.s.guiMode = isNew ? "newAccount" : "login";
            inputNickname.interactable = isNew;
        }
    }
}
