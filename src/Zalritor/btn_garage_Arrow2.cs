/*
 * A 3D arrow button in the garage that cycles through the car prefabs from the settings, in the
 * order given by arrayOrder, and shows the chosen one on a stand. Start restores the last choice
 * from the CarChoiceNum preference, finds its position in arrayOrder and spawns the car if none
 * exists. Each click steps arrayNum by arrowDir with wrap-around, replaces the car, rechecks rank
 * and level locks, and updates Game's chosen car and the upgrades screen. The choice, its position
 * and the displayed car are static, so every arrow shares them.
 */
using UnityEngine;

namespace Zalritor {
	internal class btn_garage_Arrow2 : MonoBehaviour {
		public static int curChosenNum = 1;
		public static bool curChoiceLocked = false;
		public static bool curChoiceLockedRank = false;
		static int arrayNum = 0;
		static GameObject uniqueCarpos;
		Game g;
		public AudioClip clickSnd;
		public Texture btnTexture ;
		public Texture btnTextureOV ;
		public Texture[] statsTextures ;
		public Renderer statsRenderer ;
		public int arrowDir = 1;
		int totalTypes=0;
		Transform carpos;
		GameObject[] cars;
		public int[] arrayOrder;
		public static GameObject garageCar;

		void Start() {
			cars = GameData.s.settings.carPrefabs;
			curChosenNum = 1;

			//carTypes flow: -> Game.chosenCarNum
			if (arrayOrder.Length == 0) {
				// Car numbers are 1-based while the prefab array is 0-based, so the default order
				// runs 1 to N.
				arrayOrder = new int[cars.Length]; // default if not set
				for (int i=0; i<cars.Length; ++i)
					arrayOrder[i]=i+1;
			}

			totalTypes = arrayOrder.Length;
			if (totalTypes != cars.Length)
				Debug.LogError("ERROR: totalTypes!=arrayOrder.Length!");
			// A stored choice beyond the prefab count falls back to car 1.
			if (PlayerPrefs.GetInt("CarChoiceNum",0)>0) {
				curChosenNum = PlayerPrefs.GetInt("CarChoiceNum");
				if (curChosenNum>cars.Length) {
					curChosenNum = 1;
					print ("RESETING curChosenNum to 1");
				}
			}



			// arrayNum is a 1-based position in arrayOrder; position 1 is kept when the chosen
			// number is not found.
			arrayNum =1;
			for (int i=0; i<arrayOrder.Length; ++i) {
				if (arrayOrder[i]==curChosenNum) {
					arrayNum =i+1;
					break;
				}
			}

			curChoiceLocked=false;
			checkIfLocked();
			GetComponent<Renderer>().material.mainTexture = btnTexture ;
			g = Game.s;
			carpos = GameObject.Find("carpos").transform;
			// garageCar is static, so a second arrow's Start finds it already made and does not
			// spawn another.
			if (!garageCar)
				createGarageCar();
			g.setChosenCarNum(curChosenNum);
		}

		void setPos() {
			if (garageCar.GetComponent<PlayerEntity>()) {
				// A stand named carpos plus the car's typeNum overrides the shared position when
				// the scene has one.
				uniqueCarpos = GameObject.Find("carpos"+garageCar.GetComponent<PlayerEntity>().typeNum);
				if (uniqueCarpos!=null) {
					garageCar.transform.position = uniqueCarpos.transform.position;
					garageCar.transform.rotation = uniqueCarpos.transform.rotation;	
				}
			}
		}

		void OnMouseUp () {
			arrayNum+=arrowDir;
			// Wrap-around: with 5 cars, stepping back from 1 gives 5 and stepping forward from 5
			// gives 1.
			if (arrayNum<1)
				arrayNum = totalTypes;
			else 
			if (arrayNum>totalTypes)
				arrayNum = 1;
			curChosenNum = arrayOrder[arrayNum-1];
			Destroy(garageCar);
			createGarageCar();
			checkIfLocked();
			AudioSource.PlayClipAtPoint(clickSnd,Camera.main.transform.position);
			// A locked car is still shown, but Game keeps its previous chosen car.
			if (!curChoiceLocked) 
				g.setChosenCarNum(curChosenNum);
	        UpgradesUI.s.updateView();
		}

		void checkIfLocked() {
			curChoiceLockedRank = false;
			curChoiceLocked=false;
			// A rank requirement above 0 locks the car when the player has no rank or a rank
			// number larger than required: with a requirement of 10, rank 5 unlocks and rank 12
			// does not.
			if (GameData.s.settings.reqRankCars!=null && GameData.s.settings.reqRankCars[curChosenNum-1]>0 && 
				(Game.curRank==0 || Game.curRank>GameData.s.settings.reqRankCars[curChosenNum-1])) {
				curChoiceLockedRank = true;
				curChoiceLocked = true;
			}

			if (Game.curPlayerLevel<GameData.s.settings.reqLevelCars[curChosenNum-1])
				curChoiceLocked = true;

			// A level requirement of 999999 locks the car whatever the player's level.
			if (GameData.s.settings.reqLevelCars!=null && 
				GameData.s.settings.reqLevelCars[curChosenNum-1]==999999)
				curChoiceLocked = true;

			// One specific login clears both locks.
			if (Game.login=="devadmin") {
				curChoiceLocked = false; curChoiceLockedRank = false;
			}
			Game.curChoiceLocked = curChoiceLocked;
			// The upgrades screen is hidden while the shown car is locked.
			UpgradesUI.s.gameObject.SetActive(!Game.curChoiceLocked );
		}

		void createGarageCar() {
			garageCar = Instantiate(cars[curChosenNum-1],carpos.position, carpos.localRotation);
			if (garageCar.GetComponent<PlayerEntity>())
				garageCar.GetComponent<PlayerEntity>().init();
			setPos();
		}

			void OnMouseEnter () {
			GetComponent<Renderer>().material.mainTexture = btnTextureOV ;
		}

		void OnMouseExit () {
			GetComponent<Renderer>().material.mainTexture = btnTexture ;	
		}

		

	}
}
