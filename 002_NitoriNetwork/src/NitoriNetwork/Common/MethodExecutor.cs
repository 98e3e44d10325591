/*
 * Keeps registered methods with their target objects and invokes them by name and runtime
 * arguments. Methods are added with addMethod first; both invokeMethod overloads use getMethod to
 * pick the first registered method whose name, parameter count and argument types fit. The
 * overload with constructor arguments can also create a fresh instance of the declaring type when
 * no target object is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TouhouCardEngine.Shared;

namespace NitoriNetwork.Common
{
    public class MethodExecutor
    {
        /// <summary>
        /// Keyed by method, so one MethodInfo holds a single target; the value may be null for
        /// static methods or for methods meant to be run on a constructed instance.
        /// </summary>
        private Dictionary<MethodInfo, object> rpcMethodDict { get; } = new();

        public void addMethod(object target, MethodInfo method)
        {
            // A method already added is refused even when the target differs.
            if (rpcMethodDict.ContainsKey(method))
                throw new ArgumentException("Method " + method.Name + " is already exists. Target: " + target.GetType().Name);

            rpcMethodDict.Add(method, target);
        }

        public MethodInfo getMethod(string name, params object[] args)
        {
            // Among fitting overloads, the first key in dictionary enumeration order wins.
            return rpcMethodDict.Keys.FirstOrDefault(m =>
            {
                if (m.Name != name) return false;
                ParameterInfo[] parameters = m.GetParameters();
                if (parameters.Length != args.Length) return false;
                // A null argument fits any reference-type parameter but fails for a value type,
                // because IsInstanceOfType(null) is false: null for a string passes, null for an
                // int rejects the method.
                for (int i = 0; i < args.Length; i++)
                    if (args[i] != null || parameters[i].ParameterType.IsValueType)
                        if (!parameters[i].ParameterType.IsInstanceOfType(args[i]))
                            return false;
                return true;
            });
        }

        public object invokeMethod(string methodName, object[] args)
        {
            MethodInfo methodInfo = getMethod(methodName, args);

            if (methodInfo != null)
                return methodInfo.Invoke(methodInfo.IsStatic ? null : rpcMethodDict[methodInfo], args);

            throw new MissingMethodException("未找到方法" + methodName);
        }

        public object invokeMethod(string methodName, object[] args, object[] constructerArgs)
        {
            MethodInfo methodInfo = getMethod(methodName, args);
            if (methodInfo == null) throw new MissingMethodException("未找到方法" + methodName);

            if (methodInfo.IsStatic)
                return methodInfo.Invoke(null, args);

            if (rpcMethodDict.ContainsKey(methodInfo))
            {
                object obj = rpcMethodDict[methodInfo];
                if (obj != null)
                    return methodInfo.Invoke(obj, args);
            }

            // Public constructors are tried in the order returned; the first one whose parameters
            // can all be filled is used.
            var constructors = methodInfo.DeclaringType.GetConstructors();
            foreach (var constructor in constructors)
            {
                ParameterInfo[] paramsNeed = constructor.GetParameters();
                // Constructors needing more parameters than were given are skipped; a
                // parameterless one always qualifies.
                if (paramsNeed.Length <= constructerArgs.Length)
                {
                    object[] conArgs = new object[paramsNeed.Length];
                    bool okToCreate = true;

                    for (int i = 0; i < paramsNeed.Length; i++)
                    {
                        bool matched = false;
                        // Each parameter takes the first given argument whose type fits, so one
                        // argument can fill several parameters and extras are ignored: a (Foo,
                        // Bar) constructor given [bar, foo] gets (foo, bar).
                        foreach (object givenParam in constructerArgs)
                        {
                            if (paramsNeed[i].ParameterType.IsInstanceOfType(givenParam))
                            {
                                conArgs[i] = givenParam;
                                matched = true;
                                break;
                            }
                        }

                        if (!matched)
                        {
                            okToCreate = false;
                            break;
                        }
                    }

                    if (okToCreate)
                    {
                        // The new instance is used for this call only and is not stored.
                        object instance = constructor.Invoke(conArgs);
                        return methodInfo.Invoke(instance, args);
                    }
                }
            }

            string givenTypes = string.Join(",", constructerArgs.Select(e => e.GetType().Name));
            // The error lists the given argument types and every constructor's parameter types.
            string constructorTypes = string.Join(",", constructors.Select(e => "(" + string.Join(",", e.GetParameters().Select(f => f.ParameterType.Name)) + ")"));

            throw new Exception($"找到了方法{methodName}，但提供的构造参数{givenTypes}无法构造对象{methodInfo.DeclaringType}[{constructorTypes}]。");
        }
    }
}
