/*
 * Holds a domain name and a server id, set once in the constructor and exposed read-only.
 */
namespace Obverel.Domain.Business.ActiveDirectory
{
    public class ConnectionDomain
    {
        private readonly string _name;
        private readonly int _firstServerId;

        public string Name { get => _name; }
        public int FirstServerId { get => _firstServerId; }

        public ConnectionDomain(string name, int firstServerId)
        {
            _name = name;
            _firstServerId = firstServerId;
        }
    }
}
