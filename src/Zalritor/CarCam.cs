/*
 * init binds the main camera and the entity and marks the cam as ready. startCam enables it,
 * registers it as Game.s.cam, stores the health bar's green part in a static, resets the field of
 * view and snaps to the car. Each LateUpdate turns the arrow pointer toward the target flag and,
 * for a car only, eases the camera to a point behind and above, looks 1.5 units up from the car
 * and eases the field of view toward a speed-based value.
 */
using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// The local player's camera view of its entity: registers itself as Game's cam, follows a
    /// vehicle from behind and widens the field of view with speed.
    /// </summary>
    public class CarCam : MonoBehaviour
    {
        public static Transform camHealthBarGreenTF;
        public static bool viewModeCockpit;
        [HideInInspector]
        public Camera cam;
        [HideInInspector]
        public Transform carTF;
        public GameObject healthBar;
        public GameObject arrowPointer;
        [HideInInspector]
        public bool inited;
        public float distance = 12f;
        public float height = 4f;
        public float followSpeed = 5f;
        public float baseFOV = 60f;
        public float fovPerSpeed = 0.1f;
        public float maxFOV = 85f;

        PlayerEntity entity;
        mgCar car;

        public void init()
        {
            cam = Camera.main;
            carTF = transform;
            entity = GetComponent<PlayerEntity>();
            car = entity as mgCar;
            entity.carCam = this;
            inited = true;
        }

        public void startCam()
        {
            enabled = true;
            Game.s.cam = this;
            if (healthBar)
                camHealthBarGreenTF = healthBar.transform.Find("HealthGreen");
            restoreFOV();
            moveCamToCar();
        }

        public void moveCamToCar()
        {
            // A soldier is not an mgCar, so it gets no snap here and no follow in LateUpdate.
            if (!car) return;
            cam.transform.position = followPos();
            cam.transform.LookAt(carTF.position + carTF.up * 1.5f);
        }

        public void restoreFOV()
        {
            cam.fieldOfView = baseFOV;
        }

        public void beginNextRound()
        {
            restoreFOV();
            moveCamToCar();
        }

        Vector3 followPos()
        {
            Vector3 back = carTF.forward;
            // Non-jets flatten forward so the camera stays level behind a pitching car; jets keep
            // their pitch.
            if (car.carType != CarType.Jet) back.y = 0;
            return carTF.position - back.normalized * distance + Vector3.up * height;
        }

        void LateUpdate()
        {
            // Before init, cam and entity are unset, so nothing runs.
            if (!inited) return;
            if (arrowPointer && arrowPointer.activeSelf && entity.targetFlag)
                arrowPointer.transform.LookAt(entity.targetFlag.transform);
            if (!car) return;

            Transform camTF = cam.transform;
            // Clamp01 stops a long frame from overshooting: at followSpeed 5 and 0.05 s the camera
            // moves a quarter of the way.
            camTF.position = Vector3.Lerp(camTF.position, followPos(), Mathf.Clamp01(Time.deltaTime * followSpeed));
            camTF.LookAt(carTF.position + carTF.up * 1.5f);
            // At speed 200, 60 + 20 = 80; at 300 the value would be 90 and is capped at 85.
            float fov = Mathf.Min(baseFOV + car.curSpeed * fovPerSpeed, maxFOV);
            cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, fov, Mathf.Clamp01(Time.deltaTime * 2f));
        }
    }
}
