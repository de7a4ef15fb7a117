using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;

namespace VELBEVEX.Network
{
    /// <summary>
    /// Sends the API commands to the game server and keeps the user's session between them.
    /// <para>
    /// API names: a command posts to BaseApiUrl + ApiName, and ApiName is its class name with the
    /// first word in lower case, a slash, then the other words in snake_case: UserEntry is
    /// "user/entry", HomeIndex "home/index", CardSkillTreeBulkOpen "card/skill_tree_bulk_open".
    /// </para>
    /// <para>
    /// Request: POST, Content-Type application/json, the command's RequestJson:
    /// {"api":{"atime":"unix seconds","platform":2,"cver":"client version","adid":"device id"},
    ///  "user":{"uid":"user id","sessionid":"session id"}, then the command's own fields}.
    /// Every key of a command's request and data is the snake_case of its C# name (cardId is
    /// "card_id", SkillTreeOpenRate "skill_tree_open_rate").
    /// </para>
    /// <para>
    /// Answer: HTTP 200 and {"timestamp":unix seconds,"message":"text","error_id":0,
    /// "data":{"sessionid":"","shared_key":"","uid":"","pwd":"","url_update":"", then the
    /// command's data}}. An error_id other than 0 is an error: level * 100000 + code, as
    /// NetworkException reads it (ErrorLevel, ErrorCode), with message as the text shown to the
    /// player and data still read (url_update for a client update). Session values left empty
    /// keep the ones before. An unknown API or a bad request is answered the same way, e.g.
    /// error_id 200000 (Critical). Anything else (no connection, time-out, HTTP error, a body
    /// that is not JSON) is a client error (ClientErrorType).
    /// </para>
    /// </summary>
    public class NetworkManager
    {
        /// <summary>
        /// The keys of the session values in PlayerPrefs.
        /// </summary>
        private const string SaveKeyPrefix = "VELBEVEX.Network.";

        private static NetworkConfig config;
        private static NetworkActivity activity;
        private static int connectionCount;

        /// <summary>
        /// The manager object, which keeps what the screens cache for the session.
        /// </summary>
        public static NetworkManager Instance { get; } = new NetworkManager();

        /// <summary>
        /// The dance items, kept from the first request of TeamSelect.
        /// </summary>
        public DanceItemInfo DanceItemInfo { get; set; }

        /// <summary>
        /// A handler added is called once, when the manager is ready: it readies itself (settings
        /// and saved session) on first use, so that is at once.
        /// </summary>
        public static event InitializeDelegate InitializedEvent
        {
            add
            {
                Initialize();
                value?.Invoke();
            }

            remove { }
        }

        public static NetworkConfig Config
        {
            get
            {
                Initialize();
                return config;
            }
        }

        /// <summary>
        /// The server's address, ending in a slash; GAME_SERVER_URL replaces the settings' one.
        /// </summary>
        public static string BaseApiUrl
        {
            get { return (Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? Config.InitialApiUrl).TrimEnd('/') + "/"; }
        }

