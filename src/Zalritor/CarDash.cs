using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// The speedometer (Game's speedometer object): shows the driven car's curSpeed, its altitude
    /// and its turbo juice, which flashes when an orb refills it.
    /// </summary>
    public class CarDash : MonoBehaviour
    {
        public static CarDash s;
        public TextMesh txtSpeed;
        public TextMesh txtTurbo;
        public TextMesh txtAltitude;
        public Color turboColor = Color.white;
        public Color highlightColor = Color.yellow;
        float cHighlight;

        void Awake()
        {
            s = this;
        }

        void Start()
        {
            Game.s.speedometer = gameObject;
        }

        public void highlightTurbo()
        {
            cHighlight = 1f;
        }

        void Update()
        {
            cHighlight -= Time.deltaTime;
            txtTurbo.color = cHighlight > 0 ? highlightColor : turboColor;
            mgCar car = Game.s.hasClient ? Game.s.client.drivingCar : null;
            if (!car) return;
            txtSpeed.text = Mathf.RoundToInt(car.curSpeed) + " km/h";
            txtTurbo.text = "Turbo " + Mathf.RoundToInt(car.turboJuice) + "%";
            txtAltitude.text = "Alt " + Mathf.RoundToInt(car.altitude) + " m";
        }
    }
}
