using System.Collections.Generic;

namespace SolsaVex.Model
{
    /// <summary>
    /// One category of classrooms as a group of the grouped list.
    /// </summary>
    public class ModelCatagoryClassRooms : List<ClassRoom>
    {
        public string HeaderName { get; set; }
        public bool IsVisibleShowAll { get; set; }
        public ClassRoomCategories CatagoryHeader { get; set; }

        public ModelCatagoryClassRooms() { }
        public ModelCatagoryClassRooms(List<ClassRoom> List) : base(List) { }
    }
}
