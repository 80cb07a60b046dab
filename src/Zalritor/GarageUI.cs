/*
 * Garage-scene UI built on SplashUI that registers a static instance in Awake and returns to the
 * Splash scene from exitToLobby.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Security.Cryptography;

namespace Zalritor {
	public class GarageUI : SplashUI {
		public static GarageUI s;
		[Header("GarageUI")]
		public GameObject upgradesPanel;

		void Awake() {
			s = this;

		}
		void Start() {
		}
		void Update () {

		}

		public void exitToLobby() {
			// Coroutines run by this component are stopped before the scene change.
			StopAllCoroutines();
			SceneManager.LoadScene("Splash");	
		}
	}
}
