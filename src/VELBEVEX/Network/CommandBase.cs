/*
 * Models one API call. A subclass supplies the request body and receives the reply JSON through
 * SetResponseBody, while callers start the call through the obsolete Play or by subscribing to
 * OnRequestAsObservable. Both routes store success, error and critical callbacks on the command.
 * They also add a handler that hands the command to NetworkManager.Request when
 * NetworkManager.InitializedEvent is raised. Request bodies go out as JsonUtility JSON after
 * SetRequired stamps fresh ApiBase client values, and replies expose a timestamp, a message and
 * session data.
 */
using System;
using UnityEngine;
using UniRx;
using UnityEngine.Networking;

namespace VELBEVEX.Network
{
    public static class CommandBaseExtensions
    {
        /// <summary>
        /// The instance method of the same name takes precedence over this extension in the call
        /// below, so this forwards to CommandBase.OnRequestAsObservable with T fixed to the
        /// receiver's static type.
        /// </summary>
        public static IObservable<T> OnRequestAsObservable<T>(this T self) where T : CommandBase
        {
            return self.OnRequestAsObservable<T>();
        }
    }

    public abstract class CommandBase
    {
        #region member

        public SucceededDelegate SucceededEvent { get; protected set; }
        public ErrorDelegate ErrorEvent { get; protected set; }
        public CriticalDelegate CriticalEvent { get; protected set; }
        public virtual string ApiName { get; protected set; }

        public string RequestJson
        {
            get
            {
                // Stamps a new ApiBase before serializing, so every read of this JSON carries the
                // client values NetworkManager holds at that moment.
                Request.SetRequired();
                return JsonUtility.ToJson(Request);
            }

            // Overwrites fields of the existing Request object, so the subclass must already have
            // set Request.
            set { JsonUtility.FromJsonOverwrite(value, Request); }
        }

        protected RequestBodyBase Request { get; set; }

        public ResponseBodyBase ResponseBase { get; protected set; }

        #endregion member

        #region public

        [Obsolete("`CommandBase.Play' is obsolete: `Please use OnRequestAsObservable'")]
        public void Play(SucceededDelegate succeededEvent, ErrorDelegate errorEvent)
        {
            SucceededEvent = succeededEvent;
            ErrorEvent = errorEvent;
            CriticalEvent = () => { };

            // Only adds a handler, and nothing is sent until InitializedEvent is raised. Each Play
            // call adds one more handler for this command.
            NetworkManager.InitializedEvent += () =>
            {
                NetworkManager.Request(this);
            };
        }
        
        public IObservable<T> OnRequestAsObservable<T>() where T : CommandBase
        {
            // The work happens per subscription: each subscriber replaces the three callbacks and
            // adds its own InitializedEvent handler. Nothing is requested until something
            // subscribes.
            return Observable.Create<T>(observer =>
            {
                SucceededEvent = () =>
                {
                    // Success emits the command itself, cast to T, and then completes; the cast
                    // yields null if the command is not a T.
                    observer.OnNext(this as T);
                    observer.OnCompleted();
                };
                ErrorEvent = (ex) =>
                {
                    observer.OnError(ex);
                };
                CriticalEvent = () =>
                {
                    // A critical failure completes without any value or error, so subscribers see
                    // an empty sequence.
                    observer.OnCompleted();
                };

                NetworkManager.InitializedEvent += () =>
                {
                    NetworkManager.Request(this);
                };

                return Disposable.Create(() => { });
            });
        }
        public abstract void SetResponseBody(string json);

        #endregion public

        #region class

        public abstract class RequestBodyBase
        {
            protected virtual UserBase User { get; set; }
            protected abstract ApiBase Api { get; set; }

            public void SetRequired()
            {
                // User is optional; a body without one only gets the ApiBase stamp.
                Api = new ApiBase();
                if (User != null)
                {
                    User.SetRequired();
                }
            }
        }

        [Serializable]
        public class ApiBase
        {
            [SerializeField] private string atime;
            [SerializeField] private int platform;
            [SerializeField] private string cver;
            [SerializeField] private string adid;

            public ApiBase()
            {
                this.atime = NetworkManager.ActionTime;
                this.platform = NetworkManager.Config.Platform;
                this.cver = NetworkManager.ClientVersion;
                this.adid = NetworkManager.AdvertiseID;
            }
        }

        public class UserBase
        {
            public virtual void SetRequired()
            {
            }
        }

        public abstract class ResponseBodyBase
        {
            [SerializeField] private long timestamp;
            [SerializeField] private string message;

            public long Timestamp
            {
                get { return this.timestamp; }
                protected set { this.timestamp = value; }
            }

            public string Message
            {
                get { return this.message; }
                protected set { this.message = value; }
            }


            public abstract ResponseDataBase Data { get; protected set; }
        }

        public abstract class ResponseDataBase
        {
            #region member

            /// <summary>
            /// These fields are set only when JsonUtility fills them from the reply, since the
            /// properties below have getters only. The field names are the JSON keys.
            /// </summary>
            [SerializeField] private string sessionid;
            [SerializeField] private string shared_key;
            [SerializeField] private string uid;
            [SerializeField] private string pwd;
            [SerializeField] private string url_update;

            public string Sessionid
            {
                get { return this.sessionid; }
            }

            public string SharedKey
            {
                get { return this.shared_key; }
            }

            public string Uid
            {
                get { return this.uid; }
            }

            public string Pwd
            {
                get { return pwd; }
            }

            public string UrlUpdate
            {
                get { return url_update; }
            }

            #endregion member

        }

        #endregion class
    }
}
