/*
 * Builds a buff reference from a card pool id and define id, stored in fields inherited from
 * DefineReference.
 */
using System;
using MessagePack;
using TouhouCardEngine;

namespace TouhouCardEngine
{
    [Serializable]
    public class BuffReference : DefineReference
    {
        public BuffReference(long cardPoolId, int defineId)
        {
            this.cardPoolId = cardPoolId;
            this.defineId = defineId;
        }
    }
}
