/*
 * Builds the car, boat and jet prefabs from one Car template that differ only in typeNum and
 * CarType, then tunes the boat and jet further. Each vehicle is a 1000 kg box on four sprung
 * wheels with entry and network spheres, a gun, health bars, sounds, a network component and a
 * follow camera. The Cam helper is shared with the soldier prefab and leaves the camera disabled.
 */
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
			// A single wake segment object is shared by all three vehicles; its component type is
			// found by name in mgCar's assembly.
			GameObject wake = B.Obj("WakeSeg", null, null, typeof(MeshRenderer), typeof(mgCar).Assembly.GetType("Zalritor.WakeSeg"));

			GameObject car = Car("Car", 1, CarType.Car, wake);

			GameObject boat = Car("Boat", 3, CarType.Boat, wake);
			// The boat takes no water damage.
			boat.GetComponent<mgCar>().Set("waterDmg", 0f);

			GameObject jet = Car("Jet", 4, CarType.Jet, wake);
			mgCar j = jet.GetComponent<mgCar>();
			j.throttleCoef = 30;
			j.jumpForce = 20;
			jet.GetComponent<Rigidbody>().angularDrag = 2;
			jet.AddComponent<JetParams>();
			B.Obj("Contrail", jet.transform, new Vector3(0, 0, -2.5f), typeof(TrailRenderer), typeof(Contrail));
			// A WheelFrictionCurve with stiffness 0 gives the jet's wheels no forward grip.
			foreach (SuperWheel w in jet.GetComponentsInChildren<SuperWheel>())
				w.wheelCol.forwardFriction = new WheelFrictionCurve { stiffness = 0 };
			return new[] { car, boat, jet };
		}

		/// <summary>A vehicle: body, four wheels on springs, the entry sphere, the network sphere, a gun, the health bars and the arrow pointer.</summary>
		static GameObject Car(string name, int typeNum, CarType carType, GameObject wake)
		{
			GameObject car = B.Obj(name);
			Rigidbody rb = car.AddComponent<Rigidbody>();
			rb.mass = 1000;
			car.AddComponent<BoxCollider>().size = new Vector3(2, 1, 4);
			B.Obj("CenterOfMass", car.transform, new Vector3(0, -0.3f, 0));
			// Front pair first, then rear, at x ±1 and z ±1.4, level with the centre of mass at y
			// -0.3.
			foreach (var w in new[] { new Vector3(-1, -0.3f, 1.4f), new Vector3(1, -0.3f, 1.4f), new Vector3(-1, -0.3f, -1.4f), new Vector3(1, -0.3f, -1.4f) })
			{
				GameObject wheel = B.Obj("Wheel", car.transform, w);
				WheelCollider wc = wheel.AddComponent<WheelCollider>();
				wc.suspensionSpring = new JointSpring { spring = 35000, damper = 4500 };
				wheel.AddComponent<SuperWheel>().wheelCol = wc;
			}
			// The entry sphere (radius 4) is much larger than the network sphere (radius 1.5)
			// added below.
			B.Sphere("EntrySphere", car.transform, Vector3.zero, 4f, true);
			GameObject health = B.Obj("HealthBar", car.transform, new Vector3(0, 3, 0), typeof(MeshRenderer));
			B.Obj("HealthGreen", health.transform, null, typeof(MeshRenderer));
			B.Obj("Gun", car.transform, new Vector3(0, 0.8f, 1), typeof(mgGun));
			mgCar c = car.AddComponent<mgCar>();
			c.typeNum = typeNum;
			c.carType = carType;
			c.speedometerCoef = 3.6f;
			c.jumpForce = 0.15f;
			c.jumpInitForce = 30;
			c.rollForceMag = 8;
			c.Set("wakeSeg", wake);
			c.netSphereCol = B.Sphere("NetSphere", car.transform, Vector3.zero, 1.5f, true).GetComponent<Collider>();
			CarSound snd = car.AddComponent<CarSound>();
			snd.turboSnd = B.Clip("Turbo");
			snd.jumpSnd = B.Clip("JumpThrust");
			snd.splashSnd = B.Clip("Splash");
			snd.explodeSnd = B.Clip("Explode");
			car.AddComponent<NetCar>();
			// Cam returns the CarCam so the arrow pointer can be attached to it; the pointer
			// starts hidden.
			CarCam cam = Cam(car, new Vector3(0, 2, -1));
			cam.arrowPointer = B.Obj("ArrowPointer", car.transform, new Vector3(0, 2.5f, 0), typeof(MeshRenderer));
			cam.arrowPointer.SetActive(false);
			return car;
		}

		/// <summary>The follow camera of a car or soldier prefab (off until its player is the client), with the health bar that Game shows in battle.</summary>
		static CarCam Cam(GameObject prefab, Vector3 healthBarPos)
		{
			CarCam cam = prefab.AddComponent<CarCam>();
			cam.enabled = false;
			cam.healthBar = B.Obj("CamHealthBar", prefab.transform, healthBarPos, typeof(MeshRenderer));
			B.Obj("HealthGreen", cam.healthBar.transform, null, typeof(MeshRenderer));
			cam.healthBar.SetActive(false);
			return cam;
		}
	}
}
