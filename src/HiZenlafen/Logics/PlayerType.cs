/*
 * Says who controls a player: a human, the network or the computer.
 */
namespace HiZenlafen.Logics
{
    public enum PlayerType : int
    {
        Human = 0,
        Network = 1,
        Computer = 2,
    }
}
