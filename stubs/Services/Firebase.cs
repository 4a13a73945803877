// Stand-in for the Firebase SDK: dependencies are always available; Messaging raises its events when
// a host or test sends a message or a token; Remote Config fetches the values set as the server's
// (ServerValues), else its defaults.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public class FirebaseException : Exception
    {
        public int ErrorCode { get; private set; }
        public FirebaseException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }
    }

    public class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() { return Task.FromResult(DependencyStatus.Available); }
    }
}

namespace Firebase.Messaging
{
    public enum Error { Unknown, InvalidArgument }

    public class FirebaseNotification
    {
        public string Title, Body;
    }

    public class FirebaseMessage
    {
        public FirebaseNotification Notification;
        public string From = "";
        public Uri Link;
        public IDictionary<string, string> Data = new Dictionary<string, string>();
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; private set; }
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; private set; }
        public TokenReceivedEventArgs(string token) { Token = token; }
    }

    public static class FirebaseMessaging
    {
        public static bool TokenRegistrationOnInitEnabled { get; set; } = true;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        /// <summary>The topics subscribed to (not an SDK member).</summary>
        public static readonly List<string> Topics = new List<string>();

        public static Task SubscribeAsync(string topic)
        {
            lock (Topics) Topics.Add(topic);
            return Task.CompletedTask;
        }

        public static Task RequestPermissionAsync() { return Task.CompletedTask; }

        /// <summary>Delivers a message as the messaging service would (not an SDK member).</summary>
        public static void Send(FirebaseMessage message) { MessageReceived?.Invoke(null, new MessageReceivedEventArgs(message)); }

        /// <summary>Delivers a registration token (not an SDK member).</summary>
        public static void SendToken(string token) { TokenReceived?.Invoke(null, new TokenReceivedEventArgs(token)); }
    }
}

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Failure, Pending }
    public enum FetchFailureReason { Throttled, Error }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
        public DateTime ThrottledEndTime { get; internal set; }
    }

    public struct ConfigValue
    {
        public string StringValue { get; internal set; }
    }

    public static class FirebaseRemoteConfig
    {
        /// <summary>The values on the server (not an SDK member); null means the server can't be reached.</summary>
        public static Dictionary<string, string> ServerValues = new Dictionary<string, string>();
        static readonly Dictionary<string, string> defaults = new Dictionary<string, string>();
        static Dictionary<string, string> fetched = new Dictionary<string, string>();
        static readonly Dictionary<string, string> active = new Dictionary<string, string>();
        public static ConfigInfo Info { get; private set; } = new ConfigInfo();

        public static void SetDefaults(IDictionary<string, object> values)
        {
            lock (active)
                foreach (var pair in values) defaults[pair.Key] = pair.Value + "";
        }

        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            return Task.Run(() =>
            {
                lock (active)
                {
                    if (ServerValues == null)
                    {
                        Info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Failure, LastFetchFailureReason = FetchFailureReason.Error };
                        throw new FirebaseException(1, "The server could not be reached.");
                    }
                    fetched = new Dictionary<string, string>(ServerValues);
                    Info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Success };
                }
            });
        }

        public static bool ActivateFetched()
        {
            lock (active)
            {
                active.Clear();
                foreach (var pair in fetched) active[pair.Key] = pair.Value;
                return true;
            }
        }

        public static IEnumerable<string> Keys
        {
            get
            {
                lock (active)
                {
                    var keys = new HashSet<string>(defaults.Keys);
                    keys.UnionWith(active.Keys);
                    return keys;
                }
            }
        }

        public static ConfigValue GetValue(string key)
        {
            lock (active)
            {
                string value;
                if (!active.TryGetValue(key, out value)) defaults.TryGetValue(key, out value);
                return new ConfigValue { StringValue = value ?? "" };
            }
        }
    }
}
