/*
 * Groups class rooms under one category header. The list starts empty, and the list-taking
 * constructor copies the given rooms into it, leaving the header unset.
 */
using SolsaVex.Model;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SolsaVex.ViewModel
{
    public class CatagoryClassRooms
    {
        public ClassRoomCategories CatagoryHeader { get; set; }
        public List<ClassRoom> ClassRoomList { get; set; } = new List<ClassRoom>();

        public CatagoryClassRooms() { }
        public CatagoryClassRooms(List<ClassRoom> List)
        {
            // AddRange throws on a null list.
            ClassRoomList.AddRange(List);
        }
    }
}
