using UnityEngine;
using UnityEngine.UI;
using Zalritor;

namespace Play
{
	public static partial class Prefabs
	{
		/// <summary>The vehicle prefabs: car, boat, jet.</summary>
		static GameObject[] Vehicles()
		{
			return new[] { Car("Car", 1), Car("Boat", 3), Car("Jet", 4) };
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
			CarCam cc = car.AddComponent<CarCam>();
			cc.enabled = false;
			cc.healthBar = B.Obj("CamHealthBar", car.transform, null, typeof(MeshRenderer));
			return car;
		}
	}
}
