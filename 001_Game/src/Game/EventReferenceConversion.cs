/*
 * Builds an EventReference for a flow parameter from either a plain string or an
 * EventArgReference's value; canConvert accepts only those two sources.
 */
using System;
using TouhouCardEngine;

namespace Game
{
    public class EventReferenceConversion : TouhouCardEngine.ParamConversion
    {
		public override bool canConvert(Type from, Type to)
		{
			return typeof(EventReference).IsAssignableFrom(to) && (typeof(string).IsAssignableFrom(from) || typeof(EventArgReference).IsAssignableFrom(from));
		}
		public override object convert(TouhouCardEngine.Flow flow, object input, Type to)
		{
			// Detect type
			if (input is string str)
			{
				// Both branches pass 0 as the first argument, and any other input is returned
				// unchanged.
				return new EventReference(0, str);
			}
			if (input is EventArgReference argRef)
			{
				return new EventReference(0, argRef.value);
			}
			return input;
		}
	}
}
