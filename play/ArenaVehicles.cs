using System;
using UnityEngine;
using UnityEngine.UI;
using Zalritor;

namespace Play
{
	public static partial class Scenes
	{
		/// <summary>
		/// The map's vehicles: a car and a jet parked by the red spawn, a boat on the shore of the
		/// sea east of the land (x over 500), the shore sloping down to the seabed 10 below the water
		/// line, the underwater tunnel, the two carriers, a speed pad, the kill plane below, and the
		/// speedometer on the camera.
		/// </summary>
		static void ArenaVehicles(Game game)
		{
			Parked(Prefabs.Cars[0], new Vector3(10, 1.2f, -130), 0);
			Parked(Prefabs.Cars[3], new Vector3(-15, 1.2f, -130), 0);
			Parked(Prefabs.Cars[2], new Vector3(490, 1.2f, -90), 90);

			GameObject water = B.Obj("Water", null, new Vector3(1000, 0, 0), typeof(MeshRenderer));
			water.tag = "Water";
			water.layer = LayerMask.NameToLayer("Water");
			water.transform.localScale = new Vector3(1000, 1, 1000);
			game.assignWaterY = water.transform;
			B.Box("Seabed", null, new Vector3(1000, -10.5f, 0), new Vector3(1000, 1, 1000)).layer = LayerMask.NameToLayer("Ground");
			Ramp("Shore", new Vector3(500, 0, 0), new Vector3(50, -10, 0), 1000);
			UnderwaterTunnel(new Vector3(500, 0, -220));

			Carrier(TeamName.Red, new Vector3(700, 0, -150));
			Carrier(TeamName.Blue, new Vector3(700, 0, 150));

			B.Box("Decal_Speed", null, new Vector3(-30, 0.5f, -100), new Vector3(8, 1, 6), true);
			B.Box("Collider_Road_Bot", null, new Vector3(0, -60, 0), new Vector3(4000, 10, 4000), true);

			Transform cam = Camera.main.transform;
			GameObject dash = B.Obj("Speedometer", cam, new Vector3(0, -2, 5), typeof(MeshRenderer));
			CarDash cd = dash.AddComponent<CarDash>();
			cd.txtSpeed = B.TextMesh("txtSpeed", dash.transform, new Vector3(-1, 0, 0));
			cd.txtTurbo = B.TextMesh("txtTurbo", dash.transform, new Vector3(1, 0, 0));
			cd.txtAltitude = B.TextMesh("txtAltitude", dash.transform, new Vector3(0, 0.5f, 0));
		}

		/// <summary>
		/// A road from the shore at entrance down a ramp to 6 below the water line and 100 on east,
		/// ending over the seabed; the tunnel's zone holds the ramp and the road.
		/// </summary>
		static void UnderwaterTunnel(Vector3 entrance)
		{
			Ramp("TunnelRamp", entrance, new Vector3(40, -6, 0), 8);
			B.Box("TunnelRoad", null, entrance + new Vector3(90, -6.5f, 0), new Vector3(100, 1, 8)).layer = LayerMask.NameToLayer("Ground");
			B.Box("UnderwaterTunnel", null, entrance + new Vector3(70, -3.5f, 0), new Vector3(140, 7, 8), true).AddComponent<UnderwaterTunnelZone>();
		}

		/// <summary>Ground of the width whose top face runs from top down by slope: the shore to the seabed, the tunnel's ramp.</summary>
		static void Ramp(string name, Vector3 top, Vector3 slope, float width)
		{
			GameObject ramp = B.Box(name, null, Vector3.zero, new Vector3(width, 1, slope.magnitude));
			ramp.transform.rotation = Quaternion.LookRotation(slope);
			ramp.transform.position = top + slope * 0.5f - ramp.transform.up * 0.5f;
			ramp.layer = LayerMask.NameToLayer("Ground");
		}

		static void Parked(GameObject prefab, Vector3 pos, float yaw)
		{
			GameObject v = UnityEngine.Object.Instantiate(prefab, pos, Quaternion.Euler(0, yaw, 0));
			v.name = "Parked" + prefab.name;
			v.GetComponent<mgCar>().isBuilt = true;
			v.GetComponent<Rigidbody>().isKinematic = true;
		}

		/// <summary>A carrier facing the land: the deck (ground for the wheels), the jet's spawnPos and the runway trigger.</summary>
		static void Carrier(TeamName team, Vector3 pos)
		{
			GameObject carrier = B.Obj("AircraftCarrier-" + team, null, pos);
			carrier.transform.rotation = Quaternion.Euler(0, -90, 0);
			carrier.AddComponent<Rigidbody>().isKinematic = true;
			B.Box("Deck", carrier.transform, new Vector3(0, 5, 0), new Vector3(40, 10, 200)).layer = LayerMask.NameToLayer("Ground");
			B.Obj("spawnPos", carrier.transform, new Vector3(0, 11.5f, -85));
			GameObject runway = B.Box("Runway", carrier.transform, new Vector3(0, 12, 0), new Vector3(20, 4, 190), true);
			runway.SetActive(false);
			AircraftCarrier ac = runway.AddComponent<AircraftCarrier>();
			ac.teamName = team;
			ac.runwaySnd = B.Clip("Runway");
			runway.SetActive(true);
		}
	}
}
