// Part of the SmartFox 2X client API replacement (namespace Sfs2X.Entities): the user and room
// the events carry, as interfaces, and a plain class for the user.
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
}
