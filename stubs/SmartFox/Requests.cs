// Part of the SmartFox 2X client API replacement (namespace Sfs2X.Requests): the requests the
// game sends; SmartFox.Send writes each as one line of the wire format.
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public interface IRequest
    {
    }

    public class LoginRequest : IRequest
    {
        internal readonly string UserName, Password, ZoneName;

        public LoginRequest(string userName, string password, string zoneName)
        {
            UserName = userName;
            Password = password;
            ZoneName = zoneName;
        }
    }

    public class ExtensionRequest : IRequest
    {
        internal readonly string Command;
        internal readonly ISFSObject Params;
        internal readonly Room Room;

        public ExtensionRequest(string extCmd, ISFSObject parameters) : this(extCmd, parameters, null)
        {
        }

        public ExtensionRequest(string extCmd, ISFSObject parameters, Room room)
        {
            Command = extCmd;
            Params = parameters;
            Room = room;
        }
    }

    public class PublicMessageRequest : IRequest
    {
        internal readonly string Message;

        public PublicMessageRequest(string message)
        {
            Message = message;
        }
    }
}
