/*
 * Assembles the soldier prefab (typeNum 2) in code: a 70 kg capsule body with character, mouse
 * look, gun, navigation and follow camera, camera anchor points, three hit boxes, a hidden network
 * gun inventory and a hidden client gun HUD. It then lists which parts turn off while driving or
 * on death and attaches a separate ragdoll. It also fills SoldierGuns with pistol, rifle and
 * grenade launcher prototypes; the small helpers below each create and return one new object, and
 * every call makes fresh objects.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Zalritor;

namespace Play
{
	public static partial class Prefabs
	{
		/// <summary>The soldier prefab (car number 2) and its guns (SoldierGuns).</summary>
		static GameObject Soldier()
		{
			SoldierGuns = new[] { Gun<GunController>("Pistol", 12, Bullet(0.6f)), Gun<ArmControllerScript>("Rifle", 30, Bullet(1f)), Gun<GunController>("GrenadeLauncher", 3, Grenade()) };
			SoldierGuns[2].canThrowGrenade = true;

			GameObject soldier = B.Obj("Soldier");
			soldier.AddComponent<Rigidbody>().mass = 70;
			CapsuleCollider body = soldier.AddComponent<CapsuleCollider>();
			body.height = 1.8f;
			body.radius = 0.4f;
			// Centring at 0.9, half the 1.8 height, makes the capsule run from the feet at y 0 up
			// to 1.8.
			body.center = new Vector3(0, 0.9f, 0);
			mgSoldier s = soldier.AddComponent<mgSoldier>();
			s.typeNum = 2;
			mgThirdPersonCharacterSimple character = soldier.AddComponent<mgThirdPersonCharacterSimple>();
			character.bodyCol = body;
			MonoBehaviour look = soldier.AddComponent<mgPlayer3rdPersonMouseLook>();
			mgGun gun = soldier.AddComponent<mgGun>();
			soldier.AddComponent<NavMeshAgent>();
			soldier.AddComponent<NavMeshController>();
			// The camera's health bar sits at 2.2, the same height as the world health bar created
			// further down.
			Cam(soldier, new Vector3(0, 2.2f, 0));

			GameObject holder = B.Obj("CamHolder", soldier.transform);
			s.camPosNearTF = B.Obj("camPosNear", holder.transform, new Vector3(0, 1.6f, 0.1f)).transform;
			s.camPosFarTF = B.Obj("camPosFar", holder.transform, new Vector3(0, 2.6f, -4f)).transform;
			s.camAimPosTF = B.Obj("camAimPos", holder.transform, new Vector3(0.2f, 1.6f, 0.3f)).transform;
			// The jump and crouch offsets hang directly from the soldier rather than from
			// CamHolder, unlike the three points above.
			s.camJumpPosTF = B.Obj("camJumpPos", soldier.transform, new Vector3(0, -0.3f, 0)).transform;
			s.camCrouchPosTF = B.Obj("camCrouchPos", soldier.transform, new Vector3(0, -0.7f, 0)).transform;

			// the body's hit boxes are the rig's joints, in the ragdoll's order
			GameObject rig = B.Obj("Rig", soldier.transform);
			// Head hits allow the largest maxDamage (40), then spine (20), then legs (14).
			GameObject spine = HitBox(B.Box("Spine", rig.transform, new Vector3(0, 1.1f, 0), new Vector3(0.6f, 0.8f, 0.4f), true), 20);
			GameObject head = HitBox(B.Sphere("Head", rig.transform, new Vector3(0, 1.65f, 0), 0.2f, true), 40);
			GameObject legs = HitBox(B.Box("Legs", rig.transform, new Vector3(0, 0.45f, 0), new Vector3(0.5f, 0.9f, 0.3f), true), 14);
			soldier.AddComponent<RigAssembly>().joints = new[] { spine.transform, head.transform, legs.transform };
			s.hideHeadObj = B.Obj("HeadMesh", head.transform, null, typeof(MeshRenderer));
			s.bodyMesh = B.Obj("Body", soldier.transform, new Vector3(0, 0.9f, 0), typeof(MeshRenderer));
			GameObject health = B.Obj("HealthBar", soldier.transform, new Vector3(0, 2.2f, 0), typeof(MeshRenderer));
			B.Obj("HealthGreen", health.transform, null, typeof(MeshRenderer));

			GameObject netGuns = B.Obj("GunventoryNet", soldier.transform, new Vector3(0.3f, 1.3f, 0.4f));
			s.Set("gunventoryNet", netGuns.AddComponent<Gunventory>().Set("mgGun", gun));
			// The network inventory starts inactive, and so does the client HUD object below; both
			// are only wired up here.
			netGuns.SetActive(false);
			GunventoryClient gc = B.Obj("GunventoryClient", soldier.transform).AddComponent<GunventoryClient>();
			gc.Set("mgGun", gun);
			GameObject hud = B.UI("GunHud", gc.transform);
			gc.iconImg = B.UI("gunIcon", hud.transform).AddComponent<Image>();
			gc.currentGunText = B.Text("currentGunText", hud.transform);
			gc.ammoLeftText = B.Text("ammoLeftText", hud.transform);
			gc.totalAmmoText = B.Text("totalAmmoText", hud.transform);
			s.gunventoryClient = gc;
			gc.gameObject.SetActive(false);

			// These three components, the rig and body mesh, and the body collider are the parts
			// listed for switching off while the soldier drives.
			s.offWhileDrivingComps = new MonoBehaviour[] { character, look, gun };
			s.offWhileDrivingObjs = new[] { rig, s.bodyMesh };
			s.offWhileDrivingCols = new Collider[] { body };
			s.deactivateOnDeathObjs = new[] { rig, s.bodyMesh };
			s.ragdollObj = Ragdoll();
			return soldier;
		}

		static GameObject HitBox(GameObject g, float maxDamage)
		{
			g.AddComponent<HitBox>().maxDamage = maxDamage;
			return g;
		}

		/// <summary>
		/// The ragdoll's joints use the same names and heights (1.1, 1.65, 0.45) as the hit boxes,
		/// in the same order, so joints[i] in both RigAssemblies refer to the same body part. Each
		/// joint gets a Rigidbody with drag 2, and the RigAssembly has a lifeTime of 5.
		/// </summary>
		static GameObject Ragdoll()
		{
			GameObject ragdoll = B.Obj("SoldierRagdoll");
			RigAssembly rig = ragdoll.AddComponent<RigAssembly>();
			rig.lifeTime = 5;
			rig.joints = new Transform[3];
			string[] names = { "Spine", "Head", "Legs" };
			float[] heights = { 1.1f, 1.65f, 0.45f };
			for (int i = 0; i < 3; i++)
			{
				GameObject joint = B.Obj(names[i], ragdoll.transform, new Vector3(0, heights[i], 0), typeof(MeshRenderer));
				joint.AddComponent<Rigidbody>().drag = 2;
				rig.joints[i] = joint.transform;
			}
			return ragdoll;
		}

		/// <summary>
		/// Creates a visible gun object with the given clip size and projectile prefab; its icon is
		/// looked up by name plus "-icon", for example "Pistol-icon".
		/// </summary>
		static T Gun<T>(string name, int clip, GameObject projectile) where T : GunController
		{
			T gun = B.Obj(name, null, null, typeof(MeshRenderer)).AddComponent<T>();
			gun.clipSize = clip;
			gun.iconSprite = B.Sprite(name + "-icon");
			gun.projectilePrefab = projectile;
			return gun;
		}

		static GameObject Bullet(float damage)
		{
			GameObject bullet = B.Obj("Bullet", null, null, typeof(MeshRenderer));
			mgProjectile p = bullet.AddComponent<mgProjectile>();
			p.damage = damage;
			// Each bullet carries two blast objects of its own, blue and red.
			p.damageBlasts = new[] { B.Obj("BlastBlue", null, null, typeof(MeshRenderer)), B.Obj("BlastRed", null, null, typeof(MeshRenderer)) };
			return bullet;
		}

		/// <summary>
		/// The grenade is a 0.5-damage bullet renamed, given gravity and a 5 second life, and an
		/// explosion of radius 8 with damageCoef 100.
		/// </summary>
		static GameObject Grenade()
		{
			GameObject grenade = Bullet(0.5f);
			grenade.name = "Grenade";
			mgProjectile p = grenade.GetComponent<mgProjectile>();
			p.useGravity = true;
			p.lifeTime = 5;
			GameObject blast = B.Obj("Explosion");
			Explosion e = blast.AddComponent<Explosion>();
			e.radius = 8;
			e.playerForceCoef = 1;
			e.damageCoef = 100;
			p.explosionPrefab = blast;
			return grenade;
		}
	}
}
