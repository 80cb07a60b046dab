

/*
 * Declares one call a passenger must answer: jumpOutOfHoldZone with a flag.
 */
namespace Zalritor
{
    public interface IPassenger
    {
        void jumpOutOfHoldZone(bool b);
    }
}
