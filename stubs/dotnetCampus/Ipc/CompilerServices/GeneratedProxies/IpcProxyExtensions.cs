// Stand-in for dotnetCampus.Ipc: the proxies and joints the real library generates, made at run time.
// A call travels as JSON {"type", "method", "args"} in a request and comes back as {"result"} or {"error"}.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using dotnetCampus.Ipc.Pipes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace dotnetCampus.Ipc.CompilerServices.GeneratedProxies
{
    public static class IpcProxyExtensions
    {
        private static readonly ConditionalWeakTable<IpcProvider, ConcurrentDictionary<string, object>> Joints = new();

        /// <summary>
        /// Returns an object whose calls of <typeparamref name="T"/> run on the joint the peer created for it.
        /// </summary>
        public static T CreateIpcProxy<T>(this IpcProvider ipcProvider, PeerProxy peer) where T : class
        {
            var proxy = DispatchProxy.Create<T, IpcProxy<T>>();
            ((IpcProxy<T>)(object)proxy).Peer = peer;
            return proxy;
        }

        /// <summary>
        /// Lets peers call <paramref name="realInstance"/> through their proxies of <typeparamref name="T"/>.
        /// </summary>
        public static void CreateIpcJoint<T>(this IpcProvider ipcProvider, T realInstance) where T : class
        {
            var joints = Joints.GetValue(ipcProvider, _ => new ConcurrentDictionary<string, object>());
            joints[typeof(T).FullName!] = realInstance;
            ipcProvider.RequestHandler = (peerName, request) => HandleAsync(ipcProvider, joints, peerName, request);
        }

        private static async Task<byte[]> HandleAsync(IpcProvider ipcProvider, ConcurrentDictionary<string, object> joints, string peerName, byte[] request)
        {
            object response;
            try
            {
                var call = JObject.Parse(Encoding.UTF8.GetString(request));
                var typeName = (string)call["type"]!;
                var methodName = (string)call["method"]!;
                ipcProvider.IpcConfiguration.IpcLoggerProvider?.Invoke(ipcProvider.IpcServerName)
                    .LogInformation($"{peerName} calls {typeName}.{methodName}");
                if (!joints.TryGetValue(typeName, out var joint))
                {
                    throw new InvalidOperationException($"No joint for {typeName}.");
                }

                var interfaceType = joint.GetType().GetInterfaces().First(x => x.FullName == typeName);
                var args = (JArray)call["args"]!;
                var method = interfaceType.GetMethods().First(x => x.Name == methodName && x.GetParameters().Length == args.Count);
                var parameters = method.GetParameters().Select((p, i) => args[i].ToObject(p.ParameterType)).ToArray();
                var result = method.Invoke(joint, parameters);
                if (result is Task task)
                {
                    await task.ConfigureAwait(false);
                    result = task.GetType().IsGenericType ? ((dynamic)task).Result : null;
                }

                response = new { result };
            }
            catch (Exception e)
            {
                response = new { error = (e as TargetInvocationException)?.InnerException?.Message ?? e.Message };
            }

            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(response));
        }
    }
}
