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
		public static GunController[] SoldierGuns = new GunController[0];
		public static GameObject FlagIconRed, FlagIconBlue;
		public static GameObject PlayerResultRow;

		public static void Build()
		{
			using (Engine.Assets())
			{
				Player = B.Obj("Player", null, null, typeof(PhotonView), typeof(Player), typeof(mgNetPlayer));
				Resources.Register(Player.name, Player);

				Cars = new[] { Car("Car", 1) };
				ReqLevelCars = new int[Cars.Length];
				ReqRankCars = new int[Cars.Length];

				FlagIconRed = B.UI("FlagIconRed", null);
				FlagIconRed.AddComponent<Image>().sprite = B.Sprite("flag-red-icon");
				FlagIconBlue = B.UI("FlagIconBlue", null);
				FlagIconBlue.AddComponent<Image>().sprite = B.Sprite("flag-blue-icon");

				PlayerResultRow = B.Panel("PlayerResultRow", null);
				B.UI("Image_Flag", PlayerResultRow.transform).AddComponent<Image>();
				foreach (string t in new[] { "Text_Rank", "Text_Name", "Text_Flags", "Text_Goals", "Text_Kills", "Text_XP", "Text_XPTotal", "Text_Level" })
					B.Text(t, PlayerResultRow.transform);

				Resources.Register("Cursor-Hover", B.Tex("Cursor-Hover"));
			}
		}

		/// <summary>A car: body, four wheels, the entry sphere, the network sphere and the health bar.</summary>
		static GameObject Car(string name, int typeNum)
		{
			GameObject car = B.Obj(name);
			Rigidbody rb = car.AddComponent<Rigidbody>();
			rb.mass = 1000;
			car.AddComponent<BoxCollider>().size = new Vector3(2, 1, 4);
			B.Obj("CenterOfMass", car.transform, new Vector3(0, -0.3f, 0));
			foreach (var w in new[] { new Vector3(-1, -0.3f, 1.4f), new Vector3(1, -0.3f, 1.4f), new Vector3(-1, -0.3f, -1.4f), new Vector3(1, -0.3f, -1.4f) })
			{
				GameObject wheel = B.Obj("Wheel", car.transform, w);
				wheel.AddComponent<SuperWheel>().wheelCol = wheel.AddComponent<WheelCollider>();
			}
			B.Sphere("EntrySphere", car.transform, Vector3.zero, 4f, true);
			GameObject health = B.Obj("HealthBar", car.transform, new Vector3(0, 3, 0), typeof(MeshRenderer));
			B.Obj("HealthGreen", health.transform, null, typeof(MeshRenderer));
			mgCar c = car.AddComponent<mgCar>();
			c.typeNum = typeNum;
			c.netSphereCol = B.Sphere("NetSphere", car.transform, Vector3.zero, 1.5f, true).GetComponent<Collider>();
			car.AddComponent<CarSound>();
			car.AddComponent<NetCar>();
			car.AddComponent<CarCam>().enabled = false;
			return car;
		}
	}
}
