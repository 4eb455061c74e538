/*
 * A bindable record of one review participant: name, email, online and completion flags, whether
 * their comments are shown, a removed flag and two display colors. Comment reads Color to paint
 * that reviewer's highlights, strikethroughs and ink, and compares Email with the review's current
 * reviewer to decide ReviewerIsAuthor.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    public class Reviewer : INotifyPropertyChanged
    {
        string mName;
        string mEmail;
        bool mIsOnline;
        bool mIsMarkedComplete;
        bool mShowReviewerComments;
        bool mIsRemoved;
        Color mColor;
        Color mSelectedColor;

        /// <summary>
        /// New reviewers show their comments by default and take entries 0 and 1 of the array
        /// GetColors returns, so that array needs at least two colors. Color and SelectedColor have
        /// no setters and stay fixed afterward.
        /// </summary>
        public Reviewer()
        {
            mShowReviewerComments = true;
            Color[] reviewerColors = ReviewerColorHelper.GetColors();
            mColor = reviewerColors[0];
            mSelectedColor = reviewerColors[1];
        }

        public string Name
        {
            set
            {
                mName = value;
                this.OnPropertyChanged("Name");
            }
            get
            {
                return mName;
            }
        }
        public string Email
        {
            set
            {
                // Stored lower-cased using the current culture's rules, so Email always reads back
                // lower-case; a null value throws NullReferenceException.
                mEmail = value.ToLower();
                this.OnPropertyChanged("Email");
            }
            get
            {
                return mEmail;
            }
        }
        public bool IsOnline
        {
            set
            {
                // IsOnline and IsMarkedComplete raise PropertyChanged only on a real change,
                // whereas the other setters raise it on every assignment.
                if (mIsOnline != value)
                {
                    mIsOnline = value;
                    this.OnPropertyChanged("IsOnline");
                }
            }
            get
            {
                return mIsOnline;
            }
        }
        public bool IsMarkedComplete
        {
            get
            {
                return mIsMarkedComplete;
            }
            set
            {
                if (mIsMarkedComplete != value)
                {
                    mIsMarkedComplete = value;
                    OnPropertyChanged("IsMarkedComplete");
                }
            }
        }
        public bool IsReviewerCommentsShown
        {
            set
            {
                // Defaults to true from the constructor.
                mShowReviewerComments = value;
                OnPropertyChanged("IsReviewerCommentsShown");
            }
            get
            {
                return mShowReviewerComments;
            }
        }
        public Color Color
        {
            get
            {
                return mColor;
            }
        }
        public Color SelectedColor
        {
            get
            {
                return mSelectedColor;
            }
        }
        public bool IsRemoved
        {
            set
            {
                mIsRemoved = value;
                OnPropertyChanged("IsRemoved");
            }
            get
            {
                return mIsRemoved;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
