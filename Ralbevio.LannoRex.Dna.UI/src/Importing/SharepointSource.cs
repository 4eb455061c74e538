/*
 * Connects to a team site's Lists, Views and Authentication web services, lets the caller browse
 * lists and their views, and imports one view's rows as a grid of strings with column titles. The
 * settings properties raise change notifications and recompute CanImport. ReadLists, ReadViews and
 * Import each build a freshly authenticated client from those settings. Import reads the list
 * schema into Column objects, downloads the view's rows, turns each row attribute into display
 * text through its column, and finally compacts away columns that no row returned. The password is
 * kept encrypted in the object and decrypted only when a client or logon call needs it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Ralbevio.LannoRex.Dna.UI.SharepointAuthentication;
using Ralbevio.LannoRex.Dna.UI.Properties;
using Ralbevio.LannoRex.Dna.UI.SharepointLists;
using Ralbevio.LannoRex.Dna.UI.SharepointViews;


namespace Ralbevio.LannoRex.Dna.UI.Importing
{
#pragma warning disable 1591

    public class SharepointSource : ImportSource
    {
        /// <summary>
        /// Key given to SymmetricEncryption both by SetPassword and by every decrypt in the
        /// authentication helpers; a stored password only decrypts under the same key.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1802:UseLiteralsWhereAppropriate")]
        private static readonly string mEncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";

        /// <summary>
        /// Namespace of the list, view and field elements returned by the Lists and Views services,
        /// bound to the prefix s in the XPath queries.
        /// </summary>
        private const string sNamespace = "http://schemas.microsoft.com/sharepoint/soap/";
        /// <summary>
        /// These two belong to GetListItems results: rs for the data element and z for its row
        /// elements.
        /// </summary>
        private const string rsNamespace = "urn:schemas-microsoft-com:rowset";
        private const string zNamespace = "#RowsetSchema";

        private Uri mServerUri;
        private SharepointItem mList;
        private SharepointItem mView;
        private string mDomain;
        private string mUserName;
        /// <summary>
        /// Holds the encrypted password text; every use passes it through
        /// SymmetricEncryption.Decrypt first.
        /// </summary>
        private string mPassword;
        /// <summary>
        /// The integrated and forms flags can both be set; the authentication helpers test forms
        /// first, so forms wins when both are true.
        /// </summary>
        private bool mUseIntegratedAuthentication;
        private bool mUseFormsAuthentication;


        /// <summary>
        /// Starting with empty items keeps List and View non-null, so CanImport is false until both
        /// internal names are filled in.
        /// </summary>
        public SharepointSource()
        {
            mList = new SharepointItem();
            mView = new SharepointItem();
        }


        #region Properties

        [XmlIgnore]
        public override bool CanImport
        {
            get
            {
                // Needs a server, a chosen list and view, and either integrated logon without
                // forms or a non-empty user name and password; the domain is never required. With
                // integrated and forms both true, credentials are still demanded.
                return (mServerUri != null
                        && mList != null
                        && mView != null
                        && !String.IsNullOrEmpty(mList.InternalName)
                        && !String.IsNullOrEmpty(mView.InternalName)
                        && ((mUseIntegratedAuthentication && !mUseFormsAuthentication)
                            || (!String.IsNullOrEmpty(mUserName) && !String.IsNullOrEmpty(mPassword))));
            }
        }

        [XmlIgnore]
        public Uri ServerUri
        {
            get { return mServerUri; }
            // Every setter follows the same order: read CanImport before assigning, assign, raise
            // the property's own notification, then raise CanImport only if its value flipped.
            set
            {
                if (value != mServerUri)
                {
                    bool oldCanImport = CanImport;

                    mServerUri = value;
                    OnPropertyChanged("ServerUri");
                    // SerializableServerUri exposes the same field as text, so both names are
                    // raised.
                    OnPropertyChanged("SerializableServerUri");

                    if (oldCanImport != CanImport)
                    {
                        OnPropertyChanged("CanImport");
                    }
                }
            }
        }

        /// <summary>
        /// String form used for XML serialization; the setter goes through ServerUri so
        /// notifications fire, and new Uri rejects text that is not an absolute address.
        /// </summary>
        [XmlAttribute("ServerUri"), SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
        public string SerializableServerUri
        {
            get { return mServerUri.ToString(); }
            set { ServerUri = new Uri(value); }
        }

        [XmlElement]
        public SharepointItem List
        {
            get { return mList; }
            set
            {
                // Reference comparison: assigning a different object with equal values still
                // counts as a change and resets the view.
                if (value != mList)
                {
                    bool oldCanImport = CanImport;

                    mList = value;
                    // because a list change would make a selected view invalid:
                    View = new SharepointItem();
                    // The View setter has already raised View, and CanImport if it flipped; the
                    // check below compares against the value from before the list changed.
                    OnPropertyChanged("List");

                    if (oldCanImport != CanImport)
                    {
                        OnPropertyChanged("CanImport");
                    }
                }
            }
        }

        [XmlElement]
        public SharepointItem View
        {
            get { return mView; }
            set
            {
                if (value != mView)
                {
                    bool oldCanImport = CanImport;

                    mView = value;
                    OnPropertyChanged("View");

                    if (oldCanImport != CanImport)
                    {
                        OnPropertyChanged("CanImport");
                    }
                }
            }
        }

        [XmlAttribute]
        public string Domain
        {
            get { return mDomain; }
            set
            {
                if (value != mDomain)
                {
                    bool oldCanImport = CanImport;

                    mDomain = value;
                    OnPropertyChanged("Domain");

                    if (oldCanImport != CanImport)
                    {
                        OnPropertyChanged("CanImport");
                    }
                }
            }
        }

        [XmlAttribute]
        public string UserName
        {
            get { return mUserName; }
            set
            {
                if (value != mUserName)
                {
                    bool oldCanImport = CanImport;

                    mUserName = value;
                    OnPropertyChanged("UserName");

                    if (oldCanImport != CanImport)
                    {
                        OnPropertyChanged("CanImport");
                    }
                }
            }
        }

        /// <summary>
        /// Assigns the text as given; since the helpers decrypt it, it must already be in the form
        /// SetPassword produces, which is the form XML serialization writes and reads back.
        /// </summary>
        [XmlAttribute]
        public string Password
        {
            get { return mPassword; }
            set
            {
                if (value != mPassword)
                {
                    bool oldCanImport = CanImport;

                    mPassword = value;
                    OnPropertyChanged("Password");

                    if (oldCanImport != CanImport)
                    {
                        OnPropertyChanged("CanImport");
                    }
                }
            }
        }

        [XmlAttribute]
        public bool UseIntegratedAuthentication
        {
            get { return mUseIntegratedAuthentication; }
            set
            {
                if (value != mUseIntegratedAuthentication)
                {
                    bool oldCanImport = CanImport;

                    mUseIntegratedAuthentication = value;
                    OnPropertyChanged("UseIntegratedAuthentication");

                    if (oldCanImport != CanImport)
                    {
                        OnPropertyChanged("CanImport");
                    }
                }
            }
        }

        [XmlAttribute]
        public bool UseFormsAuthentication
        {
            get { return mUseFormsAuthentication; }
            set
            {
                if (value != mUseFormsAuthentication)
                {
                    bool oldCanImport = CanImport;

                    mUseFormsAuthentication = value;
                    OnPropertyChanged("UseFormsAuthentication");

                    if (oldCanImport != CanImport)
                    {
                        OnPropertyChanged("CanImport");
                    }
                }
            }
        }

        /// <summary>
        /// Encrypts a cleartext password before storing it, writing the field directly instead of
        /// going through the Password setter.
        /// </summary>
        public void SetPassword(string value)
        {
            SymmetricEncryption encryption = new SymmetricEncryption(mEncryptionKey);
            mPassword = encryption.Encrypt(value);

            OnPropertyChanged("Password");
        }

        #endregion Properties


        #region ImportSource Members

        /// <summary>
        /// Copies the fields directly rather than through the setters, so the clone raises no
        /// change notifications while it is built.
        /// </summary>
        internal override ImportSource Clone()
        {
            SharepointSource clone = new SharepointSource();
            clone.mServerUri = mServerUri;
            clone.mList = mList; // note this refers to the same object in memory, which could cause bad behaviors
            clone.mView = mView; // note this refers to the same object in memory, which could cause bad behaviors
            clone.mDomain = mDomain;
            clone.mUserName = mUserName;
            clone.mPassword = mPassword;
            clone.mUseIntegratedAuthentication = mUseIntegratedAuthentication;
            clone.mUseFormsAuthentication = mUseFormsAuthentication;

            return clone;
        }

        /// <summary>
        /// Leaves both outputs null when CanImport is false, when a cancel is seen at any
        /// checkpoint, or when the reply has no data element. Otherwise data holds one string array
        /// per returned row, aligned with columnNames.
        /// </summary>
        protected override void Import(out string[] columnNames, out string[][] data)
        {
            columnNames = null;
            data = null;

            if (!CanImport)
            {
                return;
            }

            // Progress stays indeterminate while the schema is read, because the row count used
            // for percentages is not known yet.
            StatusMessage = Properties.Resources.Import_SharepointSource_AnalyzingStatus;
            HasIndeterminateProgress = true;

            Cookie formsLoginCookie = null;
            // Starting from a null cookie means a forms logon happens on every import.
            Lists proxy = getAuthenticatedLists(ref formsLoginCookie);

            XmlNode listNode = proxy.GetList(mList.InternalName);
            // The list's total item count is later passed as the row limit, so the view returns
            // all its rows in one request.
            long listItemCount = XmlConvert.ToInt64(listNode.Attributes["ItemCount"].InnerText);

            XmlNamespaceManager xnm = new XmlNamespaceManager(listNode.OwnerDocument.NameTable);
            xnm.AddNamespace("s", sNamespace);

            // Get a master list of columns with which to interpret the results, skipping
            //  columns that are hidden. Note this will contain columns that don't actually
            //  have data in the returned data set, so an additional check will be required.
            List<Column> columns = new List<Column>();
            foreach (XmlNode fieldNode in listNode.SelectNodes("descendant::s:Field", xnm))
            {
                if (IsCanceled)
                {
                    return;
                }
                // CreateColumn returns null for hidden fields, unsupported types and fields
                // without a name, so those never enter the list.
                Column column = Column.CreateColumn(fieldNode);
                if (column != null)
                {
                    columns.Add(column);
                }
            }

            // Column does not override equality, so this set tracks individual column objects by
            // reference.
            HashSet<Column> usedColumns = new HashSet<Column>();
            StatusMessage = Properties.Resources.Import_SharepointSource_DownloadingStatus;

            // Have Sharepoint return dates in UTC; they are converted to local time when parsed.
            XElement options = new XElement("QueryOptions", new XElement("DateInUtc", "TRUE"));
            // GetListItems takes an XmlNode, so the LINQ to XML options are loaded into an
            // XmlDocument through a reader.
            XmlDocument queryOptions;
            using (XmlReader reader = options.CreateReader())
            {
                queryOptions = new XmlDocument();
                queryOptions.Load(reader);
            }

            XmlNode resultNode = proxy.GetListItems(mList.InternalName, mView.InternalName, null, null, XmlConvert.ToString(listItemCount), queryOptions);
            xnm = new XmlNamespaceManager(resultNode.OwnerDocument.NameTable);
            xnm.AddNamespace("rs", rsNamespace);
            xnm.AddNamespace("z", zNamespace);

            StatusMessage = Properties.Resources.Import_SharepointSource_ProcessingStatus;

            // Without a data element the method returns with both outputs still null.
            XmlNode dataNode = resultNode.SelectSingleNode("rs:data", xnm);
            if (dataNode != null)
            {
                // The count of rows actually returned replaces the list count and sizes the result
                // array; each z:row fills the next slot.
                listItemCount = XmlConvert.ToInt32(dataNode.Attributes["ItemCount"].InnerText);

                int rowIndex = 0;

                Progress = 0;
                HasIndeterminateProgress = false;

                string[][] results = new string[listItemCount][];

                foreach (XmlNode rowNode in dataNode.SelectNodes("z:row", xnm))
                {
                    if (IsCanceled)
                    {
                        return;
                    }

                    // Entries for columns a row lacks stay null; a column present in any single
                    // row counts as used.
                    string[] rowResults = new string[columns.Count];
                    for (int i = 0; i < rowResults.Length; i++)
                    {
                        Column column = columns[i];
                        XmlAttribute attribute = rowNode.Attributes[column.AttributeName];
                        if (attribute != null)
                        {
                            // this will be a column that was actually returned in the result set
                            usedColumns.Add(column);
                            // An exception thrown while parsing a value leaves Import without
                            // setting either output.
                            rowResults[i] = column.ParseAttribute(attribute.InnerText);
                        }
                    }
                    results[rowIndex++] = rowResults;
                    // Row processing fills 0 to 90 percent; the compaction pass below uses the
                    // last ten.
                    Progress = 90 * (((float) rowIndex) / listItemCount);
                }

                string[] columnTitles = new string[columns.Count];
                for (int i = 0; i < columnTitles.Length; i++)
                {
                    columnTitles[i] = columns[i].Title;
                }

                if (IsCanceled)
                {
                    return;
                }

                // Compaction runs only when some columns never appeared; otherwise every column is
                // kept as is.
                int columnsUsed = usedColumns.Count;
                if (columnsUsed < columns.Count)
                {
                    // Truncate the columns that weren't returned in the result set from
                    //  the results set and the column set.
                    int[] columnRemovalCounts = new int[columns.Count];
                    // Encodes removals as runs: the first index of each stretch of unused columns
                    // holds the stretch's length, and all other entries stay zero. For columns A B
                    // C D E with only A and D used, B and C form a run of 2 and E a run of 1,
                    // giving 0 2 0 0 1.
                    int runStart = 0;
                    for (int i = 0; i < columnRemovalCounts.Length; i++)
                    {
                        if (IsCanceled)
                        {
                            return;
                        }

                        if (usedColumns.Contains(columns[i]))
                        {
                            int runLength = i - runStart;
                            if (runLength > 0)
                            {
                                columnRemovalCounts[runStart] = runLength;
                            }
                            runStart = i + 1;
                        }
                    }
                    // A run that reaches the last column has no used column after it to close it,
                    // so it is recorded here.
                    if (runStart < columnRemovalCounts.Length)
                    {
                        columnRemovalCounts[runStart] = columnRemovalCounts.Length - runStart;
                    }

                    for (int rowIndex2 = 0; rowIndex2 < results.Length; rowIndex2++)
                    {
                        results[rowIndex2] = removeColumns(results[rowIndex2], columnRemovalCounts, columnsUsed);

                        Progress = 90 + ((10 * ((float) rowIndex2 + 1)) / results.Length);
                    }

                    // Titles go through the same mapping so they stay aligned with each row's
                    // values.
                    columnTitles = removeColumns(columnTitles, columnRemovalCounts, columnsUsed);
                }

                if (IsCanceled)
                {
                    return;
                }

                data = results;
                columnNames = columnTitles;
            }
        }

        /// <summary>
        /// Walks the padded array with j while filling the compact one with i: a zero count copies
        /// the entry, and a non-zero count jumps j past that run. With counts 0 2 0 0 1 and two
        /// used columns, j goes 0, 1, 3, copying entries 0 and 3. The loop ends once i reaches the
        /// used count, so a trailing run is never read, and zeros inside a run are skipped by the
        /// jump.
        /// </summary>
        private static string[] removeColumns(string[] paddedItem, int[] columnRemovalCounts, int usedColumnCount)
        {
            string[] unpaddedItem = new string[usedColumnCount];
            int i = 0, j = 0;
            while (i < unpaddedItem.Length)
            {
                if (columnRemovalCounts[j] == 0)
                {
                    unpaddedItem[i] = paddedItem[j];
                    i++;
                    j++;
                }
                else
                {
                    j += columnRemovalCounts[j];
                }
            }
            return unpaddedItem;
        }

        #endregion ImportSource Members

        /// <summary>
        /// Asks the Lists service for every list on the site and returns one item per list, built
        /// from its ID and Title attributes.
        /// </summary>
        internal SharepointItem[] ReadLists()
        {
            Cookie formsLoginCookie = null;
            Lists proxy = getAuthenticatedLists(ref formsLoginCookie);

            XmlNode collectionNode = proxy.GetListCollection();
            XmlNamespaceManager xnm = new XmlNamespaceManager(collectionNode.OwnerDocument.NameTable);
            xnm.AddNamespace("s", sNamespace);

            List<SharepointItem> lists = new List<SharepointItem>();
            foreach (XmlNode listNode in collectionNode.SelectNodes("s:List", xnm))
            {
                lists.Add(new SharepointItem(listNode.Attributes["ID"].InnerText, listNode.Attributes["Title"].InnerText));
            }

            return lists.ToArray();
        }

        /// <summary>
        /// Returns the chosen list's views as items built from each view's Name and DisplayName;
        /// with no list chosen it returns an empty array without contacting the server.
        /// </summary>
        internal SharepointItem[] ReadViews()
        {
            if (mList == null || String.IsNullOrEmpty(mList.InternalName))
            {
                return new SharepointItem[] { };
            }

            Cookie formsLoginCookie = null;
            Views proxy = getAuthenticatedViews(ref formsLoginCookie);

            XmlNode collectionNode = proxy.GetViewCollection(mList.InternalName);
            XmlNamespaceManager xnm = new XmlNamespaceManager(collectionNode.OwnerDocument.NameTable);
            xnm.AddNamespace("s", sNamespace);

            List<SharepointItem> views = new List<SharepointItem>();
            foreach (XmlNode viewNode in collectionNode.SelectNodes("s:View", xnm))
            {
                views.Add(new SharepointItem(viewNode.Attributes["Name"].InnerText, viewNode.Attributes["DisplayName"].InnerText));
            }

            return views.ToArray();
        }


        #region Authentication

        /// <summary>
        /// Builds a Lists service client for the site, routed through Updater.GetProxy. Forms logon
        /// is checked first and sends the login cookie; integrated logon sends the current security
        /// context's credentials; otherwise the stored user name, decrypted password and domain are
        /// sent. The cookie is passed by reference, so a caller that already holds one skips the
        /// logon.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private Lists getAuthenticatedLists(ref Cookie formsLoginCookie)
        {
            Lists proxy = new Lists();
            proxy.Url = Path.Combine(mServerUri.ToString(), @"_vti_bin/Lists.asmx");
            proxy.Proxy = Updater.GetProxy();
            SymmetricEncryption decryptor = new SymmetricEncryption(mEncryptionKey);
            string cleartextPassword = decryptor.Decrypt(mPassword);

            if (mUseFormsAuthentication)
            {
                ensureLoginCookie(ref formsLoginCookie);

                proxy.CookieContainer = new CookieContainer();
                proxy.CookieContainer.Add(formsLoginCookie);
            }
            else if (mUseIntegratedAuthentication)
            {
                proxy.UseDefaultCredentials = true;
            }
            else
            {
                proxy.Credentials = new NetworkCredential(mUserName, cleartextPassword, mDomain);
            }
            return proxy;
        }

        /// <summary>
        /// Makes the same choice of logon method as getAuthenticatedLists, for the Views service,
        /// appending the service path directly to the server address text.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private Views getAuthenticatedViews(ref Cookie formsLoginCookie)
        {
            Views proxy = new Views();
            proxy.Url = mServerUri + @"_vti_bin/Views.asmx";
            proxy.Proxy = Updater.GetProxy();

            if (mUseFormsAuthentication)
            {
                ensureLoginCookie(ref formsLoginCookie);

                proxy.CookieContainer = new CookieContainer();
                proxy.CookieContainer.Add(formsLoginCookie);
            }
            else if (mUseIntegratedAuthentication)
            {
                proxy.UseDefaultCredentials = true;
            }
            else
            {
                SymmetricEncryption decryptor = new SymmetricEncryption(mEncryptionKey);
                proxy.Credentials = new NetworkCredential(mUserName, decryptor.Decrypt(mPassword), mDomain);
            }
            return proxy;
        }

        /// <summary>
        /// Does nothing when a cookie is already present, so one cookie reference can serve several
        /// clients.
        /// </summary>
        private void ensureLoginCookie(ref Cookie formsLoginCookie)
        {
            // Logs on to the site's Authentication web service with the user name and
            // password for forms-based authentication and keeps the returned login cookie.
            // If the login was unsuccessful, the error code is used to report the cause.

            if (formsLoginCookie == null)
            {
                using (Authentication authenticationProxy = new Authentication())
                {
                    authenticationProxy.Url = mServerUri + @"_vti_bin/Authentication.asmx";
                    // A container is required here so the cookie set by the logon response is kept
                    // and can be read back below.
                    authenticationProxy.CookieContainer = new CookieContainer();
                    SymmetricEncryption decryptor = new SymmetricEncryption(mEncryptionKey);
                    LoginResult lResult = authenticationProxy.Login(mUserName, decryptor.Decrypt(mPassword));
                    if (lResult.ErrorCode == LoginErrorCode.NoError)
                    {
                        CookieCollection authCookies = authenticationProxy.CookieContainer.GetCookies(new Uri(authenticationProxy.Url));

                        // The cookie is picked by the name the service reports, from the cookies
                        // stored for the service's own address.
                        formsLoginCookie = authCookies[lResult.CookieName];
                    }
                    else
                    {
                        if (lResult.ErrorCode == LoginErrorCode.PasswordNotMatch)
                        {
                            throw new InvalidOperationException(Resources.InvalidOperationException_ImportCannotLogOnToSharepoint_BadPassword);
                        }
                        else if (lResult.ErrorCode == LoginErrorCode.NotInFormsAuthenticationMode)
                        {
                            throw new InvalidOperationException(Resources.InvalidOperationException_ImportCannotLogOnToSharepoint_NotUsingForms);
                        }
                        else
                        {
                            throw new InvalidOperationException(Resources.InvalidOperationException_ImportCannotLogOnToSharepoint);
                        }
                    }
                }
            }
        }

        #endregion Authentication


        /// <summary>
        /// Interprets one field of the list schema: which row attribute carries its value, what
        /// title to show, and how to turn the attribute's text into display text. Subclasses supply
        /// only the per-type conversion in ParseAttributeCore.
        /// </summary>
        private abstract class Column
        {
            /// <summary>
            /// Row attributes carry each field's internal name behind this prefix, so a field named
            /// Title is read from ows_Title.
            /// </summary>
            private const string ColumnAttributePrefix = "ows_";

            private string mAttributeName;
            private string mTitle;
            private bool mIsCalculated;

            protected abstract string ParseAttributeCore(string attributeText);


            /// <summary>
            /// Returns null, so the field is skipped, when the field is hidden, when its type (or a
            /// calculated field's result type) has no column class, or when it has no Name.
            /// </summary>
            public static Column CreateColumn(XmlNode fieldNode)
            {
                // Determine whether the column is hidden.
                XmlAttribute hiddenAttribute = fieldNode.Attributes["Hidden"];
                if (hiddenAttribute != null)
                {
                    // Hidden is accepted both as the text TRUE and as -1; any other value leaves
                    // the field visible.
                    if (hiddenAttribute.InnerText == "TRUE" || hiddenAttribute.InnerText == "-1")
                    {
                        return null;
                    }
                }

                // get the "Type" attribute if possible, as a string
                XmlAttribute typeAttribute = fieldNode.Attributes["Type"];
                string type;
                if (typeAttribute != null)
                {
                    type = typeAttribute.InnerText;
                }
                else
                {
                    type = string.Empty;
                }

                // if the type is "Calculated" pay attention to the "ResultType" attribute
                //  instead and set a flag indicating that the result is calculated
                bool isCalculated;
                // A calculated field without ResultType keeps the type Calculated, which has no
                // column class, so it is dropped.
                if (type == "Calculated")
                {
                    typeAttribute = fieldNode.Attributes["ResultType"];
                    if (typeAttribute != null)
                    {
                        type = typeAttribute.InnerText;
                    }
                    isCalculated = true;
                }
                else
                {
                    isCalculated = false;
                }

                // create the material column using a factory method
                Column column = createColumnFromType(fieldNode, type);
                // A field without a non-empty Name has no row attribute to read, so it is
                // discarded even when its type is supported.
                if (column != null && !String.IsNullOrEmpty(column.mAttributeName))
                {
                    column.mIsCalculated = isCalculated;
                    return column;
                }
                else
                {
                    return null;
                }
            }

            /// <summary>
            /// Several field types share a converter: Counter with Integer; Choice, Guid and Note
            /// with plain text; User with Lookup. An unlisted type yields null.
            /// </summary>
            private static Column createColumnFromType(XmlNode fieldNode, string type)
            {
                switch (type)
                {
                    case "Counter":
                    case "Integer":
                        return new IntegerColumn(fieldNode);

                    case "Text":
                    case "Choice":
                    case "Guid":
                    case "Note":
                        return new TextColumn(fieldNode);

                    case "DateTime":
                        return new DateTimeColumn(fieldNode);

                    case "Number":
                        return new NumberColumn(fieldNode);

                    case "MultiChoice":
                        return new MultiChoiceColumn(fieldNode);

                    case "Currency":
                        return new CurrencyColumn(fieldNode);

                    case "Lookup":
                    case "User":
                        return new LookupColumn(fieldNode);

                    case "Boolean":
                        return new BooleanColumn(fieldNode);

                    case "URL":
                        return new UrlColumn(fieldNode);

                    case "UserMulti":
                        return new MultiUserColumn(fieldNode);

                    default:
                        return null;
                }
            }

            /// <summary>
            /// Splits on the two-character separator ;# used by lookup and multi-value texts;
            /// removing empty entries drops the leading and trailing separators of multi-value
            /// forms.
            /// </summary>
            protected static string[] SplitList(string list, bool eliminateEmptyItems)
            {
                return list.Split(new string[] { ";#" }, eliminateEmptyItems ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
            }

            /// <summary>
            /// Leaves the attribute name null when Name is missing or empty, which CreateColumn
            /// then rejects; Title stays null when DisplayName is absent.
            /// </summary>
            protected Column(XmlNode fieldNode)
            {
                XmlAttribute nameAttribute = fieldNode.Attributes["Name"];
                if (nameAttribute != null && !String.IsNullOrEmpty(nameAttribute.InnerText))
                {
                    mAttributeName = ColumnAttributePrefix + nameAttribute.InnerText;
                }

                XmlAttribute titleAttribute = fieldNode.Attributes["DisplayName"];
                if (titleAttribute != null)
                {
                    mTitle = titleAttribute.InnerText;
                }
            }


            public string Title
            {
                get { return mTitle; }
            }

            public string AttributeName
            {
                get { return mAttributeName; }
            }

            /// <summary>
            /// A calculated value arrives as two parts joined by ;#, and only the second part is
            /// converted, so x;#12.5 reaches a number column as 12.5. Text that does not split into
            /// exactly two parts is converted unchanged.
            /// </summary>
            public string ParseAttribute(string attributeText)
            {
                if (mIsCalculated)
                {
                    string[] splits = SplitList(attributeText, false);
                    if (splits.Length == 2)
                    {
                        attributeText = splits[1];
                    }
                }
                return ParseAttributeCore(attributeText);
            }


            private class IntegerColumn : Column
            {
                public IntegerColumn(XmlNode fieldNode)
                    : base(fieldNode)
                {
                }

                /// <summary>
                /// Reformats the XML integer in current-culture digits; text that is not a valid
                /// integer makes XmlConvert throw.
                /// </summary>
                protected override string ParseAttributeCore(string attributeText)
                {
                    return XmlConvert.ToInt64(attributeText).ToString(CultureInfo.CurrentCulture);
                }
            }

            private class TextColumn : Column
            {
                public TextColumn(XmlNode fieldNode)
                    : base(fieldNode)
                {
                }

                protected override string ParseAttributeCore(string attributeText)
                {
                    return attributeText;
                }
            }

            private class DateTimeColumn : Column
            {
                private bool mDateOnly;

                public DateTimeColumn(XmlNode fieldNode)
                    : base(fieldNode)
                {
                    XmlAttribute formatAttribute = fieldNode.Attributes["Format"];
                    if (formatAttribute != null && formatAttribute.InnerText == "DateOnly")
                    {
                        mDateOnly = true;
                    }
                }

                /// <summary>
                /// Values are read as UTC, matching the DateInUtc query option, then shifted to
                /// local time; the round-trip o pattern gives the same text in every culture. For
                /// date-only fields the time is cut off after the shift to local time, so the result
                /// is local midnight of the local date.
                /// </summary>
                protected override string ParseAttributeCore(string attributeText)
                {
                    if (mDateOnly)
                    {
                        return XmlConvert.ToDateTime(attributeText, XmlDateTimeSerializationMode.Utc).ToLocalTime().Date.ToString("o", CultureInfo.CurrentCulture);
                    }
                    else
                    {
                        return XmlConvert.ToDateTime(attributeText, XmlDateTimeSerializationMode.Utc).ToLocalTime().ToString("o", CultureInfo.CurrentCulture);
                    }
                }
            }

            /// <summary>
            /// Decimals, when present, is clamped to at least zero and becomes the format's
            /// precision; Percentage TRUE switches the format to percent.
            /// </summary>
            private class NumberColumn : Column
            {
                private int? mDecimals;
                private bool mPercent;

                public NumberColumn(XmlNode fieldNode)
                    : base(fieldNode)
                {
                    XmlAttribute percentageAttribute = fieldNode.Attributes["Percentage"];
                    if (percentageAttribute != null && percentageAttribute.InnerText == "TRUE")
                    {
                        mPercent = true;
                    }

                    XmlAttribute decimalsAttribute = fieldNode.Attributes["Decimals"];
                    if (decimalsAttribute != null)
                    {
                        mDecimals = Math.Max(0, XmlConvert.ToInt32(decimalsAttribute.InnerText));
                    }
                }

                /// <summary>
                /// Uses P, with or without precision, for percentages; F with the stored precision
                /// otherwise; and G when no precision is known. With Decimals 2 and no percent,
                /// 3.14159 formats as 3.14; with percent and Decimals 1, 0.256 shows as 25.6 with
                /// the culture's percent sign.
                /// </summary>
                protected override string ParseAttributeCore(string attributeText)
                {
                    decimal number = XmlConvert.ToDecimal(attributeText);
                    string format;
                    if (mPercent)
                    {
                        if (mDecimals != null)
                        {
                            format = "{0:P" + mDecimals.Value + "}";
                        }
                        else
                        {
                            format = "{0:P}";
                        }
                    }
                    else
                    {
                        if (mDecimals != null)
                        {
                            format = "{0:F" + mDecimals.Value + "}";
                        }
                        else
                        {
                            format = "{0:G}";
                        }
                    }
                    return string.Format(CultureInfo.CurrentCulture, format, number);
                }
            }

            private class MultiChoiceColumn : Column
            {
                public MultiChoiceColumn(XmlNode fieldNode)
                    : base(fieldNode)
                {
                }

                /// <summary>
                /// Drops the empty pieces around ;# and joins the choices with the separator
                /// resource, so ;#Red;#Blue;# becomes Red and Blue with that separator between
                /// them.
                /// </summary>
                protected override string ParseAttributeCore(string attributeText)
                {
                    string[] splits = SplitList(attributeText, true);
                    StringBuilder buffer = new StringBuilder();
                    for (int i = 0; i < splits.Length; i++)
                    {
                        if (i > 0)
                        {
                            buffer.Append(Resources.Import_SharepointMultiChoiceSeparator);
                        }
                        buffer.Append(splits[i]);
                    }
                    return buffer.ToString();
                }
            }

            private class CurrencyColumn : Column
            {
                public CurrencyColumn(XmlNode fieldNode)
                    : base(fieldNode)
                {
                }

                /// <summary>
                /// Only reformats the decimal in the current culture; no currency symbol or fixed
                /// precision is applied.
                /// </summary>
                protected override string ParseAttributeCore(string attributeText)
                {
                    return XmlConvert.ToDecimal(attributeText).ToString(CultureInfo.CurrentCulture);
                }
            }

            private class LookupColumn : Column
            {
                public LookupColumn(XmlNode fieldNode)
                    : base(fieldNode)
                {
                }

                /// <summary>
                /// Returns the part after the separator when the text is exactly two parts, so
                /// 3;#Item gives Item; any other shape is returned unchanged.
                /// </summary>
                protected override string ParseAttributeCore(string attributeText)
                {
                    string[] splits = SplitList(attributeText, false);
                    if (splits.Length == 2)
                    {
                        return splits[1];
                    }
                    else
                    {
                        return attributeText;
                    }
                }
            }

            private class BooleanColumn : Column
            {
                public BooleanColumn(XmlNode fieldNode)
                    : base(fieldNode)
                {
                }

                /// <summary>
                /// Checks the literal forms first, then any integer (non-zero means true), then the
                /// case-insensitive true and false accepted by Boolean.TryParse, and falls back to
                /// false. The result is always the text True or False.
                /// </summary>
                protected override string ParseAttributeCore(string attributeText)
                {
                    bool isTrue;
                    if (attributeText == "TRUE" || attributeText == "-1")
                    {
                        isTrue = true;
                    }
                    else if (attributeText == "FALSE" || attributeText == "0")
                    {
                        isTrue = false;
                    }
                    else
                    {
                        int number;
                        if (Int32.TryParse(attributeText, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                        {
                            isTrue = number != 0;
                        }
                        else if (!Boolean.TryParse(attributeText, out isTrue))
                        {
                            isTrue = false;
                        }
                    }
                    return isTrue.ToString();
                }
            }

            private class UrlColumn : Column
            {
                public UrlColumn(XmlNode fieldNode)
                    : base(fieldNode)
                {
                }

                protected override string ParseAttributeCore(string attributeText)
                {
                    // the value holds the address followed by a single comma and a space
                    // and then the description; commas inside the address are doubled
                    int searchPos = -1;
                    int commaSpacePos;
                    while ((commaSpacePos = attributeText.IndexOf(", ", searchPos + 1, StringComparison.Ordinal)) != -1)
                    {
                        if (commaSpacePos == 0 || attributeText[commaSpacePos - 1] != ',')
                        {
                            // we've found a single comma followed by a space that delimits
                            // the address from the description
                            break;
                        }
                        else
                        {
                            // the address contains a doubled comma followed by a space,
                            // so remove the extra comma and search again
                            attributeText = attributeText.Substring(0, commaSpacePos - 1) + attributeText.Substring(commaSpacePos);
                            // After the removal the found pair has moved one place left, so
                            // resuming from the old position starts just past the kept comma and
                            // its space.
                            searchPos = commaSpacePos;
                        }
                    }

                    if (commaSpacePos != -1)
                    {
                        return attributeText.Substring(0, commaSpacePos);
                    }
                    else
                    {
                        return attributeText;
                    }
                }
            }

            private class MultiUserColumn : Column
            {
                public MultiUserColumn(XmlNode fieldNode)
                    : base(fieldNode)
                {
                }

                /// <summary>
                /// Ids and names alternate after splitting, and only the names at odd positions are
                /// joined: 1;#Ann;#2;#Bob gives Ann and Bob with the separator between them. A
                /// trailing unpaired piece is ignored because the loop count is halved.
                /// </summary>
                protected override string ParseAttributeCore(string attributeText)
                {
                    string[] splits = SplitList(attributeText, true);
                    StringBuilder buffer = new StringBuilder();
                    for (int i = 0; i < splits.Length / 2; i++)
                    {
                        if (i > 0)
                        {
                            buffer.Append(Resources.Import_SharepointMultiChoiceSeparator);
                        }
                        buffer.Append(splits[i * 2 + 1]);
                    }
                    return buffer.ToString();
                }
            }
        }
    }
}
