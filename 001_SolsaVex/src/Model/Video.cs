namespace SolsaVex.Model
{
    public class Video
    {
        public int VideoID { get; set; }
        public string Name { get; set; }
        public string URL { get; set; }
        public bool IsAlreadyDone { get; set; }

        /// <summary>
        /// TopicContentID is the VideoID, so what WebPage records is found again by VideoID.
        /// </summary>
        public TopicContent ToTopicContents()
        {
            return new TopicContent
            {
                TopicContentID = VideoID,
                Type = ContentType.Video,
                Name = Name,
                URL = URL,
                IsAlreadyDone = IsAlreadyDone
            };
        }
    }
}
