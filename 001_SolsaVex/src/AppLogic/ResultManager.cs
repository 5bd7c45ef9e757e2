/*
 * Keeps the app's local SQLite store of results, saved jobs, ratings, alerts and class rooms, plus
 * rows whose presence by ID marks a video, article or class task as already seen. Every method
 * except Initialize first opens the shared static connection if the flag says it is not open yet,
 * then runs one sqlite-net call inside a try block. Failures are swallowed: add, update and delete
 * methods return false, the queries return an empty collection, zero or false, and the two
 * class-room writes return nothing. The connection and the initialized flag are the only state
 * shared between calls.
 */
using SolsaVex.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace SolsaVex.AppLogic
{
    /// <summary>
    /// A table with only its primary key column; a row existing is what IsArticalAlreadyRead tests,
    /// and inserting the same ID a second time fails on the key, so AddArtical then returns false.
    /// </summary>
    public class ArticalRecord
    {
        [SQLite.PrimaryKey]
        public int ArticalId { get; set; }
    }

    /// <summary>
    /// Same key-only marker table as ArticalRecord, read by IsClassTaskAlreadyRead.
    /// </summary>
    public class ClassTaskRecord
    {
        [SQLite.PrimaryKey]
        public int ClassTaskID { get; set; }
    }

    public class ResultManager
    {
        /// <summary>
        /// Null until Initialize runs, which is why each method checks m_bInitialized before
        /// touching it.
        /// </summary>
        static SQLite.SQLiteConnection m_Connection;
        static bool m_bInitialized;

        /// <summary>
        /// Opens SolsaVex.sqlite in the application folder and creates any table not yet present,
        /// so running it against an existing database keeps its rows. It returns true or throws;
        /// nothing is caught here, and callers invoke it outside their try blocks, so an open
        /// failure reaches their caller.
        /// </summary>
        public static bool Initialize()
        {
            string DatabasePath = Path.Combine(PlatformD.Instance.GetApplicationPath(), "SolsaVex.sqlite");
            // The true argument makes sqlite-net store DateTime columns as ticks.
            m_Connection = new SQLite.SQLiteConnection(DatabasePath, true);
            m_Connection.CreateTable<ResultRecord>();
            m_Connection.CreateTable<VideoRecord>();
            m_Connection.CreateTable<ArticalRecord>();
            m_Connection.CreateTable<RatingRecord>();
            m_Connection.CreateTable<Job>();
            m_Connection.CreateTable<AlertRecord>();
            m_Connection.CreateTable<ClassTaskRecord>();
            m_Connection.CreateTable<ClassRoom>();
            return true;
        }

        public static ObservableCollection<ResultRecord> GetResults()
        {
            // Lazy start: the first call from any method opens the connection and later calls skip
            // this.
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            ObservableCollection<ResultRecord> retResults = new ObservableCollection<ResultRecord>();
            try
            {
                // LINQ Reverse loads every row and flips the order SQLite returned them in, since
                // no ORDER BY is sent; on failure the empty collection created above is returned.
                retResults = new ObservableCollection<ResultRecord>(m_Connection.Table<ResultRecord>().Reverse());
            }
            catch (Exception ex)
            {

            }

            return retResults;
        }

        public static ObservableCollection<Job> GetFevoriteJob()
        {
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            ObservableCollection<Job> FevJob = new ObservableCollection<Job>();
            try
            {
                // sqlite-net turns OrderByDescending into ORDER BY Time DESC, so the largest Time
                // comes first.
                FevJob = new ObservableCollection<Job>(m_Connection.Table<Job>().OrderByDescending(x => x.Time));
            }
            catch (Exception ex)
            {

            }
            return FevJob;
        }

        public static bool AddResult(ResultRecord Result)
        {
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            try
            {
                // A constraint failure such as a duplicate primary key throws and is reported as
                // false.
                m_Connection.Insert(Result);
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        public static bool AddFavoriteJob(Job Fev_Job)
        {
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            try
            {
                m_Connection.Insert(Fev_Job);
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inserts without checking for an existing rating on the same entity; UpdateRating and
        /// GetRating act only on the first matching row.
        /// </summary>
        public static bool AddReating(RatingRecord rating)
        {
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            try
            {
                m_Connection.Insert(rating);
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        public static bool UpdateRating(int EntityID, string EntityType, int NewRating)
        {
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            try
            {
                // Example: with no row for entity 7 of the given type the array is empty,
                // Result[0] throws IndexOutOfRangeException, the catch returns false and nothing
                // is written.
                var Result = m_Connection.Table<RatingRecord>().Where(a => ((a.EntityID == EntityID) && (a.EntityType == EntityType))).ToArray();
                Result[0].LastRating = NewRating;
                m_Connection.Update(Result[0]);
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        public static int GetRating(int entityID, string entityType)
        {
            int LastRate = 0;
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            try
            {
                // No match leaves LastRate at 0, because indexing the empty array throws before
                // the assignment.
                var Result = m_Connection.Table<RatingRecord>().Where(a => ((a.EntityID == entityID) && (a.EntityType == entityType)));
                LastRate = Result.ToArray()[0].LastRating;
            }
            catch (Exception ex)
            {

            }
            return LastRate;
        }

        public static bool DeleteResult(ResultRecord Result)
        {
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            try
            {
                // sqlite-net deletes by the object's primary key, so a key with no stored row
                // removes nothing and still returns true.
                m_Connection.Delete(Result);
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        public static bool DeleteFavoriteJob()
        {
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            try
            {
                // Clears every saved job (the Job table) in one statement and returns true even
                // when no row was removed.
                m_Connection.Execute($@"DELETE FROM Job");
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        public static bool DeleteFavoriteJobAt(int jobId)
        {
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            try
            {
                // The ? placeholder binds jobId as a parameter; an ID with no row deletes nothing
                // and still returns true.
                m_Connection.Execute("DELETE FROM Job where JobID == ?", jobId);
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        public static bool AddVideo(VideoRecord video)
        {
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            try
            {
                m_Connection.Insert(video);
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }


        public static bool AddArtical(ArticalRecord artical)
        {
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            try
            {
                m_Connection.Insert(artical);
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        public static bool AddClassTask(ClassTaskRecord classTask)
        {
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            try
            {
                m_Connection.Insert(classTask);
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        public static bool IsClassTaskAlreadyRead(int ClassTaskID)
        {
            bool retVal = false;
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            try
            {
                // The comparison below holds for any row the filter returns, so the answer is true
                // exactly when a row with this ID exists; an empty array throws on Result[0] and
                // leaves false.
                var Result = m_Connection.Table<ClassTaskRecord>().Where(a => ((a.ClassTaskID == ClassTaskID))).ToArray();
                if (ClassTaskID == Result[0].ClassTaskID)
                {
                    retVal = true;
                }
            }
            catch (Exception ex)
            {

            }
            return retVal;
        }

        public static bool IsArticalAlreadyRead(int ArticalId)
        {
            bool retVal = false;
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            try
            {
                // Same existence test as IsClassTaskAlreadyRead, on the article table.
                var Result = m_Connection.Table<ArticalRecord>().Where(a => ((a.ArticalId == ArticalId))).ToArray();
                if (ArticalId == Result[0].ArticalId)
                {
                    retVal = true;
                }
            }
            catch (Exception ex)
            {

            }
            return retVal;
        }

        public static bool IsVideoAlreadyViewed(int VideolId)
        {
            bool retVal = false;
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            try
            {
                // Same existence test, on the video table.
                var Result = m_Connection.Table<VideoRecord>().Where(a => ((a.VideoId == VideolId))).ToArray();
                if (VideolId == Result[0].VideoId)
                {
                    retVal = true;
                }
            }
            catch (Exception ex)
            {

            }
            return retVal;
        }

        public static bool IsJobSaved(int JobId)
        {
            bool retVal = false;
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            try
            {
                // Same existence test, on the saved job table.
                var Result = m_Connection.Table<Job>().Where(a => ((a.JobID == JobId))).ToArray();
                if (JobId == Result[0].JobID)
                {
                    retVal = true;
                }
            }
            catch (Exception ex)
            {

            }
            return retVal;
        }

        public static bool AddAlert(AlertRecord alert)
        {
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            try
            {
                m_Connection.Insert(alert);
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        public static ObservableCollection<AlertRecord> GetAlerts()
        {
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            ObservableCollection<AlertRecord> retAlerts = new ObservableCollection<AlertRecord>();
            try
            {
                // Like GetResults, rows come back in the reverse of SQLite's unordered read order.
                retAlerts = new ObservableCollection<AlertRecord>(m_Connection.Table<AlertRecord>().Reverse());
            }
            catch (Exception ex)
            {

            }

            return retAlerts;
        }

        /// <summary>
        /// Insert-or-update keyed on ClassRoomID; LastAccessTime is stamped first so both branches
        /// store it, and the caller's object is changed as well.
        /// </summary>
        public static void MarkClassRoomAccessed(ClassRoom AccessedClassRoom)
        {
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            AccessedClassRoom.LastAccessTime = DateTime.Now;
            ClassRoom ExistingClassRoom = null;
            try
            {
                // sqlite-net Get throws when no row has that primary key; the empty catch turns
                // that into null, which selects Insert below.
                ExistingClassRoom = m_Connection.Get<ClassRoom>(AccessedClassRoom.ClassRoomID);
            }
            catch (Exception ex)
            {
            }
            try
            {
                if (ExistingClassRoom != null)
                {
                    // Update rewrites every column of the stored row from the passed object, not
                    // only LastAccessTime.
                    m_Connection.Update(AccessedClassRoom);
                }
                else
                {
                    m_Connection.Insert(AccessedClassRoom);
                }
            }
            catch (Exception ex)
            {
            }
        }

        public static ObservableCollection<ClassRoom> GetClassRooms()
        {
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            ObservableCollection<ClassRoom> retClassRoom = new ObservableCollection<ClassRoom>();
            try
            {
                retClassRoom = new ObservableCollection<ClassRoom>(m_Connection.Table<ClassRoom>().Reverse());
            }
            catch (Exception ex)
            {

            }

            return retClassRoom;
        }

        /// <summary>
        /// Makes the table hold exactly the IDs in ClassRooms: stored rows whose ID is absent are
        /// deleted, new IDs are inserted stamped with now, and rows already present keep their
        /// stored values. Example: table {1,2,3} with input {2,3,4} deletes 1, inserts 4, and
        /// leaves 2 and 3 with their old access times.
        /// </summary>
        public static void SyncClassRoomsToDB(IEnumerable<ClassRoom> ClassRooms)
        {
            if (!m_bInitialized)
            {
                m_bInitialized = Initialize();
            }
            try
            {
                // Loaded once, so ClassRoomIdsInDB still lists deleted IDs in the add step; that
                // cannot add anything wrongly, since those IDs are absent from the input.
                var ClassRoomsInDB = m_Connection.Table<ClassRoom>().ToList();
                var ClassRoomIdsInDB = ClassRoomsInDB.Select(x => x.ClassRoomID);
                // ClassRooms is enumerated several times here and below, so it has to yield the
                // same items on each pass; ToList fixes the delete set before any Delete runs.
                foreach (var classRoomId in ClassRoomIdsInDB.Except(ClassRooms.Select(x => x.ClassRoomID)).ToList())
                {
                    m_Connection.Delete<ClassRoom>(classRoomId);
                }
                var ClassRoomIdsToAdd = ClassRooms.Select(x => x.ClassRoomID).Except(ClassRoomIdsInDB).ToList();
                // If any Delete or Insert throws, the remaining steps are skipped while earlier
                // ones stay applied, and the caller is not told.
                foreach (ClassRoom ClassRoomItem in ClassRooms.Where(x => ClassRoomIdsToAdd.Contains(x.ClassRoomID)))
                {
                    ClassRoomItem.LastAccessTime = DateTime.Now;
                    m_Connection.Insert(ClassRoomItem);
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
