using TouhouCardEngine;

namespace Game
{
    public abstract partial class SerializablePropModifier<T>
    {
        /// <summary>
        /// Copies the shared names and the change amount; each subclass copies its own fields.
        /// </summary>
        public SerializablePropModifier(PropModifier<T> modifier) : base(modifier)
        {
            defaultValue = modifier.defaultValue;
        }
    }
}
