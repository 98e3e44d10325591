/*
 * Closes the generic CardUIList over CardUIItem as a non-generic type.
 */
namespace Game.BattleTable
{
public class CardUIList : CardUIList<CardUIItem>
{
}
}
