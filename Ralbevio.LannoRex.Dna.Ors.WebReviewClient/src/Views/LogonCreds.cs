/*
 * Holds the review ID and e-mail typed on the logon page and checks each value as it is set. The
 * setters throw on bad input, which the TwoWay bindings with ValidatesOnExceptions show as
 * validation errors. Accepted values raise PropertyChanged so that bound values and IsValid are
 * read again.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Views
{
    /// <summary>
    /// Logon Credentials
    /// </summary>
    public class LogonCreds : INotifyPropertyChanged
    {
        private string mEmail;
        /// <summary>
        /// Kept as a number; 0 means no ID has been accepted.
        /// </summary>
        private long mReviewId;

        /// <summary>
        /// Initializes a new instance of the <see cref="LogonCreds"/> class.
        /// </summary>
        public LogonCreds()
        {

        }

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </returns>
        public bool IsValid
        {
            // Both values must have passed their setters, and a review ID of 0 or below fails.
            get { return mReviewId > 0 && !String.IsNullOrEmpty(mEmail); }
        }


        /// <summary>
        /// Gets or sets the review id.
        /// </summary>
        /// <value>The review id.</value>
        /// <exception cref="ArgumentNullException">if <paramref name="value"/> == null</exception>
        /// <exception cref="ArgumentException">if <paramref name="value"/> is not a number.</exception>
        public string ReviewId
        {
            get 
            {
                string id = String.Empty;
                // An unset ID reads back as an empty string rather than "0".
                if( mReviewId != 0 )
                    id = mReviewId.ToString(CultureInfo.InvariantCulture);

                return id; 
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("value");

                // TryParse writes 0 into mReviewId when it fails, so a rejected entry also clears
                // the previous ID and IsValid reads false before the exception is thrown.
                if( !Int64.TryParse(value, out mReviewId) )
                {
                    throw new ArgumentException("Invalid Review ID.");
                }

                // Announces both names so that bindings on IsValid update along with the ID.
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs("ReviewId"));
                    handler(this, new PropertyChangedEventArgs("IsValid"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>The email.</value>
        /// <exception cref="ArgumentNullException">if <paramref name="value"/> == null</exception>
        /// <exception cref="ArgumentException">if <paramref name="value"/> is not a valid e-mail address.</exception>
        public string Email
        {
            get { return mEmail; }
            set 
            {
                if(string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("value");

                if (!System.Text.RegularExpressions.Regex.IsMatch(value, @"^[a-zA-Z0-9\.\-_]+@([a-zA-Z0-9\.\-_]+\.)+[a-zA-Z0-9]{2,4}$"))
                {
                    throw new ArgumentException("Invalid Email Address.");
                }
                
                // Stored only after both checks pass, so a rejected value keeps the previous
                // e-mail.
                mEmail = value; 

                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs("Email"));
                    handler(this, new PropertyChangedEventArgs("IsValid"));
                }
            }
        }


        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
