// Stand-in for Facepunch.Steamworks' Steamworks.Data.Achievement: an achievement entry (the game's are not defined here).
namespace Steamworks.Data
{
    public struct Achievement
    {
    }
}
