using UnityEngine;

namespace Zalritor
{
    public class CanvasDefend : CanvasGame
    {
        public void newBucks(int bucks, int delta)
        {
        }
    }
}
