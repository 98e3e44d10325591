// Stand-in server, part 3: online rooms.
using Microsoft.AspNetCore.Builder;

namespace StandInServer
{
    public partial class GameServer
    {
        void mapRooms(WebApplication app)
        {
        }

        void stopRooms()
        {
        }
    }
}
