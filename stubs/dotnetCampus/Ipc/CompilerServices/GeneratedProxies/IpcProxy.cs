// Stand-in for dotnetCampus.Ipc: a generated proxy; each call waits for the peer's joint to answer.
using System;
using System.Reflection;
using System.Text;
using dotnetCampus.Ipc.CompilerServices.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace dotnetCampus.Ipc.CompilerServices.GeneratedProxies
{
    public class IpcProxy<T> : DispatchProxy where T : class
    {
        internal PeerProxy Peer { get; set; } = null!;

        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
        {
            var attribute = typeof(T).GetCustomAttribute<IpcPublicAttribute>();
            var returnType = targetMethod!.ReturnType;
            try
            {
                var request = JsonConvert.SerializeObject(new { type = typeof(T).FullName, method = targetMethod.Name, args = args ?? Array.Empty<object?>() });
                var call = Peer.GetResponseAsync(Encoding.UTF8.GetBytes(request));
                if (attribute is { Timeout: > 0 } && !call.Wait(attribute.Timeout))
                {
                    throw new TimeoutException($"{typeof(T).Name}.{targetMethod.Name} got no answer in {attribute.Timeout} ms.");
                }

                var response = JObject.Parse(Encoding.UTF8.GetString(call.GetAwaiter().GetResult()));
                if (response["error"] is { } error)
                {
                    throw new InvalidOperationException((string?)error);
                }

                return returnType == typeof(void) ? null : response["result"]?.ToObject(returnType);
            }
            catch (Exception) when (attribute?.IgnoresIpcException == true)
            {
                return returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
            }
        }
    }
}
