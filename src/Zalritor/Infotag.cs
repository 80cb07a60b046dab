

/*
 * Data for one team-list row; Nametag refreshes its nickname and flag state every frame.
 */
namespace Zalritor
{
    public class Infotag
    {
        public string teamName = "";
        public string nickname = "";
        public bool isClient;
        public bool showFlag;
    }
}
