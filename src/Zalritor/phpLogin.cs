/*
 * Runs the splash-screen login. Awake builds the server URLs from the host settings. Start fetches
 * a Photon AppID and region, and on success init shows the login panel while FixedUpdate keeps
 * retrying the Photon connection. Update copies the panel's fields into the static form strings
 * and keeps the form hidden or locked until Photon connects. startLogin or playAsGuest then post
 * the form in Login, which parses the "~"-separated reply and sets the static logged flag; that
 * flag also publishes NetworkStatus. Player stats are static, and updateXPstats derives level,
 * rank requests and spendable bucks from curXP and per-car upgrade levels stored in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace Zalritor
{
    public class phpLogin : MonoBehaviour {
        public static bool useIdNet = false;
        [HideInInspector]
        public bool newIdNetAccount = false;
        Game g;
        public Rect quitBtnRect = new Rect(0, 145, 300, 28);

        public int width = 250;
        public int formTextWidth = 300;
        public int height = 170;
        public float PanelX, PanelY;
        public float statusBoxX = 1.00f;
        public float statusBoxXidnet = 1.14f;
        public float statusBoxY = 0.5f;
        public string guiMode = "login";
        /// <summary>
        /// Holds the login id the server returns for a guest. When it is non-empty, rank and
        /// country-code requests send it instead of formLogin, and logout also forgets the saved
        /// login.
        /// </summary>
        public static string loggedWithIP = "";
        public static bool isGuest = false;
        /// <summary>
        /// While true, Update shows the lock overlay and stops reading the input fields. Login sets
        /// it during its request and on several results.
        /// </summary>
        public static bool lockForms = false;
        [HideInInspector]
        public string formText = "";
        string assignNickname = "";
        public GUISkin customSkin;
        WWW www;

        public static string phpPath;
        public static string phpChatPath;
        public static string URL_reportPlayer;
        public static string URL_getPhotonAppID;
        public static string URL_playerUpdate;
        public static string URL_getLeaders;
        public static string URL_getRank;
        public static string URL_playerSetCountryCode;

        public static int curXP = 0;
        public static int initXP = 0;
        /// <summary>
        /// Holds the XP value of the last rank request. The -1 reset makes the next updateXPstats
        /// call request the rank again.
        /// </summary>
        public static int updateXPstats_prevXP = -1;
        /// <summary>
        /// Comes from the third reply field; a value of 1 marks the player as chat banned.
        /// </summary>
        public static int accountStatusNum = 0;
        public static bool chatBanned = false;
        
        /// <summary>
        /// Counts physics steps spent disconnected after the AppID arrived. It resets whenever
        /// Photon is connected.
        /// </summary>
        int cPhotonConnectAttempt = 0;

        private static bool _logged = false;
        /// <summary>
        /// Every assignment goes through the setter, so NetworkStatus gets Connected or
        /// NotConnected and its handler fires each time.
        /// </summary>
        public static bool logged{
            get{return _logged;}
            private set{_logged=value; NetworkStatus.curStatus = _logged?NetStatus.Connected:NetStatus.NotConnected;}
        }

        public static string formLogin = "";
        public static string formNickname = "";
        public static string formPassword = "";
        
        public static string hash = "YOUR_LOGIN_HASH";
        public static string savedLogin = "";
        public static int curLevel=0;
        public static int curRank=0;
        public static int xp=0;
        public static int xpNeeded=0;
        public static int curMotorBucks=0;
        public static int totalMotorBucks=0;
        public static int curTecsiBucks=0;
        public static int playerIDnum=0;

        /// <summary>
        /// Static methods use this instance to start coroutines and to re-run init on logout.
        /// </summary>
        public static phpLogin _phpLogin;
        public static SplashUI splashUI;
        public static phpLogin s;
        bool hasPhotonAppID = false, isUnableToConnect = false, waitingForPhotonConnect = false;
        bool pressingEnter = false;
        float timeOfLastLoginAttempt = 0f;

        void Awake(){
            s = this;
            useIdNet=false;
            // With host "h", this gives "h/games/<title>/<phpFolder>/". Every endpoint below
            // appends a script name to it.
            phpPath = GameData.s.settings.host + "/games/" + Game.title + "/" + Game.phpFolder + "/";
            phpChatPath = phpPath;

            URL_getPhotonAppID = phpPath + "getPhotonAppIDregion.php";
            URL_reportPlayer = phpPath + "reportPlayer.php";
            URL_playerUpdate = phpPath + "playerUpdate.php";
            URL_getLeaders = phpPath + "getLeaders.php";
            URL_getRank = phpPath + "getRank.php";
            URL_playerSetCountryCode = phpPath + "playerSetCountryCode.php";

            guiMode = "login";
            newIdNetAccount = false;
            _phpLogin = FindObjectOfType(typeof(phpLogin)) as phpLogin;
            splashUI = FindObjectOfType(typeof(SplashUI)) as SplashUI;
            if (useIdNet){
                guiMode = "loginIDNET";
            }
            g = Game.s;
        }

        void Start(){
            if(!logged){
                // Assigning false through the setter still publishes NotConnected, so listeners
                // see a status at startup.
                logged = false;
            }
            StartCoroutine(getPhotonAppID());
        }

        IEnumerator getPhotonAppID(){
            print("getPhotonAppID: " + URL_getPhotonAppID);
            WWW www = new WWW(URL_getPhotonAppID);
            // Polls once per frame until the request completes.
            while (!www.isFinished()) {
                yield return null;
             }
     
             if (www.hasError()) {
                Debug.LogError("www error: " + www.error + ":" + www.text());
                unableToConnect(www.error);
             }else{
                // The reply is read as "AppID~region", so "abc~eu" sets AppID "abc" and the eu
                // region. A reply with fewer than two fields is treated as malformed.
                string[] receivedData = www.text().Split("~"[0]);
                if(receivedData.Length>1){
                    PhotonNetwork.PhotonServerSettings.AppID = receivedData[0];
                    PhotonNetwork.PhotonServerSettings.PreferredRegion = getCloudRegionByName(receivedData[1]);
                    // This flag gates the retry loop in FixedUpdate, so no Photon connection is
                    // attempted before the AppID is known.
                    hasPhotonAppID = true;
                    print("AppID: " + PhotonNetwork.PhotonServerSettings.AppID);
                    print("PreferredRegion: " + PhotonNetwork.PhotonServerSettings.PreferredRegion);
                    init();
                }else{
                    unableToConnect("Malformed photon region data");
                }
            }
            www.Dispose();
            www = null; 
        }

        void unableToConnect(string cause){
            isUnableToConnect = true;
            LoginPanel.s.txtInfo.text = "Cannot connect!\nPlease try again later\nSupport: support@gamestudio.example\nCause: " + cause;
            // After seven seconds the Splash scene reloads, which starts the whole sequence over.
            Invoke("reloadScene",7); 
        }

        void reloadScene(){
            SceneManager.LoadScene("Splash");
        }

        CloudRegionCode getCloudRegionByName(string regionName){
            switch(regionName){
             case "eu" : return CloudRegionCode.eu;
             case "us" : return CloudRegionCode.us;
             case "asia" : return CloudRegionCode.asia;
             case "jp" : return CloudRegionCode.jp;
             case "au" : return CloudRegionCode.au;
             case "usw" : return CloudRegionCode.usw;
             case "sa" : return CloudRegionCode.sa;
             case "cae" : return CloudRegionCode.cae;
             case "kr" : return CloudRegionCode.kr;
             // Any unknown or empty region name falls back to us.
             default : return CloudRegionCode.us;
             }
        }

        public void init(){
            LoginPanel.s.gameObject.SetActive(true);
            // Single player skips the server: the player counts as logged in right away, as a
            // guest.
            if(Game.isSinglePlayer){
                logged = true;
                print("logged=" + logged); 
                isGuest = true;
            }else{
                showWelcome();
            }
            if (!useIdNet){
                // Prefills the login last saved by a successful non-IP login.
                formLogin = PlayerPrefs.GetString("savedLogin");
                LoginPanel.s.inputLogin.text = formLogin;
            }
            // UnityEngine.Random.Range with ints excludes the maximum, so names run from "Noob
            // 1000" to "Noob 9998".
            assignNickname="Noob " + Random.Range(1000,9999);
            PhotonNetwork.playerName = assignNickname;
            LoginPanel.s.inputNickname.text = assignNickname;
            // When already logged in, for example in single player, the player joins lobby chat at
            // once.
            if(logged){mgChat.s.startAddLobbyPlayer();}
        }

        void showWelcome(){
            LoginPanel.s.SetMode(LoginPanel.LoginPanelMode.Login);
            formText = "Welcome to " + GameData.s.settings.displayTitle + " !";
        }

        void FixedUpdate(){
            if(Game.isSinglePlayer || isUnableToConnect){return;}

            if(hasPhotonAppID && !PhotonNetwork.connected){
                cPhotonConnectAttempt++;
                // With Unity's default 0.02 s fixed step, 700 steps is about 14 seconds of failed
                // connecting before the scene reloads.
                if(cPhotonConnectAttempt == 700){     //  connection failed, reload scene
                    if(PhotonNetwork.connectionState != ConnectionState.Disconnecting){PhotonNetwork.Disconnect();}
                    reloadScene();
                    return;
                }
                
                // A connect is sent only when the state is fully Disconnected, and only on step 1
                // or every 120th step. That gives attempts at steps 1, 120, 240, 360, 480 and 600
                // before the reload at 700.
                if(PhotonNetwork.connectionState != ConnectionState.Connecting && 
                   PhotonNetwork.connectionState != ConnectionState.InitializingApplication && 
                   PhotonNetwork.connectionState != ConnectionState.Disconnecting && 
                        (cPhotonConnectAttempt <= 1 || cPhotonConnectAttempt%120==0) && 
                            PhotonNetwork.connectionState == ConnectionState.Disconnected ){
                    PhotonNetwork.ConnectUsingSettings(Game.gameVersion);
                }
            }else{
                // Also runs before the AppID arrives, so the count starts only once connecting is
                // possible.
                cPhotonConnectAttempt=0;
            }
        }

        /// <summary>
        /// Uses the email as both login and password, stores the nickname, then posts the login.
        /// </summary>
        public void initializeIDnetUser(string _email, string _nickname){
            formText = "...Connecting...";
            formLogin = _email;
            formPassword = _email;
            formNickname = _nickname;
            PlayerPrefs.SetString("nickname", _nickname);
            
            StartCoroutine(Login());
        }
        
        void OnGUI(){
            pressingEnter = (Event.current.type == EventType.keyDown && Event.current.keyCode == KeyCode.Return);
        }

        void Update(){
            if(isUnableToConnect){return;}

           // Once logged in, or in single player, the panel is hidden and no form work is done.
           if(logged || Game.isSinglePlayer){
                if(LoginPanel.s.gameObject.activeSelf){
                    LoginPanel.s.gameObject.SetActive(false);
                }
                return;
            }else{
                if(!LoginPanel.s.gameObject.activeSelf){
                    LoginPanel.s.gameObject.SetActive(true);
                }
            }

            // The text shown here is the one set on earlier frames, so a status change appears one
            // frame later.
            LoginPanel.s.txtInfo.text = formText;
            if(!PhotonNetwork.connected){
                // Remembering the wait makes the welcome text replace the connection-state text as
                // soon as Photon connects.
                waitingForPhotonConnect = true;
                formText = "" + PhotonNetwork.connectionState;
                return;
            }else{
                cPhotonConnectAttempt=0;
                if(waitingForPhotonConnect){
                    waitingForPhotonConnect = false;
                    showWelcome();
                }
            }
            if(lockForms){
                LoginPanel.s.lockFormsObj.SetActive(true);
                return;
            }else{
                LoginPanel.s.lockFormsObj.SetActive(false);
            }

            switch(guiMode) {
            case "login":{
                formLogin = LoginPanel.s.inputLogin.text;
                // Keeps only ASCII letters, digits and spaces, so "ab_c!1" becomes "abc1".
                // formLogin holds the raw text for this frame and the cleaned text from the next
                // frame on.
                LoginPanel.s.inputLogin.text = Regex.Replace(formLogin, @"[^a-zA-Z0-9 ]", "");  
                formPassword = LoginPanel.s.inputPass.text;
                LoginPanel.s.inputPass.text = Regex.Replace(formPassword, @"[^a-zA-Z0-9 ]", ""); 
            }break;
            case "newAccount":{
                formLogin = LoginPanel.s.inputLogin.text;
                LoginPanel.s.inputLogin.text = Regex.Replace(formLogin, @"[^a-zA-Z0-9 ]", "");
                formPassword = LoginPanel.s.inputPass.text;
                LoginPanel.s.inputPass.text = Regex.Replace(formPassword, @"[^a-zA-Z0-9 ]", "");
                assignNickname = LoginPanel.s.inputNickname.text;
                // Nicknames of zero or one character are written back unchanged and not stored.
                if( assignNickname.Length > 1){
                    assignNickname = Badwords.CleanNickname(assignNickname);
                    LoginPanel.s.inputNickname.text = assignNickname;
                    if(assignNickname.Length == 0){
                        assignNickname = "";
                    }else{
                        string pTrimNickname = assignNickname.Trim();
                        // Short names are padded so they reach three characters: "Al" is stored as
                        // "-Al-".
                        if(pTrimNickname.Length<3){
                            pTrimNickname = "-" + pTrimNickname + "-";
                        }
                        formNickname = pTrimNickname;
                        PlayerPrefs.SetString("nickname", pTrimNickname); 
                    }   
                }
                LoginPanel.s.inputNickname.text = assignNickname;                       
            }break;
            }
        }

        /// <summary>
        /// Clears the credentials and marks the session as a guest, so Login posts "Guest"/"Guest"
        /// and asks the server for a nickname.
        /// </summary>
        public void playAsGuest(){
            curXP = 0;
            formLogin = "";
            formPassword = "";
            lockForms = true;
            isGuest = true;
            startLogin();
        }

        public void startLogin(){
            StartCoroutine(Login());
        }
        
        IEnumerator Login(){
            print("Login()");
            formText = "...Connecting...";
            // A second Login while already logged in only refreshes the UI and opens the lobby.
            if(logged){
                print("WARNING:  Already logged in!  (ABORT)");
                splashUI.updateUI();
                splashUI.showLobby();
                yield break;
            }

            lockForms = true;
            if(guiMode != "newAccount"){
                // Except when creating an account, attempts are spaced at least 5 s apart, checked
                // once a second. An attempt at t=10 followed by one at t=12 proceeds at t=15. A
                // zero time means no earlier attempt.
                while(timeOfLastLoginAttempt > 0 && Time.time - timeOfLastLoginAttempt < 5){
                    print("WAITING FOR 5 SECONDS BEFORE CALLING ANOTHER LOGIN()...");
                    formText = "...Connecting...";
                    yield return new WaitForSeconds(1f);
                }
            }

            timeOfLastLoginAttempt = Time.time;
            WWWForm form = new WWWForm();
            form.AddField("hash", hash);
            if(isGuest){
                form.AddField("formLogin", "Guest");
                form.AddField("formPassword", "Guest");
                form.AddField("requestNickname", "1");
            }else{
                form.AddField("formLogin", formLogin);
                form.AddField("formPassword", formPassword);
                form.AddField("formNickname", formNickname);
                print("AddField:formNickname=" + formNickname);
            }
            // The one-shot account-creation flag overrides the current guiMode.
            if(newIdNetAccount){
                form.AddField("guiMode", "newAccount");
                newIdNetAccount = false;
            }else{
                form.AddField("guiMode", guiMode);
            }
            
            print(phpPath + "playerLogin.php");
            UnityWebRequest www = UnityWebRequest.Post(phpPath + "playerLogin.php", form);
            // Turning off chunked transfer and the Expect: 100-continue handshake sends the form
            // as a single plain POST.
            www.chunkedTransfer = false;
            www.useHttpContinue = false;
            yield return www.SendWebRequest(); 

            print("www.downloadHandler.text=" + www.downloadHandler.text);
            // Forms unlock once any reply or error arrives. Success paths below lock them again
            // while switching to the lobby.
            lockForms = false;
            if(www.hasError()) {
                print("www.error=" + www.error + "   :   www.text()=" + www.text());
                
                formText = "Cannot Connect! (Sorry)\nEmail support at: support@gamestudio.example\n";
                www.Dispose();
                yield break;
            } else {
                // A reply with at least two "~" fields counts as player data. Anything else is a
                // status word handled by the switch below.
                if(readSavedPlayerData(www.text())){
                    // The login is remembered only for accounts that are not IP-based.
                    if(loggedWithIP.Length == 0){
                        PlayerPrefs.SetString("savedLogin", formLogin);
                    }
                    if(formNickname.Length>0){
                        formText = "Welcome Back, " + formNickname + "!";
                    }else{formText = "";}
                    formText += "\n...Connecting...";
                    lockForms = true;
                    yield return new WaitForSeconds(1f);
                    if(isGuest){
                        // A guest login succeeds only when the raw reply has at least seven
                        // characters. The session then switches to the server-issued id and stops
                        // being a guest. Shorter replies leave logged false and clear
                        // loggedWithIP.
                        if(www.text().Length >= 7){
                            www.Dispose();
                            formLogin = loggedWithIP;
                            formPassword = loggedWithIP;
                            Game.login = loggedWithIP;
                            logged = true;
                            isGuest = false;
                            // Resetting the time lets the next Login skip the 5 s wait.
                            timeOfLastLoginAttempt = 0f;
                        }else{
                            if(www.text()=="banned"){
                                formText = "PROBLEM!\nYou have been banned!\nContact: support@gamestudio.example";
                                isGuest = false;
                                logged = false;
                                loggedWithIP = "";
                                lockForms = true;
                                yield break;
                            }
                            print("WARNING: www.text()==" + www.text());
                            loggedWithIP = "";

                        }
                    }else{
                        print("logged in:   www.text()=" + www.text());
                        logged = true;
                        isGuest = false;
                        Game.login = formLogin;
                    }
                    // On success the XP stats, country code, lobby chat and splash UI are all
                    // updated.
                    updateXPstats();
                    StartCoroutine(savePlayerCountryCode());
                    mgChat.s.startAddLobbyPlayer();
                    if(splashUI){
                        splashUI.updateUI();
                        splashUI.showLobby();
                    }
                    www.Dispose();
                    yield break;
                }
                
                print("readSavedPlayerData returned false!");
                print("formNickname=" + formNickname);
                print("www.text()=" + www.text());
                // The whole reply is compared against fixed status words. Each word sets the
                // message shown in the panel.
                switch(www.text()){
                case "banned"           : {formText = "PROBLEM!\nYou have been banned!\nContact: support@gamestudio.example";
                                       isGuest = false;
                                       logged = false;
                                       loggedWithIP = "";
                                       lockForms = true;
                                       yield break;}
                case "missingLoginOrPass":{formText = "PROBLEM!\nYou must enter your Login and Password!";}break;    
                case "wrongPassword": {formText = "PROBLEM!\nYour Login or Password is wrong!";
                                       formPassword = "";}break;
                // With useIdNet, an unknown account is created right away by running Login again
                // in newAccount mode, which skips the 5 s wait.
                case "noAccount"        : {if(useIdNet){
                                            print("noAccount, so Create new account:" + formLogin + ":" + formNickname);
                                            guiMode = "newAccount";
                                            startLogin();
                                            yield break;
                                      }else{
                                          formPassword = "";
                                            formText = "PROBLEM!\nWe cannot find that Login.\nHave you created an account?";}}break;                 
                // After the server creates an IP-based account, Login runs again as a guest to
                // fetch its data.
                case "createdIPAccount" :   {guiMode = "login";
                                                www.Dispose();
                                                StartCoroutine(Login());
                                                yield break;}
                // A new account saves its login and trimmed nickname, waits a second with the
                // forms locked, then enters the lobby like a normal login.
                case "createdAccount"   : {formText = "Welcome To " + GameData.s.settings.displayTitle +"!";
                                       PlayerPrefs.SetString("savedLogin", formLogin);
                                       PlayerPrefs.SetString("nickname", formNickname.Trim()); 
                                       curXP=0;
                                        if(formLogin!=null && formLogin.Length>0){PhotonNetwork.playerName = formLogin;}
                                       lockForms = true;
                                       yield return new WaitForSeconds(1f);
                                       logged = true;
                                       isGuest = false;
                                       updateXPstats();
                                       mgChat.s.startAddLobbyPlayer();
                                       splashUI.showLobby();
                                       StartCoroutine(savePlayerCountryCode());}break; 
                case "accountAlreadyExists" : {formText = "PROBLEM!\nThat Login ID already exists!\n(Please choose another)";}break;       
                // Clears the nickname in the field, the form and PlayerPrefs, so a new one must be
                // typed.
                case "nicknameTaken"    : {formText = "PROBLEM!\nNickname \"" + formNickname +"\" already exists!\n(Please choose another)"; 
                                       formNickname = "";
                                        LoginPanel.s.inputNickname.text = "";
                                       PlayerPrefs.SetString("nickname", ""); }break;
                // Unrecognised replies leave "...Connecting..." showing, with the forms unlocked.
                default  : {
                            }break;
                }
                www.Dispose();
            }
        }//Login()


        /// <summary>
        /// First zeroes XP, rank and level so a failed parse leaves no stale stats. Account replies
        /// read "nickname~xp~status": "p1~250~1" gives nickname p1, 250 XP and chatBanned true.
        /// Guest replies read "id~xp~nickname", and the nickname field is blanked after use so it
        /// is not parsed as a status.
        /// </summary>
        bool readSavedPlayerData(string webdata){
            curXP=0;
            xp=0;
            xpNeeded=0;
            initXP=0;
            
            curRank=0;
            Game.curRank=curRank;
            
            curLevel=0;
            Game.curPlayerLevel=curLevel;
            updateXPstats_prevXP=-1;
            PhotonNetwork.playerName = formLogin;

            string[] values = webdata.Split("~"[0]);
            if(values.Length>1){
                if(values[0]!=null && values[0].Length>0){
                    if(isGuest){
                        loggedWithIP=values[0];
                        if(values.Length>=3){
                            if(values[2].Length>0){
                                assignNickname = values[2];
                                values[2]="";
                            }
                        }
                        formNickname = assignNickname;
                        PlayerPrefs.SetString("nickname", assignNickname);
                    }else{
                        // With useIdNet, the nickname already in the form replaces the server's
                        // first field.
                        if(useIdNet){values[0] = formNickname;}
                        PlayerPrefs.SetString("nickname", values[0]);
                        formNickname = values[0];
                        print("values[0]=" + values[0]);
                    }
                }else{
                    print("WARNING!  nickname data is missing!");
                }

                if(values.Length>1 && values[1].Length>0){
                    // int.Parse throws a FormatException on a non-numeric field, which ends the
                    // calling coroutine.
                    initXP = int.Parse(values[1]);
                    print("FOUND initXP:" + initXP);
                    curXP = initXP;
                    updateXPstats();
                    if(values.Length>2 && values[2].Length>0){
                        accountStatusNum=int.Parse(values[2]);
                        chatBanned = (accountStatusNum==1)? true : false;
                        print("accountStatusNum=" + accountStatusNum);
                        print("chatBanned=" + chatBanned);
                    }
                }else{
                    initXP = 0;
                    print("xp data is missing! RESET initXP=" + initXP);
                }
                
                return true;
            }else{
                print("No Values found for:" + loggedWithIP);
                print("webdata=" + webdata);
                print("values.Length=" + values.Length);
                return false;
            }

        }
         
        /// <summary>
        /// Asks the server for the player's rank, sending the guest's IP-based id when there is no
        /// typed login. The reply must be a plain integer.
        /// </summary>
        public static IEnumerator UpdateRank(){
            WWWForm getrankForm = new WWWForm();
            if(formLogin.Length==0 && loggedWithIP.Length>0){
                getrankForm.AddField("loginName", loggedWithIP);
            }else{
                getrankForm.AddField("loginName", formLogin);
                print("getRank for: " + formLogin);
            }
            UnityWebRequest www = UnityWebRequest.Post(URL_getRank, getrankForm);
            www.chunkedTransfer = false;
            www.useHttpContinue = false;
            yield return www.SendWebRequest(); 
            if(www.hasError()) {
                print(www.error);
                www.Dispose();
                yield break;
            }else{
                int result = int.Parse(www.text());
                www.Dispose();
                curRank=result; 
                Game.curRank=curRank;
                if(splashUI){
                    splashUI.updateUI();
                }
            }
        }

        /// <summary>
        /// Clears the credentials and logged state. An IP-based session also forgets its login. The
        /// panel and splash screen are then re-initialised.
        /// </summary>
        public static void logout(){
            formPassword="";
            isGuest = false;
            logged = false;
            lockForms = false;
            initXP = 0;
            if(loggedWithIP.Length>0){
                loggedWithIP="";
                formLogin = "";
                savedLogin = null;
            }
            LoginPanel.s.inputPass.text = "";
            LoginPanel.s.inputLogin.text = "";
            LoginPanel.s.inputNickname.text = "";
            Game.login = "";
            _phpLogin.init();
            splashUI.init();
            _phpLogin.guiMode = "login";
        }

        public static void updateXPstats(){
            // Skips the update while formLogin is still the literal "Guest".
            if(formLogin == "Guest"){
                print("ABORT updateXPstats, waiting for formLogin...");
                return;
            }
            xp = curXP;
            xpNeeded = Game.calcXPNeededForNextLevel();
            curLevel = Game.calcLevel(xp);

            // A rank request is started only in multiplayer, and only when XP changed since the
            // last call.
            if(!Game.isSinglePlayer && curXP != updateXPstats_prevXP && _phpLogin != null){
                _phpLogin.StartCoroutine(UpdateRank());
            }

            updateXPstats_prevXP = xp;
            int n = curLevel;
            // Bucks grow triangularly with level. At level 3, with startCash 100 and bucksPerLevel
            // 10, the total is 100 + 6 × 10 = 160. n(n+1) is always even, so the floor drops
            // nothing.
            totalMotorBucks = GameData.s.settings.startCash + Mathf.FloorToInt(n*(n+1)/2f) * GameData.s.settings.bucksPerLevel;
            
            curMotorBucks = 0;
            // Spendable bucks are computed only for a chosen car above 0. If spending exceeds the
            // total, that car's upgrades are zeroed and the full total is restored.
            if(Game.chosenCarNum>0){
                curMotorBucks = totalMotorBucks - getTotalBucksSpent();
                if(curMotorBucks<0){
                    print("RESETTING UPGRADES!");
                    resetCurUpgrades();
                    curMotorBucks = totalMotorBucks;
                }
            }
            
            Game.curPlayerLevel = curLevel;

            Game pGame = Game.s;
            if(pGame!=null && pGame.client!=null){
                pGame.client.assignLevel(xp);
            }

            if(splashUI){
                splashUI.updateUI();
            }
        }//updateXPstats()
        
        /// <summary>
        /// Upgrade levels are stored under "login.car.upgrade" keys, and missing keys read as 0. A
        /// level of 3 adds the costs for levels 2, 1 and 0.
        /// </summary>
        public static int getTotalBucksSpent(){
            int totalSpent = 0;
            for(int i=1;i<=Game.totalUpgrades;i++){
                string upgradeKey = formLogin + "." + Game.chosenCarNum + "." + i;
                int m = 0;
                int n = PlayerPrefs.GetInt(upgradeKey);
                for (int j = m + n; j > m; j--) {
                    totalSpent += Game.costForUpgrade(j - 1);
                }
            }
            return totalSpent;
        }
        
        public static void resetCurUpgrades(){
            for(int i=1;i<=Game.totalUpgrades;i++){
                PlayerPrefs.SetInt(formLogin + "." + Game.chosenCarNum + "." + i, 0);
            }
        }

        /// <summary>
        /// Calls updateXPstats first, which may reset upgrades. It then returns the levels
        /// dot-terminated, like "2.0.1." for three upgrades.
        /// </summary>
        public static string getUpgradesTxt(){
            string pTxt = "";
            updateXPstats();
            for(int i=1;i<=Game.totalUpgrades;i++){
                string pKey = formLogin + "." + Game.chosenCarNum + "." + i;
                pTxt += PlayerPrefs.GetInt(pKey) + ".";
            }
            return pTxt;
        }
        
        /// <summary>
        /// Reads back the format of getUpgradesTxt. The trailing empty field is never indexed.
        /// Input with fewer fields than totalUpgrades throws.
        /// </summary>
        public static int[] getUpgradesList(string upgradesTxt){
            int[] pList = new int[Game.totalUpgrades];
            for(int i=1;i<=Game.totalUpgrades;i++){
                string pStr = upgradesTxt.Split("."[0])[i-1];
                pList[i-1]=  int.Parse(pStr);
            }
            return pList;
        }

        /// <summary>
        /// Posts the saved country code only when it is exactly two characters long. Errors are
        /// only logged.
        /// </summary>
        IEnumerator savePlayerCountryCode(){
            string countryCodeTxt = PlayerPrefs.GetString("CountryCode").Trim();
            if(countryCodeTxt.Length != 2){
                print("WARNING: countryCodeTxt:" + countryCodeTxt + " is missing.  (ABORT)");
                yield break;
            }
            WWWForm form = new WWWForm();
            if(loggedWithIP.Length>0){
                form.AddField("login", loggedWithIP);
            }else{
                form.AddField("login", formLogin);
            }
            form.AddField("countryCode", countryCodeTxt);
            UnityWebRequest www = UnityWebRequest.Post(URL_playerSetCountryCode, form);
            www.chunkedTransfer = false;
            www.useHttpContinue = false;
            yield return www.SendWebRequest(); 
            if(www.hasError()) {
                print("countryCode DB ERROR:" + www.error + ":" + www.text());
            }
            www.Dispose();
        }
    }//phpLogin
}
