/*
 * Measurement program states: inactive, active, four working phases (zeroing, ramp up, test data,
 * rinse) and one wait state for each phase.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_MEASPROG_STATE : sbyte
    {
        PROGSTATE_INACTIVE = 0,
        PROGSTATE_ACTIVE = 1,
        PROGSTATE_ZEROING = 2,
        PROGSTATE_RAMP_UP = 3,
        PROGSTATE_TEST_DATA = 4,
        PROGSTATE_RINSE = 5,
        PROGSTATE_WAIT_ZERO = 6,
        PROGSTATE_WAIT_RAMP = 7,
        PROGSTATE_WAIT_TEST = 8,
        PROGSTATE_WAIT_RINSE = 9,
    }
}
