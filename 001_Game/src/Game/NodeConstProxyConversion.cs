/*
 * Converts between plain values and INodeConstProxy<T> wrappers. canConvert unwraps either side to
 * its generic argument and accepts the pair when those types are assignable. convert builds the
 * target through a constructor that accepts the input's runtime type.
 */
using System;
using TouhouCardEngine;

namespace Game
{
	public class NodeConstProxyConversion : TouhouCardEngine.ParamConversion
    {
		public override bool canConvert(Type from, Type to)
		{
			// Type restore
			if (TouhouCardEngine.GenericHelper.HasInterfaceOfRawGeneric(from, typeof(INodeConstProxy<>), out var fromArgs))
			{
				from = fromArgs[0];
			}
			if (TouhouCardEngine.GenericHelper.HasInterfaceOfRawGeneric(to, typeof(INodeConstProxy<>), out var toArgs))
			{
				to = toArgs[0];
			}

			return to.IsAssignableFrom(from);
		}

        public override object convert(Flow flow, object input, Type to)
		{
            if (input != null)
			{
                var constructor = to.GetConstructor(new [] {input.GetType()});
                if (constructor != null)
				{
                    return constructor.Invoke(new []{input});
				}
            }

            // When the input is null or no such constructor exists, the input is returned as it
            // is, which covers the plain assignable case.
            return input;
		}
	}
}
