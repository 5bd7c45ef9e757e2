/*
 * Describes one content item of a topic and exposes a lazily built thumbnail and a completion flag
 * for binding. ThumbNail builds its image source once and caches it. A video whose URL yields a
 * YouTube ID gets that video's high-quality preview image, and an article gets a fixed article
 * image. Other types, and videos with no match, keep the default thumbnail.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SolsaVex.Model
{
    public class TopicContent : INotifyPropertyChanged
    {
        public int TopicContentID { get; set; }
        public ContentType Type { get; set; }
        public string Name { get; set; }
        public string URL { get; set; }

        ImageSource m_ThumbNail;
        public ImageSource ThumbNail {
            get
            {
                // Cached after the first read, so later changes to URL or Type do not alter the
                // thumbnail.
                if(m_ThumbNail==null)
                {
                    //To Show default Thumbnail incase of error loading image for certain video
                    string ThumbNailURL = "https://content.example/images/AppImages/DefaultVideoThumbnail.png";
                    // A null URL makes Regex.Match throw; the catch then stores whatever address
                    // was chosen so far.
                    try
                    {
                        if (Type == ContentType.Video)
                        {
                            string strYoutubeThumbNail = ConvertToYouTubeThumbnailUrl(URL);
                            if (!String.IsNullOrEmpty(strYoutubeThumbNail))
                            {
                                ThumbNailURL = strYoutubeThumbNail;
                            }
                        }
                        else if (Type == ContentType.Article)
                        {
                            ThumbNailURL = "https://content.example/images/AppImages/Article.png";
                        }

                        m_ThumbNail = ThumbNailURL;
                    }
                    catch(Exception)
                    { 
                        m_ThumbNail = ThumbNailURL;
                    }
                }
                
                
                return m_ThumbNail;
            }
        }

        /// <summary>
        /// Captures an 11-character ID made of letters, digits, '_' and '-' that follows a marker
        /// such as "?v=", "&amp;v=", "/v/", "watch/" or "youtu.be/". It builds the hqdefault.jpg
        /// address from that ID.
        /// </summary>
        public string ConvertToYouTubeThumbnailUrl(string videoUrl)
        {
            string strReturn = "";
            // Regular expression to match and capture YouTube video ID
            var youtubeRegex = new System.Text.RegularExpressions.Regex(@"(?:.+?)?(?:\/v\/|watch\/|\?v=|\&v=|youtu\.be\/|\/v=|^youtu\.be\/)([a-zA-Z0-9_-]{11})+", System.Text.RegularExpressions.RegexOptions.Compiled);
            var match = youtubeRegex.Match(videoUrl);

            if (match.Success)
            {
                // Extract the matched YouTube video ID
                strReturn = "https://img.youtube.com/vi/" + match.Groups[1].Value + "/hqdefault.jpg";
            }

            // Empty when nothing matched, which makes ThumbNail keep its default.
            return strReturn;
        }

        bool m_bIsAlreadyDone;
        /// <summary>
        /// Raises a change notification only when the value really changes.
        /// </summary>
        public bool IsAlreadyDone
        {
            get
            {
                return m_bIsAlreadyDone;
            }
            set
            {
                if(m_bIsAlreadyDone!=value)
                {
                    m_bIsAlreadyDone = value;
                    NotifyPropertyChanged("IsAlreadyDone");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] String name = "")
        {
            if (name != "")
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
