/*
 * Resolves type names received over the network into Type objects. It tries Type.GetType first,
 * then asks each loaded assembly, or in getType only the given assemblies. GetMethodInfo takes the
 * MethodInfo out of a lambda whose body is a method call.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace NitoriNetwork.Common {
    public class TypeHelper {

        public static bool tryGetType(string typeName, out Type type) {
            // Without an assembly-qualified name, Type.GetType searches only the calling assembly
            // and the core library. The full names written by NetDataExtension are not
            // assembly-qualified, so the assembly scan is what finds most types.
            type = Type.GetType(typeName);
            if (type is null) {
                foreach (var v in AppDomain.CurrentDomain.GetAssemblies()) {
                    type = v.GetType(typeName);
                    if (type != null) {
                        return true;
                    }
                }
                return false;
            } else {
                return true;
            }
        }

        /// <summary>
        /// 获取自身程序集中的类型，如果失败则在指定的程序集中查找，未指定时扩大到所有已加载的程序集
        /// </summary>
        /// <returns>找不到时为null</returns>
        public static Type getType(string typeName, params Assembly[] assemblies) {
            Type type = Type.GetType(typeName);
            if (type is null) {
                // 优先使用指定的程序集
                foreach (var assembly in assemblies is null || assemblies.Length == 0 ? AppDomain.CurrentDomain.GetAssemblies() : assemblies) {
                    // 遍历当前域中所有加载的程序集，并查找类型
                    type = assembly.GetType(typeName);
                    if (type != null) {
                        // 成功找到类型
                        break;
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// 获得表达式函数的 MethodInfo
        /// </summary>
        public static MethodInfo GetMethodInfo<T>(Expression<Action<T>> expression) {
            // Example: x => x.Foo(1) gives Foo, x => x.Bar().Baz() gives Baz as the outermost
            // call, and a body that is not a call, such as an object creation, throws
            // ArgumentException.
            MethodCallExpression outermostExpression = expression.Body as MethodCallExpression;
            if (outermostExpression != null) {
                return outermostExpression.Method;
            }

            throw new ArgumentException("Expression is not a method", nameof(expression));
        }
    }
}
