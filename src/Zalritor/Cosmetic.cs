/*
 * On Start, only while the game is in the garage, copies this object's typeName into the scene's
 * MainMenu carName.
 */
using UnityEngine;
namespace Zalritor
{
    public class Cosmetic : MonoBehaviour
    {
        public string typeName = "";

        void Start()
        {
            if (Game.s.isInGarage)
            {
                MainMenu mainMenu = FindObjectOfType(typeof(MainMenu)) as MainMenu;
                mainMenu.carName = typeName;
            }
        }
    }
}
