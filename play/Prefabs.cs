/*
 * Holds the shared prefabs in static fields that Build fills inside Engine.Assets().
 * Scenes.Register calls Build only on its first call. The player and the cursor texture are also
 * registered in Resources under their names.
 */
using UnityEngine;
using UnityEngine.UI;
using Zalritor;

namespace Play
{
	/// <summary>
	/// The prefabs (assets) the scenes and scripts instantiate, made once; those the scripts load
	/// by name are registered in Resources.
	/// </summary>
	public static partial class Prefabs
	{
		public static GameObject Player;
		public static GameObject[] Cars;
		public static int[] ReqLevelCars;
		public static int[] ReqRankCars;
		/// <summary>
		/// SoldierGuns starts as an empty array, not null.
		/// </summary>
		public static GunController[] SoldierGuns = new GunController[0];
		public static GameObject FlagIconRed, FlagIconBlue;
		public static GameObject PlayerResultRow;

		public static void Build()
		{
			using (Engine.Assets())
			{
				Player = B.Obj("Player", null, null, typeof(PhotonView), typeof(Player), typeof(mgNetPlayer));
				Resources.Register(Player.name, Player);

				// car numbers are 1-based: 1 car, 2 soldier, 3 boat, 4 jet
				GameObject[] vehicles = Vehicles();
				// Car number n is Cars[n - 1]: the soldier, number 2, sits at index 1 between the
				// first two vehicles.
				Cars = new[] { vehicles[0], Soldier(), vehicles[1], vehicles[2] };
				foreach (GameObject car in Cars) car.AddComponent<Cosmetic>().typeName = car.name;
				// ReqLevelCars and ReqRankCars run parallel to Cars: the jet at index 3 needs
				// level 3 and rank 10.
				ReqLevelCars = new[] { 0, 0, 1, 3 };
				ReqRankCars = new[] { 0, 0, 0, 10 };

				FlagIconRed = B.UI("FlagIconRed", null);
				FlagIconRed.AddComponent<Image>().sprite = B.Sprite("flag-red-icon");
				FlagIconBlue = B.UI("FlagIconBlue", null);
				FlagIconBlue.AddComponent<Image>().sprite = B.Sprite("flag-blue-icon");

				PlayerResultRow = B.Panel("PlayerResultRow", null);
				B.UI("Image_Flag", PlayerResultRow.transform).AddComponent<Image>();
				// Each result row gets one flag image and eight named texts.
				foreach (string t in new[] { "Text_Rank", "Text_Name", "Text_Flags", "Text_Goals", "Text_Kills", "Text_XP", "Text_XPTotal", "Text_Level" })
					B.Text(t, PlayerResultRow.transform);

				Resources.Register("Cursor-Hover", B.Tex("Cursor-Hover"));
			}
		}
	}
}
