/*
 * Registers methods with a MethodExecutor and turns one RPCRequestV3 into an RPCResponseV3 by
 * invoking the named method with the request's arguments. Failures do not propagate; they become
 * responses that carry an ExceptionSerializer. An RPCDontResponseException produces null, which
 * callers take to mean no reply is sent.
 */
using System;

namespace NitoriNetwork.Common {
    public class RPCExecutorV3 : MethodExecutor {
        private TouhouCardEngine.Shared.IBasicLogger log { get; }

        public RPCExecutorV3(TouhouCardEngine.Shared.IBasicLogger logger) {
            log = logger;
        }

        /// <summary>
        /// Registers every public method that GetMethods reports, all against the same target. For
        /// a class type this list also includes members inherited from object, such as ToString.
        /// </summary>
        public void addMethod(object target, Type t) {
            foreach (var v in t.GetMethods()) {
                base.addMethod(target, v);
            }
        }

        public void addMethod<T>(T target) {
            addMethod(target, typeof(T));
        }

        public void addMethod<T>() {
            // Registers the type's methods with a null target.
            addMethod(null, typeof(T));
        }

        /// <returns>应答包，为null代表拒绝应答</returns>
        public RPCResponseV3 invoke(RPCRequestV3 request) {
            try {
                return new RPCResponseV3(invokeMethod(request.MethodName, request.Arguments));
            } catch (RPCDontResponseException) {
                log?.logTrace("拒绝回复远程调用请求 " + request.MethodName);
                return null;
            } catch (System.Reflection.TargetInvocationException e) {
                log?.logWarn($"执行远程广播请求 {request.MethodName} 时出现错误：{e.InnerException}");
                return new RPCResponseV3(new ExceptionSerializer(e.InnerException));
            } catch (Exception e) {
                log?.logWarn($"执行远程广播请求 {request.MethodName} 时出现错误：{e}");
                return new RPCResponseV3(new ExceptionSerializer(e));
            }
        }


        /// <summary>
        /// Handles errors the same way as the form above, and also passes constructerArgs to the
        /// executor along with the request.
        /// </summary>
        public RPCResponseV3 invoke(RPCRequestV3 request, object[] constructerArgs) {
            try {
                return new RPCResponseV3(invokeMethod(request.MethodName, request.Arguments, constructerArgs));
            } catch (RPCDontResponseException) {
                log?.logTrace("拒绝回复远程调用请求 " + request.MethodName);
                return null;
            } catch (System.Reflection.TargetInvocationException e) {
                log?.logWarn($"执行远程广播请求 {request.MethodName} 时出现错误：{e.InnerException}");
                return new RPCResponseV3(new ExceptionSerializer(e.InnerException));
            } catch (Exception e) {
                log?.logWarn($"执行远程广播请求 {request.MethodName} 时出现错误：{e}");
                return new RPCResponseV3(new ExceptionSerializer(e));
            }
        }
    }
}
