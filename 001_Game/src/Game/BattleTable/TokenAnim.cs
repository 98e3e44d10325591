// The files of the battle table name this namespace in a using; it holds no types yet.
namespace Game.BattleTable.TokenAnim
{
}
