namespace SolsaVex.Model
{
    public class Article
    {
        public int ArticleExID { get; set; }
        public string Name { get; set; }
        public string URL { get; set; }
        public bool IsAlreadyDone { get; set; }

        /// <summary>
        /// TopicContentID is the ArticleExID, so what WebPage records is found again by ArticleExID.
        /// </summary>
        public TopicContent ToTopicContents()
        {
            return new TopicContent
            {
                TopicContentID = ArticleExID,
                Type = ContentType.Article,
                Name = Name,
                URL = URL,
                IsAlreadyDone = IsAlreadyDone
            };
        }
    }
}
