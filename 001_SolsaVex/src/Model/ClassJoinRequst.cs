/*
 * Holds a classroom's id and name together with a user id.
 */
namespace SolsaVex.Model
{
    public class ClassJoinRequst
    {
        public int ClassRoomId { get; set; }

        public string ClassRoomName { get; set; }

        public string UserUniqueId { get; set; }
    }
}
