// Stand-in for Facepunch.Steamworks' Steamworks.Data.Achievement: an achievement entry (none exist without Steam).
namespace Steamworks.Data
{
    public struct Achievement
    {
    }
}
