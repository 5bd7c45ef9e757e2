/*
 * Record types mapped to tables by the SQLite library's attributes; AlertRecord declares no
 * primary key.
 */
using System;
using SQLite;

namespace SolsaVex.AppLogic
{
    public class AlertRecord
    {
        public string Title { get; set; }
        public string Detail {get; set;}
        public string Page { get; set; }
        public string ItemID { get; set; }
        public DateTime TimeStamp { get; set; }
    }

    public class ResultRecord
    {
        /// <summary>
        /// The log text itself is the key, so storing identical text twice collides.
        /// </summary>
        [PrimaryKey]
        public string ResultLog { get; set; }
    }

    public class RatingRecord
    {
        /// <summary>
        /// The database assigns this id when the record is inserted.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int RatingRecordId { get; set; }

        public string EntityType { get; set; }

        public int EntityID { get; set; }

        public int LastRating {get;set;}
    }

    public class VideoRecord
    {
        [PrimaryKey]
        public int VideoId { get; set; }
    }

}
