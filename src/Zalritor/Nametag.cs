using UnityEngine;

namespace Zalritor
{
    public class Nametag : MonoBehaviour
    {
        public void assignTeam(string teamName, PlayerEntity entity)
        {
        }

        public void showEnemyTag()
        {
        }
    }
}
