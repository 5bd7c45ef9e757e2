using System;
using SQLite;

namespace SolsaVex.Model
{
    /// <summary>
    /// A virtual classroom from the server; the user's rooms are stored as rows of the
    /// "ClassRoom" table. LastAccessTime is set on the device only.
    /// </summary>
    public class ClassRoom
    {
        [PrimaryKey]
        public int ClassRoomID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string WhatToExpect { get; set; }
        public string Prerequisites { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string ImageURL { get; set; }
        public ClassRoomType Type { get; set; }
        public DateTime LastAccessTime { get; set; }
    }
}
