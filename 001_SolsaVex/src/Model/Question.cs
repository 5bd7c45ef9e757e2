/*
 * Holds one four-choice question and the user's answer to it. Each choice keeps its text, its
 * correct mark and the user's pick together in a private Option object. The A to D properties read
 * and write slots 0 to 3 of that array, so reordering the array moves all three values together.
 * Scoring compares picks with correct marks on every slot, and the image and color properties turn
 * stored data into Xamarin.Forms values.
 */
using System;
using Xamarin.Forms;

namespace SolsaVex.Model
{
    public class Question
    {
        /// <summary>
        /// Keeps a choice's text, correct mark and user pick in one object, so a swap in the array
        /// cannot separate them.
        /// </summary>
        private class Option
        {
            public string OptionText { get; set; }

            public bool IsCorrect { get; set; }

            public bool IsUserSelected { get; set; }

            public bool IsAnswerCorrect { get; }
        }

        private Option[] m_Options;

        static readonly Random m_Random = new Random();

        public int MCQuestionID { get; set; }

        public int CourseTopicID { get; set; }

        public string QuestionText { get; set; }

        public byte[] QuestionImage { get; set; }

        public int Weight { get; set; }


        /// <summary>
        /// Reads and writes the text of whatever choice sits in slot 0 now, which after
        /// ChangeOption may be a different choice.
        /// </summary>
        public string OptionA
        {
            get { return m_Options[0].OptionText; }
            set { m_Options[0].OptionText = value; }
        }


        public string OptionB
        {
            get { return m_Options[1].OptionText; }
            set { m_Options[1].OptionText = value; }

        }


        public string OptionC
        {
            get { return m_Options[2].OptionText; }
            set { m_Options[2].OptionText = value; }
        }


        public string OptionD
        {
            get { return m_Options[3].OptionText; }
            set { m_Options[3].OptionText = value; }
        }

        public bool IsOptionA
        {
            get { return m_Options[0].IsCorrect; }
            set { m_Options[0].IsCorrect = value; }
        }

        public bool IsOptionB
        {
            get { return m_Options[1].IsCorrect; }
            set { m_Options[1].IsCorrect = value; }
        }

        public bool IsOptionC
        {
            get { return m_Options[2].IsCorrect; }
            set { m_Options[2].IsCorrect = value; }
        }

        public bool IsOptionD
        {
            get { return m_Options[3].IsCorrect; }
            set { m_Options[3].IsCorrect = value; }
        }

        /// <summary>
        /// True only when the user's picks equal the correct marks on all four slots: with A and C
        /// correct, picking only A gives false, and picking A and C gives true. With no picks, it
        /// is true only if no slot is marked correct.
        /// </summary>
        public bool IsAnswerCorrect
        {
            get { return (IsTogleA == IsOptionA
                       && IsTogleB == IsOptionB
                       && IsTogleC == IsOptionC
                       && IsTogleD == IsOptionD); }
        }

        /// <summary>
        /// True when at least one slot is picked, whether or not the picks are right.
        /// </summary>
        public bool IsAttempted
        {
            get { return (IsTogleA || IsTogleB || IsTogleC || IsTogleD); }
        }

        public bool IsTogleA
        {
            get { return m_Options[0].IsUserSelected; }
            set { m_Options[0].IsUserSelected = value; }
        }

        public bool IsTogleB
        {
            get { return m_Options[1].IsUserSelected; }
            set { m_Options[1].IsUserSelected = value; }
        }

        public bool IsTogleC
        {
            get { return m_Options[2].IsUserSelected; }
            set { m_Options[2].IsUserSelected = value; }
        }

        public bool IsTogleD
        {
              get { return m_Options[3].IsUserSelected; }
            set { m_Options[3].IsUserSelected = value; }
        }

        /// <summary>
        /// Each A to D property dereferences a slot object, so all four slots must exist before any
        /// is used.
        /// </summary>
        public Question()
        {
            m_Options = new Option[4];
            for (int i = 0; i < 4; i++)
            {
                m_Options[i] = new Option();
            }
        }

        /// <summary>
        /// Swaps slot 0 with a random slot from 0 to 3, and a draw of 0 changes nothing. For
        /// example, a draw of 2 moves the old C choice to A and the old A choice to C, each keeping
        /// its text, correct mark and pick.
        /// </summary>
        public void ChangeOption()
        {
            // One Random is shared by all calls, so calls made very close together still draw
            // independent indexes.
            int randIndex = m_Random.Next(m_Options.Length);
            Option tempOption = m_Options[0];
            m_Options[0] = m_Options[randIndex];
            m_Options[randIndex] = tempOption;
        }

        public ImageSource QuestionImage1
        {
            get
            {
                if (QuestionImage != null)
                {

                    // The factory makes a new stream on every request, so each read starts at
                    // the first byte.
                    return ImageSource.FromStream(() => new System.IO.MemoryStream(QuestionImage));
                }
                // With no stored bytes, a string is returned and becomes an ImageSource through
                // the conversion Xamarin.Forms defines from string.
                return "";
            }
        }

        public bool IsQuestionImageAvailable
        {
            get
            {
                // Any non-null array counts, including an empty one.
                if (QuestionImage != null)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Each color property shows LightGreen for a choice marked correct and Black otherwise,
        /// and the user's pick has no effect.
        /// </summary>
        public Color OptionAColor
        {
            get
            {
                Color clr = Color.Black;
                if (IsOptionA)
                    clr = Color.LightGreen;
                return clr;
            }
        }

        public Color OptionBColor
        {
            get
            {
                Color clr = Color.Black;
                if (IsOptionB)
                    clr = Color.LightGreen;
                return clr;
            }
        }

        public Color OptionCColor
        {
            get
            {
                Color clr = Color.Black;
                if (IsOptionC)
                    clr = Color.LightGreen;
                return clr;
            }
        }

        public Color OptionDColor
        {
            get
            {
                Color clr = Color.Black;
                if (IsOptionD)
                    clr = Color.LightGreen;
                return clr;
            }
        }
    }
}
