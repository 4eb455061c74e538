/*
 * Downloads bug cases from a hosted tracker and gives them to the import base as a string table.
 * Import creates a LogonToken, which reads the API address, signs in with the decrypted stored
 * password and keeps the session token. SetFilter then records the user's current saved filter and
 * applies the chosen one. The case list is streamed into memory with download progress, and
 * readCases parses it into rows and readable column names. The nested using blocks dispose in
 * reverse order, so the original filter is restored while the session is still signed in, and
 * sign-off comes last. The property setters raise change notices, including one for CanImport when
 * its value flips.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;

    /// <summary>
    /// Provides a data source in the form of bug cases from FogBugz.
    /// </summary>
    public class FogBugzSource: ImportSource
    {
        /// <summary>
        /// This fixed field list is requested from the search command, and readCases builds its row
        /// columns in the same order. Each name's lowercase prefix chooses the conversion in
        /// convertColumn. A field added here becomes a new column, shown under a matching resource
        /// name if one exists.
        /// </summary>
        private const string mColumnList = "ixBug,sTitle,fOpen,sStatus,ixStatus,sPriority,ixPriority,sProject,ixProject,sCategory,ixCategory,sArea,ixArea,hrsOrigEst,hrsCurrEst,hrsElapsed,dtOpened,dtResolved,dtClosed,dtLastUpdated,dtDue,sPersonAssignedTo,sEmailAssignedTo,ixPersonAssignedTo,sFixFor,dtFixFor,ixFixFor,sCustomerEmail,sReleaseNotes,ixRelatedBugs,fSubscribed";

        private Uri mServerUri;
        private FogBugzFilter mFilter;
        private string mEmailAddress;
        private string mPassword;

        /// <summary>
        /// Initializes a new instance of the <see cref="FogBugzSource"/> class.
        /// </summary>
        public FogBugzSource ()
        {
            mFilter = new FogBugzFilter ();
        }

        /// <summary>
        /// Gets or sets a value that indicates whether it is safe to
        /// perform the import operation.
        /// </summary>
        [XmlIgnore]
        public override bool CanImport
        {
            get
            {
                // All four settings must be present. Only presence is checked, not whether the
                // server or the credentials work.
                return ( mServerUri != null && mFilter != null &&
                    !String.IsNullOrEmpty (mFilter.InternalName) &&
                    !String.IsNullOrEmpty (mEmailAddress) &&
                    !String.IsNullOrEmpty (mPassword) );
            }
        }

        /// <summary>
        /// Gets or sets the URI of the FogBugz server.
        /// </summary>
        [XmlIgnore]
        public Uri ServerUri
        {
            get
            {
                return mServerUri;
            }
            set
            {
                if ( value != mServerUri ) {
                    // CanImport is sampled before the assignment, so a notice is raised only when
                    // the value flips. For example, setting the address while the filter, e-mail
                    // and password are already set turns it from false to true.
                    bool canImport = CanImport;
                    mServerUri = value;
                    OnPropertyChanged ("ServerUri");
                    // The string form is derived from this field, so its listeners are notified as
                    // well.
                    OnPropertyChanged ("SerializableServerUri");
                    if ( canImport != CanImport ) OnPropertyChanged ("CanImport");
                }
            }
        }

        /// <summary>
        /// Gets or sets the URI of the FogBugz server in string
        /// form, for serialization purposes.
        /// </summary>
        [XmlAttribute ("ServerUri")]
        [SuppressMessage ("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
        public string SerializableServerUri
        {
            get
            {
                return ( mServerUri != null ) ? mServerUri.ToString () : null;
            }
            set
            {
                // A null or malformed string makes the Uri constructor throw, so a serialized
                // source must hold a valid absolute address.
                ServerUri = new Uri (value);
            }
        }

        /// <summary>
        /// Gets the filter currently configured for use by this data
        /// source.
        /// </summary>
        [XmlElement]
        public FogBugzFilter Filter
        {
            get
            {
                return mFilter;
            }
            set
            {
                // Only a different value raises notices. CanImport is checked again because it
                // needs a filter with a non-empty internal name.
                if ( value != mFilter ) {
                    bool canImport = CanImport;
                    mFilter = value;
                    OnPropertyChanged ("Filter");
                    if ( canImport != CanImport ) OnPropertyChanged ("CanImport");
                }
            }
        }

        /// <summary>
        /// Gets or sets the e-mail address used to sign in to FogBugz
        /// to read the data.
        /// </summary>
        [XmlAttribute]
        public string EmailAddress
        {
            get
            {
                return mEmailAddress;
            }
            set
            {
                // Strings compare by value, so assigning the same address again raises nothing.
                if ( value != mEmailAddress ) {
                    bool canImport = CanImport;
                    mEmailAddress = value;
                    OnPropertyChanged ("EmailAddress");
                    if ( canImport != CanImport ) OnPropertyChanged ("CanImport");
                }
            }
        }

        /// <summary>
        /// Gets or sets the encrypted password used to sign in to
        /// FogBugz to read the data. This must only be
        /// set by the <see cref="SetPassword"/> method, which encrypts
        /// the password before assigning it.
        /// </summary>
        [XmlAttribute]
        public string Password
        {
            get
            {
                return mPassword;
            }
            set
            {
                // The value is stored exactly as given. LogonToken decrypts it with the shared
                // static key before sending it to the server.
                if ( value != mPassword ) {
                    bool canImport = CanImport;
                    mPassword = value;
                    OnPropertyChanged ("Password");
                    if ( canImport != CanImport ) OnPropertyChanged ("CanImport");
                }
            }
        }

        /// <summary>
        /// Sets an encrypted password for this FogBugz source.
        /// </summary>
        /// <param name="value">
        /// The password for the source.
        /// </param>
        public void SetPassword (string value)
        {
            // This uses the same static key that LogonToken uses to decrypt, so the stored text
            // decrypts back to this password at sign-in.
            SymmetricEncryption encryptor = new SymmetricEncryption (mEncryptionKey);
            bool canImport = CanImport;
            mPassword = encryptor.Encrypt (value);
            OnPropertyChanged ("Password");
            if ( canImport != CanImport ) OnPropertyChanged ("CanImport");
        }

        internal override ImportSource Clone ()
        {
            // The copy shares the same filter object rather than a copy of it. The other fields
            // are strings and a Uri, which cannot be changed in place.
            return new FogBugzSource () {
                mServerUri = mServerUri,
                mFilter = mFilter,
                mEmailAddress = mEmailAddress,
                mPassword = mPassword,
            };
        }

        internal FogBugzFilter[] ReadFilters ()
        {
            // Signs in only to list the saved filters, and signs off when the token is disposed.
            // HTTP, sign-in and parsing failures propagate to the caller.
            using ( LogonToken token = new LogonToken (mServerUri, mEmailAddress, mPassword) ) {
                return token.ReadFilters ();
            }
        }

        /// <summary>
        /// Imports the case data from the FogBugz data source.
        /// </summary>
        /// <param name="columnNames">
        /// Receives an array of strings containing the names of the
        /// data columns (one for each column of data in the
        /// result).
        /// </param>
        /// <param name="data">
        /// Receives an array of string vectors, one for each case or data
        /// row, with one string per column. This will have the same number
        /// of elements as <paramref name="columnNames"/>. If no data is
        /// returned, <c>null</c> may be given instead of an empty vector.
        /// </param>
        [SuppressMessage ("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        protected override void Import (out string[] columnNames, out string[][] data)
        {
            // Progress starts out indeterminate because the download size is unknown until the
            // response arrives.
            Progress = 0.0;
            HasIndeterminateProgress = true;
            columnNames = null;
            data = null;
            // With no filter the run ends with both outputs null, which the base treats as an
            // empty import.
            if ( mFilter == null ) return;
            StatusMessage = Properties.Resources.Import_FogBugzSource_DownloadingStatus;
            using ( LogonToken token = new LogonToken (mServerUri, mEmailAddress, mPassword) ) {
                // This object is disposed before the token, so the saved filter is restored while
                // the session is still signed in. The search in between runs under the newly
                // applied filter.
                using ( IDisposable filter = token.SetFilter (mFilter.InternalName) ) {
                    using ( WebResponse response = token.ReadCaseList (mColumnList) ) {
                        // ContentLength is -1 when the server gives no length. Only a positive
                        // length switches on determinate progress. Then the download fills 0 to 50
                        // and parsing fills 50 to 100.
                        double length = response.ContentLength;
                        if ( length > 0 ) {
                            Progress = 0.0;
                            HasIndeterminateProgress = false;
                        }
                        using ( MemoryStream stream = new MemoryStream () ) {
                            // The whole body is buffered in memory so it can be rewound and
                            // parsed. A false result means the user cancelled, and both outputs
                            // stay null.
                            if ( !readResponseStream (response, stream, length) ) return;
                            stream.Seek (0, SeekOrigin.Begin);
                            XmlReaderSettings settings = new XmlReaderSettings ();
                            // With CloseInput false, the reader leaves the memory stream for its
                            // own using block to close.
                            settings.CloseInput = false;
                            using ( XmlReader reader = XmlReader.Create (stream, settings) ) {
                                StatusMessage = Properties.Resources.Import_FogBugzSource_ProcessingStatus;
                                // With a known length, parsing starts at 50 and spans 50 points.
                                // Otherwise it starts at 0 and spans the full 100.
                                if ( !readCases (
                                    reader,
                                    ( length > 0 ) ? 50.0 : 0.0,
                                    ( length > 0 ) ? 50.0 : 100.0,
                                    out columnNames,
                                    out data
                                )) return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// SetPassword and LogonToken share this key. Changing it stops previously stored passwords
        /// from decrypting to their original text.
        /// </summary>
        [SuppressMessage ("Microsoft.Performance", "CA1802:UseLiteralsWhereAppropriate")]
        private static readonly string mEncryptionKey = @"{ENCRYPTION-KEY-PLACEHOLDER}";

        /// <summary>
        /// Loads the whole reply into an XPath document and walks each case element. It fills one
        /// string per requested column by matching child element names against the column list, and
        /// a field the reply lacks stays null. It returns false when cancelled or when the reply
        /// has no cases element, and both outputs then stay null.
        /// </summary>
        private bool readCases (
            XmlReader reader,
            double progressStart,
            double progressAmount,
            out string[] columnNames,
            out string[][] data
        )
        {
            columnNames = null;
            data = null;
            XPathDocument doc = new XPathDocument (reader);
            XPathNavigator nav = doc.CreateNavigator ();
            XPathNavigator casesNode = nav.SelectSingleNode ("response/cases");
            string columnList = mColumnList;
            // The column order here fixes the position of every value in each row and in the names
            // array.
            List<string> columns = new List<string> (columnList.Split (','));
            Progress = progressStart;
            if ( casesNode != null ) {
                using ( XmlReader casesReader = casesNode.ReadSubtree () ) {
                    casesReader.MoveToContent ();
                    // The count attribute sets the list's initial capacity and is the divisor for
                    // per-case progress. Negative values are raised to zero.
                    casesReader.MoveToAttribute ("count");
                    double caseCount = Math.Max (0, casesReader.ReadContentAsInt ());
                    casesReader.MoveToElement ();
                    List<string[]> values = new List<string[]> ((int)caseCount);
                    // A cases element with no case children skips the loop and produces an empty
                    // row array.
                    if ( casesReader.ReadToDescendant ("case") ) {
                        do {
                            // Cancellation is checked once per case, before that case is read.
                            if ( IsCanceled ) return false;
                            using ( XmlReader caseReader = casesReader.ReadSubtree () ) {
                                caseReader.MoveToContent ();
                                var value = new string[columns.Count];
                                // Advances past the case element's own start tag and any text
                                // until the first child element, or until the case ends.
                                do {} while (
                                    caseReader.Read () &&
                                    !caseReader.IsStartElement ()
                                );
                                if ( caseReader.IsStartElement () ) {
                                    do {
                                        // Finds the field's position in the 31-name list. That
                                        // position is where the converted value is stored in the
                                        // row.
                                        int index = columns.IndexOf (caseReader.LocalName);
                                        if ( index >= 0 ) {
                                            // ReadElementContentAsString also moves the reader
                                            // past the element, so the inner loop continues with
                                            // the next child and stops at the first node that is
                                            // not a start tag.
                                            value[index] = convertColumn (
                                                caseReader.ReadElementContentAsString (),
                                                columns[index]
                                            );
                                        } else {
                                            caseReader.Skip ();
                                        }
                                    } while ( caseReader.IsStartElement () );
                                }
                                values.Add (value);
                                // Example: with 200 cases and a known length, the 50th case gives
                                // 50 / 200 × 50 + 50 = 62.5.
                                Progress = ( values.Count / caseCount ) * progressAmount + progressStart;
                            }
                        } while ( casesReader.ReadToNextSibling ("case") );
                    }
                    if ( !IsCanceled ) {
                        data = values.ToArray ();
                        columnNames = new string[columns.Count];
                        // Display names come from resource properties named Import_FogBugzColumn_
                        // plus the field name, found by reflection, public or not. A field without
                        // such a resource keeps its raw name, for example ixBug.
                        Type type = typeof (Properties.Resources);
                        for ( int i = 0; i < columnNames.Length; i++ ) {
                            PropertyInfo name = type.GetProperty (
                                "Import_FogBugzColumn_" + columns[i],
                                BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static
                            );
                            if ( name != null ) {
                                columnNames[i] = (string)name.GetValue (null, null);
                            } else {
                                columnNames[i] = columns[i];
                            }
                        }
                        data = values.ToArray ();
                        return true;
                    } else {
                        return false;
                    }
                }
            } else {
                // With no cases element, progress is shown as finished, but the method returns
                // false and both outputs stay null.
                Progress = 100.0;
                return false;
            }
        }

        /// <summary>
        /// Chooses a conversion from the field's lowercase prefix. Prefixes ix and c are parsed as
        /// whole numbers and hrs as decimals, both then formatted for the current culture. Prefix
        /// dt is read as a UTC timestamp. Content that fails to parse, or is null, comes back
        /// unchanged, as do all other prefixes such as s and f.
        /// </summary>
        private static string convertColumn (string content, string columnName)
        {
            string prefix = getColumnPrefix (columnName);
            switch ( prefix ) {
                case "ix": case "c":
                    try {
                        return XmlConvert.ToInt64 (content).ToString ( CultureInfo.CurrentCulture );
                    } catch ( FormatException ) {
                        return content;
                    } catch ( ArgumentNullException ) {
                        return content;
                    } catch ( OverflowException ) {
                        return content;
                    }
                case "hrs":
                    try {
                        return XmlConvert.ToDecimal (content).ToString ( CultureInfo.CurrentCulture );
                    } catch ( FormatException ) {
                        return content;
                    } catch ( ArgumentNullException ) {
                        return content;
                    } catch ( OverflowException ) {
                        return content;
                    }
                case "dt":
                    try {
                        // The value is read as UTC and shifted to local time. The o format gives
                        // ISO 8601 round-trip text with the local offset, and the culture argument
                        // does not change that pattern.
                        DateTime dateTime = XmlConvert.ToDateTime (content, XmlDateTimeSerializationMode.Utc);
                        return dateTime.ToLocalTime ().ToString ("o", CultureInfo.CurrentCulture);
                    } catch ( FormatException ) {
                        return content;
                    } catch ( ArgumentNullException ) {
                        return content;
                    } catch ( NullReferenceException ) {
                        return content;
                    }
                default:
                    return content;
            }
        }

        /// <summary>
        /// Returns the characters before the first uppercase letter: ixBug gives ix, hrsOrigEst
        /// gives hrs and dtDue gives dt. A name with no uppercase letter is returned whole.
        /// </summary>
        private static string getColumnPrefix (string columnName)
        {
            int prefixLength = columnName.Length;
            for ( int i = 0; i < columnName.Length; i++ ) {
                if ( Char.IsUpper (columnName, i) ) {
                    prefixLength = i;
                    break;
                }
            }
            return columnName.Substring (0, prefixLength);
        }

        /// <summary>
        /// Copies the response body to the output in 4096-byte chunks and checks for cancellation
        /// before each read. The loop ends after a read returns zero, which writes nothing.
        /// </summary>
        private bool readResponseStream (
            WebResponse response,
            Stream output,
            double length
        )
        {
            double totalWritten = 0.0;
            using ( Stream input = response.GetResponseStream () ) {
                int bufferSize = 0x1000, written;
                byte[] buffer = new byte[bufferSize];
                do {
                    if ( IsCanceled ) return false;
                    written = input.Read (buffer, 0, bufferSize);
                    output.Write (buffer, 0, written);
                    if ( length > 0 ) {
                        totalWritten += written;
                        // The download fills the first half of the bar. For example, after 4096 of
                        // 8192 bytes, 4096 / 8192 × 50 = 25.
                        Progress = ( totalWritten / length ) * 50.0;
                    }
                } while ( written > 0 );
            }
            // True means the whole body was copied without cancellation.
            return true;
        }

        /// <summary>
        /// Represents one signed-in API session. The constructor does all the sign-in requests,
        /// every request built while the token is held carries it, and Dispose signs off.
        /// </summary>
        private sealed class LogonToken: IDisposable
        {
            [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
            public LogonToken (
                Uri serverUri,
                string emailAddress,
                string encryptedPassword
            )
            {
                // The API address is resolved first because buildUri needs mUri. mToken is still
                // null at this point, so the logon request carries no token.
                mUri = getApiUri (serverUri);

                SymmetricEncryption encryptor = new SymmetricEncryption (FogBugzSource.mEncryptionKey);

                // The stored password is decrypted only here and is sent as an escaped query
                // value.
                Uri logonUri = buildUri (
                    "logon", 
                    new ParamPair ("email", emailAddress),
                    new ParamPair ("password", encryptor.Decrypt (encryptedPassword))
                );
                WebRequest logonRequest = createRequest (logonUri);
                using (WebResponse logonResponse = logonRequest.GetResponse ())
                using (StreamReader logonStream = new StreamReader (logonResponse.GetResponseStream ()))
                {
                    string logonOutput = logonStream.ReadToEnd ();
                    using (StringReader outputReader = new StringReader (logonOutput))
                    {
                        XmlReaderSettings settings = new XmlReaderSettings ();
                        settings.CloseInput = false;
                        using (XmlReader xmlReader = XmlReader.Create (outputReader, settings))
                        {
                            XPathDocument outputDoc = new XPathDocument (xmlReader);
                            XPathNavigator outputNav = outputDoc.CreateNavigator ();
                            // An error element in the reply becomes an exception carrying the
                            // server's message text. Construction then ends with no token, so
                            // Dispose sends no sign-off.
                            XPathNavigator outputErrorNode = outputNav.SelectSingleNode ("response/error");
                            if (outputErrorNode != null)
                            {
                                using (XmlReader errorReader = outputErrorNode.ReadSubtree ())
                                {
                                    errorReader.MoveToContent ();
                                    throw new InvalidOperationException (errorReader.ReadElementContentAsString ());
                                }
                            }
                            else
                            {
                                XPathNavigator outputTokenNode =
                                    outputNav.SelectSingleNode ("response/token");
                                
                                if (outputTokenNode != null)
                                {
                                    using (XmlReader tokenReader = outputTokenNode.ReadSubtree ())
                                    {
                                        tokenReader.MoveToContent ();
                                        mToken = tokenReader.ReadElementContentAsString ();
                                    }
                                }
                                else
                                {
                                    // A reply with neither an error nor a token is treated as a
                                    // failed sign-in.
                                    throw new InvalidOperationException (
                                        Properties.Resources.InvalidOperationException_ImportCannotLogOnToFogBugz
                                    );
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Searches under the session's current saved filter and asks for the given columns.
            /// The caller owns the returned response and must dispose it.
            /// </summary>
            public WebResponse ReadCaseList (string columns)
            {
                WebRequest request = createRequest (buildUri ("search", new ParamPair ("cols", columns)));
                return request.GetResponse ();
            }

            /// <summary>
            /// Applies the named filter immediately. Disposing the returned object restores the
            /// filter that was current before.
            /// </summary>
            public IDisposable SetFilter (string filterInternalName)
            {
                return new SavedFilter (this, filterInternalName);
            }

            [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
            public FogBugzFilter[] ReadFilters ()
            {
                // Lists the saved filters. For each filter element, the sFilter attribute and then
                // the element text are passed to the FogBugzFilter constructor.
                WebRequest request = createRequest (buildUri ("listFilters"));
                using ( WebResponse response = request.GetResponse () )
                using ( StreamReader reader = new StreamReader (response.GetResponseStream ()) ) {
                    string output = reader.ReadToEnd ();
                    using ( StringReader outputReader = new StringReader (output) ) {
                        XmlReaderSettings settings = new XmlReaderSettings ();
                        settings.CloseInput = false;
                        using ( XmlReader xmlReader = XmlReader.Create (outputReader, settings) ) {
                            XPathDocument outputDoc = new XPathDocument (xmlReader);
                            XPathNavigator outputNav = outputDoc.CreateNavigator ();
                            XPathNavigator outputFiltersNode = outputNav.SelectSingleNode ("response/filters");
                            if ( outputFiltersNode != null ) {
                                List<FogBugzFilter> filters = new List<FogBugzFilter> ();
                                using ( XmlReader filtersReader = outputFiltersNode.ReadSubtree () ) {
                                    filtersReader.MoveToContent ();
                                    if ( filtersReader.ReadToDescendant ("filter" ) ) {
                                        do {
                                            using ( XmlReader filterReader = filtersReader.ReadSubtree () ) {
                                                filterReader.MoveToContent ();
                                                filters.Add (new FogBugzFilter (
                                                    filterReader.GetAttribute ("sFilter"),
                                                    filterReader.ReadElementContentAsString ()
                                                ));
                                            }
                                        } while ( filtersReader.ReadToNextSibling ("filter") );
                                    }
                                }
                                return filters.ToArray ();
                            } else {
                                // A reply without a filters element throws rather than returning
                                // an empty array.
                                throw new InvalidOperationException (
                                    Properties.Resources.InvalidOperationException_ImportCannotReadFogBugzProjectList
                                );
                            }
                        }
                    }
                }
            }

            private struct ParamPair
            {
                private string mName;
                private string mValue;

                public ParamPair (string name, string value)
                {
                    mName = name;
                    mValue = value;
                }

                public override string ToString ()
                {
                    return mName + "=" + Uri.EscapeDataString (mValue);
                }
            }

            private static WebRequest createRequest (Uri uri)
            {
                WebRequest request = WebRequest.Create (uri);
                // Every API request, including sign-in and sign-off, is sent through the proxy
                // returned by Updater.GetProxy.
                request.Proxy = Updater.GetProxy ();
                return request;
            }

            [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
            private static Uri getApiUri (Uri serverUri)
            {
                // Reads api.xml relative to the server address to find the version limit and the
                // API path.
                Uri apiXmlUri = new Uri (serverUri, "api.xml");
                WebRequest apiRequest = createRequest (apiXmlUri);
                using (WebResponse apiResponse = apiRequest.GetResponse ())
                using (StreamReader apiStream = new StreamReader (apiResponse.GetResponseStream ()))
                {
                    string apiContent = apiStream.ReadToEnd ();
                    using (StringReader contentReader = new StringReader (apiContent))
                    {
                        XmlReaderSettings settings = new XmlReaderSettings ();
                        settings.CloseInput = false;
                        using (XmlReader xmlReader = XmlReader.Create (contentReader, settings))
                        {
                            XPathDocument apiDoc = new XPathDocument (xmlReader);
                            XPathNavigator apiNav = apiDoc.CreateNavigator ();
                            XPathNavigator minVersionNode = apiNav.SelectSingleNode ("response/minversion");
                            if (minVersionNode != null)
                            {
                                using (XmlReader minVersionReader = minVersionNode.ReadSubtree ())
                                {
                                    minVersionReader.MoveToContent ();
                                    int minVersion = minVersionReader.ReadElementContentAsInt ();
                                    // Servers whose minversion is above 5 are rejected. A reply
                                    // with no minversion is treated as having no API access.
                                    if (minVersion > 5)
                                    {
                                        throw new InvalidOperationException (
                                            Properties.Resources.InvalidOperationException_ImportFoundIncompatibleFogBugz
                                        );
                                    }
                                }
                            }
                            else
                            {
                                throw new InvalidOperationException (
                                    Properties.Resources.InvalidOperationException_ImportCannotAccessFogBugzApi
                                );
                            }

                            {
                                XPathNavigator urlNode = apiNav.SelectSingleNode ("response/url");
                                if (urlNode != null)
                                {
                                    using (XmlReader urlReader = urlNode.ReadSubtree ())
                                    {
                                        urlReader.MoveToContent ();
                                        // The url element is resolved against the server address,
                                        // and the result is the base that buildUri appends query
                                        // text to.
                                        return new Uri (serverUri, urlReader.ReadElementContentAsString ());
                                    }
                                }
                                else
                                {
                                    throw new InvalidOperationException (
                                        Properties.Resources.InvalidOperationException_ImportCannotAccessFogBugzApi
                                    );
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Builds cmd followed by the command, then the token if signed in, then each pair, all
            /// joined with &amp;. The text is appended directly to mUri with no separator added.
            /// For example, logoff while signed in gives cmd=logoff&amp;token= followed by the
            /// escaped token.
            /// </summary>
            private Uri buildUri (string command, params ParamPair[] parameters)
            {
                StringBuilder builder = new StringBuilder ("cmd=" + Uri.EscapeDataString (command));
                if ( mToken != null ) {
                    builder.Append ("&token=" + Uri.EscapeDataString (mToken));
                }
                if ( parameters != null ) {
                    for ( int i = 0; i < parameters.Length; i++ ) {
                        builder.Append ("&");
                        builder.Append (parameters[i].ToString ());
                    }
                }
                return new Uri (mUri.ToString () + builder.ToString ());
            }

            public void Dispose ()
            {
                // Signs off only while signed in, then clears the token so a second Dispose sends
                // nothing.
                if ( mToken != null ) {
                    createRequest (buildUri ("logoff")).GetResponse ().Close ();
                    mToken = null;
                }
            }

            private Uri mUri;
            private string mToken;

            /// <summary>
            /// Replaces the session's saved filter for the life of this object. The constructor
            /// records the current filter and then applies the new one, and Dispose puts the
            /// recorded one back.
            /// </summary>
            private class SavedFilter: IDisposable
            {
                public SavedFilter (LogonToken token, string newFilter)
                {
                    mToken = token;
                    // This must run before setFilter; otherwise the recorded filter would be the
                    // new one.
                    saveCurrentFilter ();
                    setFilter (newFilter);
                }

                private void setFilter (string newFilter)
                {
                    LogonToken.createRequest (
                        mToken.buildUri ("saveFilter", new LogonToken.ParamPair ("sFilter", newFilter))
                    ).GetResponse ().Close();
                }

                [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
                private void saveCurrentFilter ()
                {
                    WebRequest request = LogonToken.createRequest (mToken.buildUri ("listFilters"));
                    using ( WebResponse response = request.GetResponse () )
                    using ( StreamReader reader = new StreamReader (response.GetResponseStream ()) ) {
                        string output = reader.ReadToEnd ();
                        using ( StringReader outputReader = new StringReader (output) ) {
                            XmlReaderSettings settings = new XmlReaderSettings ();
                            settings.CloseInput = false;
                            using ( XmlReader xmlReader = XmlReader.Create (outputReader, settings) ) {
                                XPathDocument outputDoc = new XPathDocument (xmlReader);
                                XPathNavigator outputNav = outputDoc.CreateNavigator ();
                                XPathNavigator outputFiltersNode = outputNav.SelectSingleNode ("response/filters");
                                if ( outputFiltersNode != null ) {
                                    using ( XmlReader filtersReader = outputFiltersNode.ReadSubtree () ) {
                                        filtersReader.MoveToContent ();
                                        if ( filtersReader.ReadToDescendant ("filter" ) ) {
                                            do {
                                                using ( XmlReader filterReader = filtersReader.ReadSubtree () ) {
                                                    filterReader.MoveToContent ();
                                                    // The filter flagged as current is remembered; if
                                                    // several are flagged, the last one wins. If none is
                                                    // flagged, nothing is restored later.
                                                    if ( filterReader.GetAttribute ("status") == "current" ) {
                                                        mOriginalFilter = filterReader.GetAttribute ("sFilter");
                                                    }
                                                }
                                            } while ( filtersReader.ReadToNextSibling ("filter") );
                                        }
                                    }
                                } else {
                                    throw new InvalidOperationException (
                                        Properties.Resources.InvalidOperationException_ImportCannotReadFogBugzProjectList
                                    );
                                }
                            }
                        }
                    }
                }

                public void Dispose ()
                {
                    // The restore request goes through the same session, so this object must be
                    // disposed before its LogonToken.
                    if ( !String.IsNullOrEmpty (mOriginalFilter) ) {
                        setFilter (mOriginalFilter);
                    }
                    GC.SuppressFinalize (this);
                }

                private LogonToken mToken;
                private string mOriginalFilter;
            }
        }
    }
}
