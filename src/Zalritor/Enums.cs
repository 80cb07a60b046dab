/*
 * Named values for teams, play modes, arena rules, vehicle kinds, connection state and sounds.
 */
namespace Zalritor
{
    public enum TeamName { Neutral, Red, Blue }

    public enum PlayMode { Arena, Defend, Race, FreeRoam }

    public enum ArenaMode { CaptureTheFlag, TeamDeathMatch }

    public enum CarType { Car, Boat, Jet }

    public enum NetStatus { Connected, NotConnected }

    public enum SoundType { HitBlast }
}
