using Game;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// An event the game log can describe: a text template with its arguments, the card and the
    /// player it is about, and its targets.
    /// </summary>
    public interface IDescribableEventDefine
    {
        /// <summary>
        /// The text describing the event to the viewer, to localize with its arguments.
        /// </summary>
        string localizeTemplateString(CardEngine game, EventArg eventArg, Player viewer);
        object[] localizeStringArgs(CardEngine game, EventArg eventArg, Player viewer);
        /// <summary>
        /// The short name of the event in the log, to localize with its arguments.
        /// </summary>
        string localizeLogItemNameTemplate(CardEngine game, EventArg eventArg);
        object[] localizeLogItemNameArgs(CardEngine game, EventArg eventArg);
        DescribableCard getCard(CardEngine game, EventArg eventArg, Player viewer);
        Player getPlayer(CardEngine game, EventArg eventArg);
        DescribableCard[] getTargets(CardEngine game, EventArg eventArg, Player viewer);
    }
}
