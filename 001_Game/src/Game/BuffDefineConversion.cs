/*
 * Lets a flow parameter typed as BuffDefine be filled from a DefineReference: canConvert accepts
 * only that type pair, and convert looks the reference up in the flow's current game.
 */
using System;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;

namespace Game
{
    public class BuffDefineConversion : ParamConversion
    {
        public override bool canConvert(Type from, Type to)
        {
            return typeof(DefineReference).IsAssignableFrom(from) && typeof(BuffDefine).IsAssignableFrom(to);
        }

        public override object convert(TouhouCardEngine.Flow flow, object input, Type to)
        {
            if (input is DefineReference defineRef)
            {
                // The result is null when the flow's environment has no game.
                return flow.env.game?.getBuffDefine(defineRef);
            }

            return null;
        }
    }
}
