using System;
using System.Linq;

namespace TouhouCardEngine
{
    public static class GenericHelper
    {
        /// <summary>
        /// Finds an interface of type that is a construction of the open generic rawGeneric (e.g.
        /// INodeConstProxy&lt;&gt;) and gives its type arguments.
        /// </summary>
        public static bool HasInterfaceOfRawGeneric(Type type, Type rawGeneric, out Type[] genericArguments)
        {
            genericArguments = null;
            if (type == null || rawGeneric == null)
                return false;
            var interfaces = type.IsInterface ? type.GetInterfaces().Prepend(type) : type.GetInterfaces();
            foreach (var i in interfaces)
            {
                if (i.IsGenericType && i.GetGenericTypeDefinition() == rawGeneric)
                {
                    genericArguments = i.GetGenericArguments();
                    return true;
                }
            }
            return false;
        }
    }
}
