using System.Collections.Generic;
using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// The map's vehicles by netID and who sits in each: a car taken by one player is refused to
    /// another until it is left.
    /// </summary>
    public class CarManager : MonoBehaviour
    {
        public static CarManager s;
        Dictionary<int, mgCar> cars = new Dictionary<int, mgCar>();

        void Awake()
        {
            s = this;
        }

        void Start()
        {
            // Scene order, so every client numbers the map's vehicles alike (1, 2, ...).
            foreach (mgCar car in FindObjectsOfType<mgCar>())
            {
                if (car.hasPlayer) continue;
                car.netID = cars.Count + 1;
                cars[car.netID] = car;
            }
        }

        public bool insertPlayer(int netID, int playerViewID)
        {
            mgCar car;
            if (!cars.TryGetValue(netID, out car)) return false;
            if (car.hasPlayer) return car.player.photonID == playerViewID;
            Player player = Game.s.getPlayerWithPhotonID(playerViewID);
            if (!player) return false;
            car.init();
            car.insertPlayer(player);
            return true;
        }

        public bool exitPlayer(int netID, int playerViewID)
        {
            mgCar car;
            if (!cars.TryGetValue(netID, out car) || !car.hasPlayer || car.player.photonID != playerViewID) return false;
            car.ejectPlayer();
            return true;
        }
    }
}
