/*
 * Places a jet at the carrier's "spawnPos" child and plays the runway sound. While the local
 * client's jet keeps its net sphere collider inside this trigger, the code flags the jet as on the
 * runway, and LateUpdate holds the jet's rotation at the spawn point's rotation. init must run
 * first. When the jet leaves the trigger, the flag is cleared and tracking stops until init is
 * called again.
 */
using UnityEngine;

namespace Zalritor
{
	public class AircraftCarrier : MonoBehaviour
    {
        public TeamName teamName;
        public AudioClip runwaySnd;
        mgCar playerCar;
        Rigidbody rb, playerRB;
        Transform playerTF, spawnPosTF;
        bool inited, isPlayer;

        void Awake(){
            // A Neutral team only logs an error. Awake still goes on to cache the rigidbody and
            // spawn point.
            if(teamName == TeamName.Neutral){
                Debug.LogError("Aircraft Carrier requires a TeamName!");
            }
            rb = transform.root.GetComponent<Rigidbody>();
            spawnPosTF = transform.root.Find("spawnPos");
        }

        public void init(mgCar jet){
            // Only a jet owned by the local client reacts to the trigger callbacks below.
            isPlayer = jet.player.isClient;
            playerCar = jet;
            playerRB = playerCar.rb;
            playerTF = playerCar.tf;
            playerTF.position = spawnPosTF.position;
            playerTF.rotation = spawnPosTF.rotation;
            inited = true;  
            jet.carSound.playRunwaySnd(runwaySnd);
        }

        void LateUpdate(){
            if(!inited){return;}
            // LateUpdate runs after physics and animation, so this rotation overrides any other
            // change made to the jet that frame.
            if(playerCar.jetParams.isOnRunway){
                playerTF.rotation = spawnPosTF.rotation;
            }
        }

        void OnTriggerStay(Collider col){
            if(!inited || !isPlayer){return;}
            if(col != playerCar.netSphereCol){return;}
            
            playerCar.jetParams.isOnRunway = true;
        }

        void OnTriggerExit(Collider col){
            if(!inited || !isPlayer){return;}
            if(col != playerCar.netSphereCol){return;}
     
            playerCar.jetParams.isOnRunway = false;
            // Clearing inited means a later re-entry will not set the runway flag again until init
            // is called.
            inited = false;
        }
    }
}
