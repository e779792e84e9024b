// Part of the SmartFox 2X client API replacement (namespace Sfs2X.Core): the events SmartFox hands
// to its listeners, with their parameters in a Hashtable.
using System.Collections;

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public BaseEvent(string type, Hashtable args)
        {
            Type = type;
            Params = args;
        }

        public string Type { get; }
        public IDictionary Params { get; }
    }

    public class SFSEvent : BaseEvent
    {
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string LOGIN = "login";
        public const string LOGIN_ERROR = "loginError";
        public const string LOGOUT = "logout";
        public const string EXTENSION_RESPONSE = "extensionResponse";
        public const string ROOM_JOIN = "roomJoin";
        public const string USER_EXIT_ROOM = "userExitRoom";
        public const string PUBLIC_MESSAGE = "publicMessage";
        public const string ADMIN_MESSAGE = "adminMessage";

        public SFSEvent(string type, Hashtable args) : base(type, args)
        {
        }
    }
}
