// Stand-in of Save Game Free (BayatGames): src only imports the namespace. A namespace exists in a
// library only through a type in it, hence the one empty type.
namespace BayatGames.SaveGameFree
{
    internal static class SaveGame
    {
    }
}
