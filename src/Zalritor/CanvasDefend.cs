using UnityEngine;
using UnityEngine.UI;

namespace Zalritor
{
    /// <summary>The defend map's game canvas: also the bucks (with the last change) and the enemies killed.</summary>
    public class CanvasDefend : CanvasGame
    {
        public Text txtBucks;
        public Text txtEnemiesKilled;

        public void newBucks(int bucks, int delta)
        {
            txtBucks.text = "$" + bucks.commas() + (delta > 0 ? "  +" + delta : delta < 0 ? "  " + delta : "");
        }
    }
}