        /// <summary>
        /// The time of the request, in seconds since 1970 (UTC).
        /// </summary>
        public static string ActionTime
        {
            get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture); }
        }

        public static string ClientVersion
        {
            get { return Application.version; }
        }

        public static string AdvertiseID
        {
            get { return SystemInfo.deviceUniqueIdentifier; }
        }

        /// <summary>
        /// Whether this device has a user (an entry answered a uid).
        /// </summary>
        public static bool IsEntry
        {
            get { return !string.IsNullOrEmpty(Uid); }
        }

        /// <summary>
        /// True while a request is in flight.
        /// </summary>
        public static bool IsConnection
        {
            get { return connectionCount > 0; }
        }

        public static string Uid { get; private set; }

        public static string Pwd { get; private set; }

        public static string SessionId
        {
            get { return Activity.SessionId; }
        }

        public static string SharedKey
        {
            get { return Activity.SharedKey; }
        }

        private static NetworkActivity Activity
        {
            get
            {
                Initialize();
                return activity;
            }
        }

        /// <summary>
        /// Sends the command. Its SucceededEvent follows the answer; an error goes through
        /// NetworkErrorHandler.Analyze and then, when the handler goes on, to ErrorEvent (Warning
        /// and Others, which the caller may retry or handle) or CriticalEvent (the rest). A
        /// connection failure, time-out or server failure is sent again up to RetryCount times.
        /// </summary>
        public static void Request(CommandBase command)
        {
            Initialize();
            connectionCount++;
            Send(command, 0);
        }

        /// <summary>
        /// The API name of a command class, by the rule above.
        /// </summary>
        public static string ApiNameOf(string className)
        {
            var words = Regex.Split(className, "(?<=[a-z0-9])(?=[A-Z])");
            return words[0].ToLowerInvariant() + "/" + string.Join("_", words, 1, words.Length - 1).ToLowerInvariant();
        }

        private static void Initialize()
        {
            if (config != null)
            {
                return;
            }

            var loaded = Resources.Load<NetworkConfig>(NetworkConfig.ConfigName);
            if (loaded == null)
            {
                throw new InvalidOperationException("Resources/" + NetworkConfig.ConfigName + " is missing.");
            }

            loaded.Initialize();
            activity = new NetworkActivity(PlayerPrefs.GetString(SaveKeyPrefix + "shared_key", loaded.InitialSharedKey));
            activity.Update(null, PlayerPrefs.GetString(SaveKeyPrefix + "sessionid"), 0);
            Uid = PlayerPrefs.GetString(SaveKeyPrefix + "uid");
            Pwd = PlayerPrefs.GetString(SaveKeyPrefix + "pwd");
            config = loaded;
        }

        private static void Send(CommandBase command, int retried)
        {
            var upload = new UploadHandlerRaw(Encoding.UTF8.GetBytes(command.RequestJson)) { contentType = "application/json" };
            var request = new UnityWebRequest(BaseApiUrl + command.ApiName, UnityWebRequest.kHttpVerbPOST, new DownloadHandlerBuffer(), upload);
            request.timeout = Mathf.CeilToInt(config.TimeoutSeconds);
            request.SendWebRequest().completed += _ =>
            {
                var exception = Receive(command, request);
                request.Dispose();

                // Only what may pass on a second try is sent again: no connection, a time-out or
                // a failing server, which are the client errors of the Warning level.
                if (exception != null && exception.ClientErrorType != ClientErrorType.None
                    && exception.ErrorLevel == ErrorLevel.Warning && retried < config.RetryCount)
                {
                    Send(command, retried + 1);
                    return;
                }

                connectionCount--;
                if (exception == null)
                {
                    command.SucceededEvent?.Invoke();
                    return;
                }

                NetworkErrorHandler.Analyze(command, exception, () => RaiseError(command, exception), () => { });
            };
        }

        /// <summary>
        /// Reads the answer into the command and keeps its session values; gives the error, or
        /// null when it succeeded.
        /// </summary>
        private static NetworkException Receive(CommandBase command, UnityWebRequest request)
        {
            if (request.isNetworkError)
            {
                return new NetworkException(request.error == "Request timeout" ? ClientErrorType.Timeout : ClientErrorType.WWW);
            }

            if (request.responseCode == 404)
            {
                return new NetworkException(ClientErrorType.NotFound);
            }

            var text = request.downloadHandler.text;
            ErrorAnswer answer;
            try
            {
                answer = JsonUtility.FromJson<ErrorAnswer>(text);
                command.SetResponseBody(text);
            }
            catch (ArgumentException)
            {
                answer = null;
            }

            if (answer == null || command.ResponseBase == null || (request.isHttpError && answer.ErrorId == 0))
            {
                return new NetworkException(request.isHttpError ? ClientErrorType.WWW : ClientErrorType.FailedParse);
            }

            Keep(command.ResponseBase);
            if (answer.ErrorId == 0)
            {
                return null;
            }

            var exception = new NetworkException(answer.ErrorId);
            exception.SetMessage(command.ResponseBase.Message);
            return exception;
        }

        /// <summary>
        /// Keeps the answer's session values for the next requests and saves them as the user's.
        /// </summary>
        private static void Keep(CommandBase.ResponseBodyBase body)
        {
            var data = body.Data;
            if (data == null)
            {
                return;
            }

            activity.Update(data.SharedKey, data.Sessionid, body.Timestamp);
            Uid = string.IsNullOrEmpty(data.Uid) ? Uid : data.Uid;
            Pwd = string.IsNullOrEmpty(data.Pwd) ? Pwd : data.Pwd;
            PlayerPrefs.SetString(SaveKeyPrefix + "uid", Uid);
            PlayerPrefs.SetString(SaveKeyPrefix + "pwd", Pwd);
            PlayerPrefs.SetString(SaveKeyPrefix + "shared_key", activity.SharedKey ?? string.Empty);
            PlayerPrefs.SetString(SaveKeyPrefix + "sessionid", activity.SessionId ?? string.Empty);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Warnings and Others reach the caller's error handler, which may retry or show its own
        /// message; the other levels end the command with no value.
        /// </summary>
        private static void RaiseError(CommandBase command, NetworkException exception)
        {
            if (exception.ErrorLevel == ErrorLevel.Warning || exception.ErrorLevel == ErrorLevel.Others)
            {
                command.ErrorEvent?.Invoke(exception);
            }
            else
            {
                command.CriticalEvent?.Invoke();
            }
        }

        /// <summary>
        /// The error field of an answer.
        /// </summary>
        [Serializable]
        private class ErrorAnswer
        {
            [SerializeField] private int error_id;

            public int ErrorId => this.error_id;
        }
    }
}
