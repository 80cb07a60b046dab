using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// The player's name: its row in the team lists (Infotags, with the flag icon while it carries a
    /// flag) and a label over its entity, for team-mates always and for enemies a while after a hit.
    /// </summary>
    public class Nametag : MonoBehaviour
    {
        public float enemyTagSecs = 3f;
        Player player;
        Infotag infotag;
        float cShowEnemyTag;

        public void assignTeam(string teamName, PlayerEntity entity)
        {
            player = GetComponent<Player>();
            if (!CanvasGame.s || !CanvasGame.s.infotags)
                return;
            if (infotag != null)
                CanvasGame.s.infotags.removeTag(infotag);
            infotag = CanvasGame.s.infotags.addTag(teamName, player.isClient);
            Update();
        }

        public void showEnemyTag()
        {
            cShowEnemyTag = enemyTagSecs;
        }

        void Update()
        {
            if (cShowEnemyTag > 0)
                cShowEnemyTag -= Time.deltaTime;
            if (infotag == null)
                return;
            infotag.nickname = player.nickname;
            infotag.showFlag = player.curEntity && player.curEntity.flagAttached != null;
        }

        void OnGUI()
        {
            if (!player || player.isClient || !player.curEntity || !Game.s.gameActive || (player.isEnemy && cShowEnemyTag <= 0))
                return;
            Vector3 pos = player.curEntity.tf.position + Vector3.up * 3f;
            if (Camera.main.transform.InverseTransformPoint(pos).z <= 0)
                return;
            Vector3 screenPos = Camera.main.WorldToScreenPoint(pos);
            GUI.Label(new Rect(screenPos.x - 50, Screen.height - screenPos.y, 100, 20), player.nickname);
        }

        void OnDestroy()
        {
            if (infotag != null && CanvasGame.s && CanvasGame.s.infotags)
                CanvasGame.s.infotags.removeTag(infotag);
        }
    }
}
