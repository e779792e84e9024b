// Part of the SmartFox 2X client API replacement (namespace Sfs2X.Entities): the user and room
// the events carry, as interfaces with plain implementing classes.
namespace Sfs2X.Entities
{
    public interface User
    {
        int Id { get; }
        string Name { get; }
        bool IsItMe { get; }
    }

    public interface Room
    {
        string Name { get; }
        string GroupId { get; }
    }

    public class SFSUser : User
    {
        public SFSUser(int id, string name, bool isItMe)
        {
            Id = id;
            Name = name;
            IsItMe = isItMe;
        }

        public int Id { get; }
        public string Name { get; }
        public bool IsItMe { get; }
    }

    public class SFSRoom : Room
    {
        public SFSRoom(string name, string groupId)
        {
            Name = name;
            GroupId = groupId;
        }

        public string Name { get; }
        public string GroupId { get; }
    }
}
