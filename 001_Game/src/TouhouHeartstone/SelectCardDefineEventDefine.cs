using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A player chooses one of some card defines.
    /// </summary>
    public class SelectCardDefineEventDefine : THHEventDefine
    {
        public const string VAR_DEFINES = "卡牌定义";
        public const string VAR_SELECTED = "所选卡牌";
        public SelectCardDefineEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER), var<CardDefine[]>(VAR_DEFINES), var<CardDefine>(VAR_SELECTED));
        }
        protected override string logName => "选择卡牌定义";
        /// <summary>
        /// The player chooses one of count defines taken at random among the defines (all of them
        /// when count is not less than their number nor more than 0).
        /// </summary>
        public static Task<EventArg> doEvent(CardEngine game, Player player, CardDefine[] defines, int count)
        {
            defines = defines?.Where(d => d != null).ToArray() ?? new CardDefine[0];
            if (count > 0 && count < defines.Length)
                defines = defines.randomTake(game, count).ToArray();
            return game.doEvent<SelectCardDefineEventDefine>(async arg =>
            {
                var options = arg.getVar<CardDefine[]>(VAR_DEFINES);
                if (options.Length == 0 || player == null)
                    return;
                var request = new DiscoverRequest() { playersId = new[] { player.id }, cardRefArray = options.Select(d => d.getDefineRef()).ToArray() };
                var reference = (await THHGame.askRequest(game, request, THHGame.getRequestTimeout(game)) as DiscoverResponse)?.cardDefRef;
                arg.setVar(VAR_SELECTED, options.FirstOrDefault(d => d.getDefineRef() == reference));
            }, (VAR_PLAYER, player), (VAR_DEFINES, defines), (VAR_SELECTED, null));
        }
    }
}
