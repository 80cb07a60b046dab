/*
 * Lets the local player walk into a car's entry trigger, shows an on-screen prompt, and on the E
 * key enters or leaves that car. Entering and leaving swap the main camera between the player's
 * transform and the car's CarCam, and tell CarManager and the car's netcar about the change.
 * entryCar is shared state: trigger callbacks set and clear it, and both enter and exit read it.
 * Start must run before the trigger callbacks do anything.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalritor
{
	public class Driver : MonoBehaviour
	{
		[HideInInspector] public mgCar entryCar;
		private Player client;
		private Text tInfoCenter;
		private Terrax.UniPlayer uniPlayer;
		private CarCam carCam;
		private int playerViewID;
		
		/// <summary>
		/// Trigger callbacks return early until Start has cached client and tInfoCenter, which
		/// would otherwise be null.
		/// </summary>
		private bool inited;

		void Start()
		{
			inited = true;
			client = Game.s.client;
			tInfoCenter = CanvasGame.s.tInfoCenter;
			
			// Without a network player, playerViewID stays 0.
			if(client.netPlayer)
				playerViewID = client.netPlayer.photonView.viewID;
		}
		
		void OnTriggerEnter(Collider col)
		{
			if(!inited) return;


            if (client.isInCar || col.name != "EntrySphere")
                return;

            // The car component is looked up on the EntrySphere's parent, so the sphere must be a
            // direct child of the car.
            entryCar = col.transform.parent.GetComponent<mgCar>();
			
			if(entryCar.isBuilt)
				tInfoCenter.text = "Press 'E' to Enter Vehicle";
			else
				tInfoCenter.text = "Press 'B' to Build Vehicle";
		}
		
		void OnTriggerExit(Collider col)
		{
			if(!inited) return;
			
			if(!client.isInCar && col.name == "EntrySphere")
			{
				tInfoCenter.text = "";
				entryCar = null;
			}
		}
		
		public void clientEnterCar()
		{
			print("clientEnterCar");
			
			if(uniPlayer)
				uniPlayer.enterCar();
			
			tInfoCenter.text = "";
			CarManager.s.insertPlayer(entryCar.netID, playerViewID);
			Game.setCursor(false);
			
			if(client.curEntity.gun) client.curEntity.gun.reset();
			Camera.main.transform.parent = null;
			
			carCam = entryCar.tf.GetComponent<CarCam>();
			carCam.enabled = true;
			carCam.init();
			carCam.startCam();
			client.drivingCar.netcar.enterCar(client.drivingCar);
			Game.s.showChildren(Game.s.speedometer, true);
		}
		
		public void clientExitCar()
		{
			print("clientExitCar");
			
			carCam.enabled = false;
			Camera.main.transform.parent = transform;
			// Puts the player 4 units to the car's left and 2 units up, clear of the car body.
			transform.position = client.drivingCar.tf.position - client.drivingCar.tf.right * 4f + Vector3.up * 2f;
			// Keeps only the yaw so the player stands upright even if the car was tilted.
			transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0f);
			client.drivingCar.netcar.exitCar(client.drivingCar);
			Game.s.showChildren(Game.s.speedometer, false);

			CarManager.s.exitPlayer(entryCar.netID, playerViewID);
			entryCar = null;
			Game.setCursor(false);
		}

        void Update()
        {
			
            // E toggles driving: it exits when in a car, otherwise it enters only if a built car
            // is in range.
            if (!Input.anyKey || !Input.GetKeyDown("e"))
                return;

            if (client.isInCar)
            {
                clientExitCar();
            }
            else
            {
                if (entryCar && entryCar.isBuilt)
                {
                    clientEnterCar();
                }
            }
        }
    }
}
