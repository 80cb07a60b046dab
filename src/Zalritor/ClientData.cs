using UnityEngine;
using Zalritor.UI;
namespace Zalritor
{
    public class ClientData
    {
        /// <summary>
        /// Holds the most recently constructed instance; the constructor assigns it.
        /// </summary>
        public static ClientData s;
        public static int chosenMapID = 1;

        int bucks;
        public int netWorth;        

        public int Bucks {
            get {
                return bucks;
            }
            set {
                // Computed before bucks is overwritten, so spending gives a negative delta and
                // earning a positive one.
                int delta = value - bucks;
                bucks = value;
                PlayerPrefs.SetInt("bucks", bucks);

                //also if positive increment netWorth by the increase
                if (delta > 0) {
                    netWorth += delta;
                    PlayerPrefs.SetInt("netWorth", netWorth);
                }

                //update GameManager if it exists
                if (GameManagerDefend.s) {
                    GameManagerDefend.s.canvas.newBucks(bucks, delta);                    
                }
                if (BuyMapsPanel.s) {
                    BuyMapsPanel.s.updateBucks();         
                }           
            }
        }

        public ClientData () {
            s = this;

            bucks = PlayerPrefs.GetInt ("bucks");

            netWorth = PlayerPrefs.GetInt("netWorth");
            // A stored 0 is read as "never saved", so netWorth starts from the current balance and
            // is persisted.
            if (netWorth == 0) {
                netWorth = bucks;   //presumable, if you have no money, you have never been anywhere, so any money you have is presumably earned in a base via "clicking the flag"
                PlayerPrefs.SetInt("netWorth", netWorth);
            }
        }

        public void chooseMap(int id)
        {
            chosenMapID = id;
            Debug.Log("chooseMap: " + chosenMapID);
        }
                
        public void ownMap(int id) {
            PlayerPrefs.SetInt("ownedMap"+id, 1);
        }

        public bool isOwned(int id) {
            // A map that was never bought has no key and reads as 0, so it counts as not owned.
            return PlayerPrefs.GetInt ("ownedMap"+id) == 1;            
        }
    }
}
