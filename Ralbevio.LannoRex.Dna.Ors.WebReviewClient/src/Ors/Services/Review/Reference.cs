namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services.Review {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ClientReviewInfo", Namespace="http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
    public partial class ClientReviewInfo : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string AnonReferenceAdditionalInfoField;
        
        private string AnonReferenceDescriptionField;
        
        private bool ArchivedField;
        
        private string AuthorRestrictedAverageField;
        
        private string AuthorUnrestrictedAverageField;
        
        private string BaseSubjectField;
        
        private string CaseRefReferenceField;
        
        private int CaseTypeField;
        
        private string CaseTypeLabelField;
        
        private string ClaimantTitleField;
        
        private string ClientFirstnameField;
        
        private int ClientIdField;
        
        private string ClientNICField;
        
        private string ClientPostcodeField;
        
        private string ClientSurnameField;
        
        private int ClinicIDField;
        
        private string ClinicNameField;
        
        private decimal ClinicPercBilledField;
        
        private System.Nullable<System.DateTime> ClinicPreAuthArrangedField;
        
        private System.Nullable<System.DateTime> ClinicPreAuthFaxedField;
        
        private System.Nullable<System.DateTime> ClinicPreAuthResponseField;
        
        private System.Nullable<bool> ClinicPreAuthStatusField;
        
        private System.Nullable<int> ClinicPreAuthTimeField;
        
        private decimal ClinicTotalBilledField;
        
        private long CommentsCountField;
        
        private System.DateTime DateCreatedField;
        
        private System.Nullable<System.DateTime> DateIssuedField;
        
        private System.Nullable<System.DateTime> DateLastVisitField;
        
        private System.DateTime ExpiryDateField;
        
        private System.Nullable<int> ExpiryTimeIntervalField;
        
        private string ExpiryTimeTypeField;
        
        private bool FailedQAField;
        
        private string HealthProcessField;
        
        private long HolisticRefIdField;
        
        private string InternalReferenceField;
        
        private bool IsRecentField;
        
        private bool IssuedField;
        
        private string KeyCommentsField;
        
        private long LastActionIdField;
        
        private string LastActionNameField;
        
        private int LastActionReferenceLetterIdField;
        
        private decimal MPerAuthorTotalCostField;
        
        private long MRepPerInvestTravelField;
        
        private decimal MRepPerInvestTravelCostField;
        
        private long MRepPerMRCNumberField;
        
        private decimal MRepPerMRCTotalCostField;
        
        private long NOfRepPerMRCPagesField;
        
        private long NofAuthorsAvailableField;
        
        private long NofAuthorsHighlightedField;
        
        private long NofAuthorsMatchingField;
        
        private long NofAuthorsMentionedField;
        
        private long NofRequestedAuthorsField;
        
        private long NumberOfInvestigationField;
        
        private Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services.Review.ClientReviewInfo[] ParentPlansListField;
        
        private long ReportLetterIdField;
        
        private string ReportStatusField;
        
        private System.Nullable<int> ReviewClinicAddressIdField;
        
        private long ReviewIdField;
        
        private string ReviewTypeField;
        
        private long ReviewerIdField;
        
        private System.Nullable<int> ReviewerTypeIdField;
        
        private string SkillsField;
        
        private string SpecialityAddonField;
        
        private string SpecialityTypeField;
        
        private string StageField;
        
        private Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services.Review.CommentInfo[] UnSavedCommentsListField;
        
        private int ValidityTimeValueField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string AnonReferenceAdditionalInfo {
            get {
                return this.AnonReferenceAdditionalInfoField;
            }
            set {
                if ((object.ReferenceEquals(this.AnonReferenceAdditionalInfoField, value) != true)) {
                    this.AnonReferenceAdditionalInfoField = value;
                    this.RaisePropertyChanged("AnonReferenceAdditionalInfo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string AnonReferenceDescription {
            get {
                return this.AnonReferenceDescriptionField;
            }
            set {
                if ((object.ReferenceEquals(this.AnonReferenceDescriptionField, value) != true)) {
                    this.AnonReferenceDescriptionField = value;
                    this.RaisePropertyChanged("AnonReferenceDescription");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public bool Archived {
            get {
                return this.ArchivedField;
            }
            set {
                if ((this.ArchivedField.Equals(value) != true)) {
                    this.ArchivedField = value;
                    this.RaisePropertyChanged("Archived");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string AuthorRestrictedAverage {
            get {
                return this.AuthorRestrictedAverageField;
            }
            set {
                if ((object.ReferenceEquals(this.AuthorRestrictedAverageField, value) != true)) {
                    this.AuthorRestrictedAverageField = value;
                    this.RaisePropertyChanged("AuthorRestrictedAverage");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string AuthorUnrestrictedAverage {
            get {
                return this.AuthorUnrestrictedAverageField;
            }
            set {
                if ((object.ReferenceEquals(this.AuthorUnrestrictedAverageField, value) != true)) {
                    this.AuthorUnrestrictedAverageField = value;
                    this.RaisePropertyChanged("AuthorUnrestrictedAverage");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string BaseSubject {
            get {
                return this.BaseSubjectField;
            }
            set {
                if ((object.ReferenceEquals(this.BaseSubjectField, value) != true)) {
                    this.BaseSubjectField = value;
                    this.RaisePropertyChanged("BaseSubject");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string CaseRefReference {
            get {
                return this.CaseRefReferenceField;
            }
            set {
                if ((object.ReferenceEquals(this.CaseRefReferenceField, value) != true)) {
                    this.CaseRefReferenceField = value;
                    this.RaisePropertyChanged("CaseRefReference");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public int CaseType {
            get {
                return this.CaseTypeField;
            }
            set {
                if ((this.CaseTypeField.Equals(value) != true)) {
                    this.CaseTypeField = value;
                    this.RaisePropertyChanged("CaseType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string CaseTypeLabel {
            get {
                return this.CaseTypeLabelField;
            }
            set {
                if ((object.ReferenceEquals(this.CaseTypeLabelField, value) != true)) {
                    this.CaseTypeLabelField = value;
                    this.RaisePropertyChanged("CaseTypeLabel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string ClaimantTitle {
            get {
                return this.ClaimantTitleField;
            }
            set {
                if ((object.ReferenceEquals(this.ClaimantTitleField, value) != true)) {
                    this.ClaimantTitleField = value;
                    this.RaisePropertyChanged("ClaimantTitle");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string ClientFirstname {
            get {
                return this.ClientFirstnameField;
            }
            set {
                if ((object.ReferenceEquals(this.ClientFirstnameField, value) != true)) {
                    this.ClientFirstnameField = value;
                    this.RaisePropertyChanged("ClientFirstname");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public int ClientId {
            get {
                return this.ClientIdField;
            }
            set {
                if ((this.ClientIdField.Equals(value) != true)) {
                    this.ClientIdField = value;
                    this.RaisePropertyChanged("ClientId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string ClientNIC {
            get {
                return this.ClientNICField;
            }
            set {
                if ((object.ReferenceEquals(this.ClientNICField, value) != true)) {
                    this.ClientNICField = value;
                    this.RaisePropertyChanged("ClientNIC");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string ClientPostcode {
            get {
                return this.ClientPostcodeField;
            }
            set {
                if ((object.ReferenceEquals(this.ClientPostcodeField, value) != true)) {
                    this.ClientPostcodeField = value;
                    this.RaisePropertyChanged("ClientPostcode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string ClientSurname {
            get {
                return this.ClientSurnameField;
            }
            set {
                if ((object.ReferenceEquals(this.ClientSurnameField, value) != true)) {
                    this.ClientSurnameField = value;
                    this.RaisePropertyChanged("ClientSurname");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public int ClinicID {
            get {
                return this.ClinicIDField;
            }
            set {
                if ((this.ClinicIDField.Equals(value) != true)) {
                    this.ClinicIDField = value;
                    this.RaisePropertyChanged("ClinicID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string ClinicName {
            get {
                return this.ClinicNameField;
            }
            set {
                if ((object.ReferenceEquals(this.ClinicNameField, value) != true)) {
                    this.ClinicNameField = value;
                    this.RaisePropertyChanged("ClinicName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public decimal ClinicPercBilled {
            get {
                return this.ClinicPercBilledField;
            }
            set {
                if ((this.ClinicPercBilledField.Equals(value) != true)) {
                    this.ClinicPercBilledField = value;
                    this.RaisePropertyChanged("ClinicPercBilled");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public System.Nullable<System.DateTime> ClinicPreAuthArranged {
            get {
                return this.ClinicPreAuthArrangedField;
            }
            set {
                if ((this.ClinicPreAuthArrangedField.Equals(value) != true)) {
                    this.ClinicPreAuthArrangedField = value;
                    this.RaisePropertyChanged("ClinicPreAuthArranged");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public System.Nullable<System.DateTime> ClinicPreAuthFaxed {
            get {
                return this.ClinicPreAuthFaxedField;
            }
            set {
                if ((this.ClinicPreAuthFaxedField.Equals(value) != true)) {
                    this.ClinicPreAuthFaxedField = value;
                    this.RaisePropertyChanged("ClinicPreAuthFaxed");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public System.Nullable<System.DateTime> ClinicPreAuthResponse {
            get {
                return this.ClinicPreAuthResponseField;
            }
            set {
                if ((this.ClinicPreAuthResponseField.Equals(value) != true)) {
                    this.ClinicPreAuthResponseField = value;
                    this.RaisePropertyChanged("ClinicPreAuthResponse");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public System.Nullable<bool> ClinicPreAuthStatus {
            get {
                return this.ClinicPreAuthStatusField;
            }
            set {
                if ((this.ClinicPreAuthStatusField.Equals(value) != true)) {
                    this.ClinicPreAuthStatusField = value;
                    this.RaisePropertyChanged("ClinicPreAuthStatus");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public System.Nullable<int> ClinicPreAuthTime {
            get {
                return this.ClinicPreAuthTimeField;
            }
            set {
                if ((this.ClinicPreAuthTimeField.Equals(value) != true)) {
                    this.ClinicPreAuthTimeField = value;
                    this.RaisePropertyChanged("ClinicPreAuthTime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public decimal ClinicTotalBilled {
            get {
                return this.ClinicTotalBilledField;
            }
            set {
                if ((this.ClinicTotalBilledField.Equals(value) != true)) {
                    this.ClinicTotalBilledField = value;
                    this.RaisePropertyChanged("ClinicTotalBilled");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public long CommentsCount {
            get {
                return this.CommentsCountField;
            }
            set {
                if ((this.CommentsCountField.Equals(value) != true)) {
                    this.CommentsCountField = value;
                    this.RaisePropertyChanged("CommentsCount");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public System.DateTime DateCreated {
            get {
                return this.DateCreatedField;
            }
            set {
                if ((this.DateCreatedField.Equals(value) != true)) {
                    this.DateCreatedField = value;
                    this.RaisePropertyChanged("DateCreated");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public System.Nullable<System.DateTime> DateIssued {
            get {
                return this.DateIssuedField;
            }
            set {
                if ((this.DateIssuedField.Equals(value) != true)) {
                    this.DateIssuedField = value;
                    this.RaisePropertyChanged("DateIssued");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public System.Nullable<System.DateTime> DateLastVisit {
            get {
                return this.DateLastVisitField;
            }
            set {
                if ((this.DateLastVisitField.Equals(value) != true)) {
                    this.DateLastVisitField = value;
                    this.RaisePropertyChanged("DateLastVisit");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public System.DateTime ExpiryDate {
            get {
                return this.ExpiryDateField;
            }
            set {
                if ((this.ExpiryDateField.Equals(value) != true)) {
                    this.ExpiryDateField = value;
                    this.RaisePropertyChanged("ExpiryDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public System.Nullable<int> ExpiryTimeInterval {
            get {
                return this.ExpiryTimeIntervalField;
            }
            set {
                if ((this.ExpiryTimeIntervalField.Equals(value) != true)) {
                    this.ExpiryTimeIntervalField = value;
                    this.RaisePropertyChanged("ExpiryTimeInterval");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string ExpiryTimeType {
            get {
                return this.ExpiryTimeTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.ExpiryTimeTypeField, value) != true)) {
                    this.ExpiryTimeTypeField = value;
                    this.RaisePropertyChanged("ExpiryTimeType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public bool FailedQA {
            get {
                return this.FailedQAField;
            }
            set {
                if ((this.FailedQAField.Equals(value) != true)) {
                    this.FailedQAField = value;
                    this.RaisePropertyChanged("FailedQA");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string HealthProcess {
            get {
                return this.HealthProcessField;
            }
            set {
                if ((object.ReferenceEquals(this.HealthProcessField, value) != true)) {
                    this.HealthProcessField = value;
                    this.RaisePropertyChanged("HealthProcess");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public long HolisticRefId {
            get {
                return this.HolisticRefIdField;
            }
            set {
                if ((this.HolisticRefIdField.Equals(value) != true)) {
                    this.HolisticRefIdField = value;
                    this.RaisePropertyChanged("HolisticRefId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string InternalReference {
            get {
                return this.InternalReferenceField;
            }
            set {
                if ((object.ReferenceEquals(this.InternalReferenceField, value) != true)) {
                    this.InternalReferenceField = value;
                    this.RaisePropertyChanged("InternalReference");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public bool IsRecent {
            get {
                return this.IsRecentField;
            }
            set {
                if ((this.IsRecentField.Equals(value) != true)) {
                    this.IsRecentField = value;
                    this.RaisePropertyChanged("IsRecent");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public bool Issued {
            get {
                return this.IssuedField;
            }
            set {
                if ((this.IssuedField.Equals(value) != true)) {
                    this.IssuedField = value;
                    this.RaisePropertyChanged("Issued");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string KeyComments {
            get {
                return this.KeyCommentsField;
            }
            set {
                if ((object.ReferenceEquals(this.KeyCommentsField, value) != true)) {
                    this.KeyCommentsField = value;
                    this.RaisePropertyChanged("KeyComments");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public long LastActionId {
            get {
                return this.LastActionIdField;
            }
            set {
                if ((this.LastActionIdField.Equals(value) != true)) {
                    this.LastActionIdField = value;
                    this.RaisePropertyChanged("LastActionId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string LastActionName {
            get {
                return this.LastActionNameField;
            }
            set {
                if ((object.ReferenceEquals(this.LastActionNameField, value) != true)) {
                    this.LastActionNameField = value;
                    this.RaisePropertyChanged("LastActionName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public int LastActionReferenceLetterId {
            get {
                return this.LastActionReferenceLetterIdField;
            }
            set {
                if ((this.LastActionReferenceLetterIdField.Equals(value) != true)) {
                    this.LastActionReferenceLetterIdField = value;
                    this.RaisePropertyChanged("LastActionReferenceLetterId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public decimal MPerAuthorTotalCost {
            get {
                return this.MPerAuthorTotalCostField;
            }
            set {
                if ((this.MPerAuthorTotalCostField.Equals(value) != true)) {
                    this.MPerAuthorTotalCostField = value;
                    this.RaisePropertyChanged("MPerAuthorTotalCost");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public long MRepPerInvestTravel {
            get {
                return this.MRepPerInvestTravelField;
            }
            set {
                if ((this.MRepPerInvestTravelField.Equals(value) != true)) {
                    this.MRepPerInvestTravelField = value;
                    this.RaisePropertyChanged("MRepPerInvestTravel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public decimal MRepPerInvestTravelCost {
            get {
                return this.MRepPerInvestTravelCostField;
            }
            set {
                if ((this.MRepPerInvestTravelCostField.Equals(value) != true)) {
                    this.MRepPerInvestTravelCostField = value;
                    this.RaisePropertyChanged("MRepPerInvestTravelCost");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public long MRepPerMRCNumber {
            get {
                return this.MRepPerMRCNumberField;
            }
            set {
                if ((this.MRepPerMRCNumberField.Equals(value) != true)) {
                    this.MRepPerMRCNumberField = value;
                    this.RaisePropertyChanged("MRepPerMRCNumber");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public decimal MRepPerMRCTotalCost {
            get {
                return this.MRepPerMRCTotalCostField;
            }
            set {
                if ((this.MRepPerMRCTotalCostField.Equals(value) != true)) {
                    this.MRepPerMRCTotalCostField = value;
                    this.RaisePropertyChanged("MRepPerMRCTotalCost");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public long NOfRepPerMRCPages {
            get {
                return this.NOfRepPerMRCPagesField;
            }
            set {
                if ((this.NOfRepPerMRCPagesField.Equals(value) != true)) {
                    this.NOfRepPerMRCPagesField = value;
                    this.RaisePropertyChanged("NOfRepPerMRCPages");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public long NofAuthorsAvailable {
            get {
                return this.NofAuthorsAvailableField;
            }
            set {
                if ((this.NofAuthorsAvailableField.Equals(value) != true)) {
                    this.NofAuthorsAvailableField = value;
                    this.RaisePropertyChanged("NofAuthorsAvailable");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public long NofAuthorsHighlighted {
            get {
                return this.NofAuthorsHighlightedField;
            }
            set {
                if ((this.NofAuthorsHighlightedField.Equals(value) != true)) {
                    this.NofAuthorsHighlightedField = value;
                    this.RaisePropertyChanged("NofAuthorsHighlighted");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public long NofAuthorsMatching {
            get {
                return this.NofAuthorsMatchingField;
            }
            set {
                if ((this.NofAuthorsMatchingField.Equals(value) != true)) {
                    this.NofAuthorsMatchingField = value;
                    this.RaisePropertyChanged("NofAuthorsMatching");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public long NofAuthorsMentioned {
            get {
                return this.NofAuthorsMentionedField;
            }
            set {
                if ((this.NofAuthorsMentionedField.Equals(value) != true)) {
                    this.NofAuthorsMentionedField = value;
                    this.RaisePropertyChanged("NofAuthorsMentioned");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public long NofRequestedAuthors {
            get {
                return this.NofRequestedAuthorsField;
            }
            set {
                if ((this.NofRequestedAuthorsField.Equals(value) != true)) {
                    this.NofRequestedAuthorsField = value;
                    this.RaisePropertyChanged("NofRequestedAuthors");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public long NumberOfInvestigation {
            get {
                return this.NumberOfInvestigationField;
            }
            set {
                if ((this.NumberOfInvestigationField.Equals(value) != true)) {
                    this.NumberOfInvestigationField = value;
                    this.RaisePropertyChanged("NumberOfInvestigation");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services.Review.ClientReviewInfo[] ParentPlansList {
            get {
                return this.ParentPlansListField;
            }
            set {
                if ((object.ReferenceEquals(this.ParentPlansListField, value) != true)) {
                    this.ParentPlansListField = value;
                    this.RaisePropertyChanged("ParentPlansList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public long ReportLetterId {
            get {
                return this.ReportLetterIdField;
            }
            set {
                if ((this.ReportLetterIdField.Equals(value) != true)) {
                    this.ReportLetterIdField = value;
                    this.RaisePropertyChanged("ReportLetterId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string ReportStatus {
            get {
                return this.ReportStatusField;
            }
            set {
                if ((object.ReferenceEquals(this.ReportStatusField, value) != true)) {
                    this.ReportStatusField = value;
                    this.RaisePropertyChanged("ReportStatus");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public System.Nullable<int> ReviewClinicAddressId {
            get {
                return this.ReviewClinicAddressIdField;
            }
            set {
                if ((this.ReviewClinicAddressIdField.Equals(value) != true)) {
                    this.ReviewClinicAddressIdField = value;
                    this.RaisePropertyChanged("ReviewClinicAddressId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public long ReviewId {
            get {
                return this.ReviewIdField;
            }
            set {
                if ((this.ReviewIdField.Equals(value) != true)) {
                    this.ReviewIdField = value;
                    this.RaisePropertyChanged("ReviewId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string ReviewType {
            get {
                return this.ReviewTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.ReviewTypeField, value) != true)) {
                    this.ReviewTypeField = value;
                    this.RaisePropertyChanged("ReviewType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public long ReviewerId {
            get {
                return this.ReviewerIdField;
            }
            set {
                if ((this.ReviewerIdField.Equals(value) != true)) {
                    this.ReviewerIdField = value;
                    this.RaisePropertyChanged("ReviewerId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public System.Nullable<int> ReviewerTypeId {
            get {
                return this.ReviewerTypeIdField;
            }
            set {
                if ((this.ReviewerTypeIdField.Equals(value) != true)) {
                    this.ReviewerTypeIdField = value;
                    this.RaisePropertyChanged("ReviewerTypeId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Skills {
            get {
                return this.SkillsField;
            }
            set {
                if ((object.ReferenceEquals(this.SkillsField, value) != true)) {
                    this.SkillsField = value;
                    this.RaisePropertyChanged("Skills");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string SpecialityAddon {
            get {
                return this.SpecialityAddonField;
            }
            set {
                if ((object.ReferenceEquals(this.SpecialityAddonField, value) != true)) {
                    this.SpecialityAddonField = value;
                    this.RaisePropertyChanged("SpecialityAddon");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string SpecialityType {
            get {
                return this.SpecialityTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.SpecialityTypeField, value) != true)) {
                    this.SpecialityTypeField = value;
                    this.RaisePropertyChanged("SpecialityType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Stage {
            get {
                return this.StageField;
            }
            set {
                if ((object.ReferenceEquals(this.StageField, value) != true)) {
                    this.StageField = value;
                    this.RaisePropertyChanged("Stage");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services.Review.CommentInfo[] UnSavedCommentsList {
            get {
                return this.UnSavedCommentsListField;
            }
            set {
                if ((object.ReferenceEquals(this.UnSavedCommentsListField, value) != true)) {
                    this.UnSavedCommentsListField = value;
                    this.RaisePropertyChanged("UnSavedCommentsList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public int ValidityTimeValue {
            get {
                return this.ValidityTimeValueField;
            }
            set {
                if ((this.ValidityTimeValueField.Equals(value) != true)) {
                    this.ValidityTimeValueField = value;
                    this.RaisePropertyChanged("ValidityTimeValue");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CommentInfo", Namespace="http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
    public partial class CommentInfo : object, System.ComponentModel.INotifyPropertyChanged {
        
        private System.DateTime CommentDateField;
        
        private long CommentIdField;
        
        private string CommentTextField;
        
        private int CommentTypeIdField;
        
        private bool CommentTypePublicField;
        
        private bool IsSavedField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public System.DateTime CommentDate {
            get {
                return this.CommentDateField;
            }
            set {
                if ((this.CommentDateField.Equals(value) != true)) {
                    this.CommentDateField = value;
                    this.RaisePropertyChanged("CommentDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public long CommentId {
            get {
                return this.CommentIdField;
            }
            set {
                if ((this.CommentIdField.Equals(value) != true)) {
                    this.CommentIdField = value;
                    this.RaisePropertyChanged("CommentId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string CommentText {
            get {
                return this.CommentTextField;
            }
            set {
                if ((object.ReferenceEquals(this.CommentTextField, value) != true)) {
                    this.CommentTextField = value;
                    this.RaisePropertyChanged("CommentText");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public int CommentTypeId {
            get {
                return this.CommentTypeIdField;
            }
            set {
                if ((this.CommentTypeIdField.Equals(value) != true)) {
                    this.CommentTypeIdField = value;
                    this.RaisePropertyChanged("CommentTypeId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public bool CommentTypePublic {
            get {
                return this.CommentTypePublicField;
            }
            set {
                if ((this.CommentTypePublicField.Equals(value) != true)) {
                    this.CommentTypePublicField = value;
                    this.RaisePropertyChanged("CommentTypePublic");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public bool IsSaved {
            get {
                return this.IsSavedField;
            }
            set {
                if ((this.IsSavedField.Equals(value) != true)) {
                    this.IsSavedField = value;
                    this.RaisePropertyChanged("IsSaved");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ReviewerInfo", Namespace="http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
    public partial class ReviewerInfo : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string ForenameField;
        
        private bool IsCurrentUserField;
        
        private long ReviewerIdField;
        
        private string SurnameField;
        
        private string UsernameField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Forename {
            get {
                return this.ForenameField;
            }
            set {
                if ((object.ReferenceEquals(this.ForenameField, value) != true)) {
                    this.ForenameField = value;
                    this.RaisePropertyChanged("Forename");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public bool IsCurrentUser {
            get {
                return this.IsCurrentUserField;
            }
            set {
                if ((this.IsCurrentUserField.Equals(value) != true)) {
                    this.IsCurrentUserField = value;
                    this.RaisePropertyChanged("IsCurrentUser");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public long ReviewerId {
            get {
                return this.ReviewerIdField;
            }
            set {
                if ((this.ReviewerIdField.Equals(value) != true)) {
                    this.ReviewerIdField = value;
                    this.RaisePropertyChanged("ReviewerId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Surname {
            get {
                return this.SurnameField;
            }
            set {
                if ((object.ReferenceEquals(this.SurnameField, value) != true)) {
                    this.SurnameField = value;
                    this.RaisePropertyChanged("Surname");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Username {
            get {
                return this.UsernameField;
            }
            set {
                if ((object.ReferenceEquals(this.UsernameField, value) != true)) {
                    this.UsernameField = value;
                    this.RaisePropertyChanged("Username");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ReviewerStatus", Namespace="http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
    public partial class ReviewerStatus : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string ForenameField;
        
        private bool IsOnlineField;
        
        private long ReviewerIdField;
        
        private string SurnameField;
        
        private string UsernameField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Forename {
            get {
                return this.ForenameField;
            }
            set {
                if ((object.ReferenceEquals(this.ForenameField, value) != true)) {
                    this.ForenameField = value;
                    this.RaisePropertyChanged("Forename");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public bool IsOnline {
            get {
                return this.IsOnlineField;
            }
            set {
                if ((this.IsOnlineField.Equals(value) != true)) {
                    this.IsOnlineField = value;
                    this.RaisePropertyChanged("IsOnline");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public long ReviewerId {
            get {
                return this.ReviewerIdField;
            }
            set {
                if ((this.ReviewerIdField.Equals(value) != true)) {
                    this.ReviewerIdField = value;
                    this.RaisePropertyChanged("ReviewerId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Surname {
            get {
                return this.SurnameField;
            }
            set {
                if ((object.ReferenceEquals(this.SurnameField, value) != true)) {
                    this.SurnameField = value;
                    this.RaisePropertyChanged("Surname");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Username {
            get {
                return this.UsernameField;
            }
            set {
                if ((object.ReferenceEquals(this.UsernameField, value) != true)) {
                    this.UsernameField = value;
                    this.RaisePropertyChanged("Username");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}


namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services.Review {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Ors.Services.Review.IReviewSvc")]
    public interface IReviewSvc {
        
        [System.ServiceModel.FaultContractAttribute(typeof(OrsFault), Action="http://tempuri.org/IReviewSvc/GetReviewOrsFaultFault", Name="OrsFault", Namespace="http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IReviewSvc/GetReview", ReplyAction="http://tempuri.org/IReviewSvc/GetReviewResponse")]
        System.IAsyncResult BeginGetReview(long reviewId, System.AsyncCallback callback, object asyncState);
        
        ClientReviewInfo EndGetReview(System.IAsyncResult result);
        
        [System.ServiceModel.FaultContractAttribute(typeof(OrsFault), Action="http://tempuri.org/IReviewSvc/GetCommentsOrsFaultFault", Name="OrsFault", Namespace="http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IReviewSvc/GetComments", ReplyAction="http://tempuri.org/IReviewSvc/GetCommentsResponse")]
        System.IAsyncResult BeginGetComments(long reviewId, long startingCommentId, System.AsyncCallback callback, object asyncState);
        
        System.Collections.Generic.List<CommentInfo> EndGetComments(System.IAsyncResult result);
        
        [System.ServiceModel.FaultContractAttribute(typeof(OrsFault), Action="http://tempuri.org/IReviewSvc/AddCommentsOrsFaultFault", Name="OrsFault", Namespace="http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IReviewSvc/AddComments", ReplyAction="http://tempuri.org/IReviewSvc/AddCommentsResponse")]
        System.IAsyncResult BeginAddComments(System.Collections.Generic.List<CommentInfo> comments, long reviewId, System.AsyncCallback callback, object asyncState);
        
        void EndAddComments(System.IAsyncResult result);
        
        [System.ServiceModel.FaultContractAttribute(typeof(OrsFault), Action="http://tempuri.org/IReviewSvc/DeleteCommentsOrsFaultFault", Name="OrsFault", Namespace="http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IReviewSvc/DeleteComments", ReplyAction="http://tempuri.org/IReviewSvc/DeleteCommentsResponse")]
        System.IAsyncResult BeginDeleteComments(System.Collections.Generic.List<CommentInfo> comments, long reviewId, System.AsyncCallback callback, object asyncState);
        
        void EndDeleteComments(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IReviewSvc/ReportError", ReplyAction="http://tempuri.org/IReviewSvc/ReportErrorResponse")]
        System.IAsyncResult BeginReportError(string errorText, System.AsyncCallback callback, object asyncState);
        
        void EndReportError(System.IAsyncResult result);
        
        [System.ServiceModel.FaultContractAttribute(typeof(OrsFault), Action="http://tempuri.org/IReviewSvc/GetReviewersOrsFaultFault", Name="OrsFault", Namespace="http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IReviewSvc/GetReviewers", ReplyAction="http://tempuri.org/IReviewSvc/GetReviewersResponse")]
        System.IAsyncResult BeginGetReviewers(long reviewId, System.AsyncCallback callback, object asyncState);
        
        System.Collections.Generic.List<ReviewerInfo> EndGetReviewers(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IReviewSvc/ClearOnlineStatus", ReplyAction="http://tempuri.org/IReviewSvc/ClearOnlineStatusResponse")]
        System.IAsyncResult BeginClearOnlineStatus(long reviewId, bool isComplete, System.AsyncCallback callback, object asyncState);
        
        void EndClearOnlineStatus(System.IAsyncResult result);
        
        [System.ServiceModel.FaultContractAttribute(typeof(OrsFault), Action="http://tempuri.org/IReviewSvc/GetReviewersStatusOrsFaultFault", Name="OrsFault", Namespace="http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IReviewSvc/GetReviewersStatus", ReplyAction="http://tempuri.org/IReviewSvc/GetReviewersStatusResponse")]
        System.IAsyncResult BeginGetReviewersStatus(long reviewId, System.AsyncCallback callback, object asyncState);
        
        System.Collections.Generic.List<ReviewerStatus> EndGetReviewersStatus(System.IAsyncResult result);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IReviewSvcChannel : IReviewSvc, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetReviewCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetReviewCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public ClientReviewInfo Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((ClientReviewInfo)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetCommentsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetCommentsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public System.Collections.Generic.List<CommentInfo> Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((System.Collections.Generic.List<CommentInfo>)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetReviewersCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetReviewersCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public System.Collections.Generic.List<ReviewerInfo> Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((System.Collections.Generic.List<ReviewerInfo>)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetReviewersStatusCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetReviewersStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public System.Collections.Generic.List<ReviewerStatus> Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((System.Collections.Generic.List<ReviewerStatus>)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ReviewSvcClient : System.ServiceModel.ClientBase<IReviewSvc>, IReviewSvc {
        
        private System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate onBeginGetReviewDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate onEndGetReviewDelegate;
        
        private System.Threading.SendOrPostCallback onGetReviewCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate onBeginGetCommentsDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate onEndGetCommentsDelegate;
        
        private System.Threading.SendOrPostCallback onGetCommentsCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate onBeginAddCommentsDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate onEndAddCommentsDelegate;
        
        private System.Threading.SendOrPostCallback onAddCommentsCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate onBeginDeleteCommentsDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate onEndDeleteCommentsDelegate;
        
        private System.Threading.SendOrPostCallback onDeleteCommentsCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate onBeginReportErrorDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate onEndReportErrorDelegate;
        
        private System.Threading.SendOrPostCallback onReportErrorCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate onBeginGetReviewersDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate onEndGetReviewersDelegate;
        
        private System.Threading.SendOrPostCallback onGetReviewersCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate onBeginClearOnlineStatusDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate onEndClearOnlineStatusDelegate;
        
        private System.Threading.SendOrPostCallback onClearOnlineStatusCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate onBeginGetReviewersStatusDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate onEndGetReviewersStatusDelegate;
        
        private System.Threading.SendOrPostCallback onGetReviewersStatusCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate onBeginOpenDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate onBeginCloseDelegate;
        
        private System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;
        
        public ReviewSvcClient() {
        }
        
        public ReviewSvcClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ReviewSvcClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ReviewSvcClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ReviewSvcClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Net.CookieContainer CookieContainer {
            get {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    return httpCookieContainerManager.CookieContainer;
                }
                else {
                    return null;
                }
            }
            set {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    httpCookieContainerManager.CookieContainer = value;
                }
                else {
                    throw new System.InvalidOperationException("Unable to set the CookieContainer. Please make sure the binding contains an HttpCookieCont" +
                            "ainerBindingElement.");
                }
            }
        }
        
        public event System.EventHandler<GetReviewCompletedEventArgs> GetReviewCompleted;
        
        public event System.EventHandler<GetCommentsCompletedEventArgs> GetCommentsCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> AddCommentsCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> DeleteCommentsCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> ReportErrorCompleted;
        
        public event System.EventHandler<GetReviewersCompletedEventArgs> GetReviewersCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> ClearOnlineStatusCompleted;
        
        public event System.EventHandler<GetReviewersStatusCompletedEventArgs> GetReviewersStatusCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IReviewSvc.BeginGetReview(long reviewId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetReview(reviewId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ClientReviewInfo IReviewSvc.EndGetReview(System.IAsyncResult result) {
            return base.Channel.EndGetReview(result);
        }
        
        private System.IAsyncResult OnBeginGetReview(object[] inValues, System.AsyncCallback callback, object asyncState) {
            long reviewId = ((long)(inValues[0]));
            return ((IReviewSvc)(this)).BeginGetReview(reviewId, callback, asyncState);
        }
        
        private object[] OnEndGetReview(System.IAsyncResult result) {
            ClientReviewInfo retVal = ((IReviewSvc)(this)).EndGetReview(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetReviewCompleted(object state) {
            if ((this.GetReviewCompleted != null)) {
                System.ServiceModel.ClientBase<IReviewSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IReviewSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.GetReviewCompleted(this, new GetReviewCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetReviewAsync(long reviewId) {
            this.GetReviewAsync(reviewId, null);
        }
        
        public void GetReviewAsync(long reviewId, object userState) {
            if ((this.onBeginGetReviewDelegate == null)) {
                this.onBeginGetReviewDelegate = new System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate(this.OnBeginGetReview);
            }
            if ((this.onEndGetReviewDelegate == null)) {
                this.onEndGetReviewDelegate = new System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate(this.OnEndGetReview);
            }
            if ((this.onGetReviewCompletedDelegate == null)) {
                this.onGetReviewCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetReviewCompleted);
            }
            base.InvokeAsync(this.onBeginGetReviewDelegate, new object[] {
                        reviewId}, this.onEndGetReviewDelegate, this.onGetReviewCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IReviewSvc.BeginGetComments(long reviewId, long startingCommentId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetComments(reviewId, startingCommentId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Collections.Generic.List<CommentInfo> IReviewSvc.EndGetComments(System.IAsyncResult result) {
            return base.Channel.EndGetComments(result);
        }
        
        private System.IAsyncResult OnBeginGetComments(object[] inValues, System.AsyncCallback callback, object asyncState) {
            long reviewId = ((long)(inValues[0]));
            long startingCommentId = ((long)(inValues[1]));
            return ((IReviewSvc)(this)).BeginGetComments(reviewId, startingCommentId, callback, asyncState);
        }
        
        private object[] OnEndGetComments(System.IAsyncResult result) {
            System.Collections.Generic.List<CommentInfo> retVal = ((IReviewSvc)(this)).EndGetComments(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetCommentsCompleted(object state) {
            if ((this.GetCommentsCompleted != null)) {
                System.ServiceModel.ClientBase<IReviewSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IReviewSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.GetCommentsCompleted(this, new GetCommentsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetCommentsAsync(long reviewId, long startingCommentId) {
            this.GetCommentsAsync(reviewId, startingCommentId, null);
        }
        
        public void GetCommentsAsync(long reviewId, long startingCommentId, object userState) {
            if ((this.onBeginGetCommentsDelegate == null)) {
                this.onBeginGetCommentsDelegate = new System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate(this.OnBeginGetComments);
            }
            if ((this.onEndGetCommentsDelegate == null)) {
                this.onEndGetCommentsDelegate = new System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate(this.OnEndGetComments);
            }
            if ((this.onGetCommentsCompletedDelegate == null)) {
                this.onGetCommentsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetCommentsCompleted);
            }
            base.InvokeAsync(this.onBeginGetCommentsDelegate, new object[] {
                        reviewId,
                        startingCommentId}, this.onEndGetCommentsDelegate, this.onGetCommentsCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IReviewSvc.BeginAddComments(System.Collections.Generic.List<CommentInfo> comments, long reviewId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginAddComments(comments, reviewId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void IReviewSvc.EndAddComments(System.IAsyncResult result) {
            base.Channel.EndAddComments(result);
        }
        
        private System.IAsyncResult OnBeginAddComments(object[] inValues, System.AsyncCallback callback, object asyncState) {
            System.Collections.Generic.List<CommentInfo> comments = ((System.Collections.Generic.List<CommentInfo>)(inValues[0]));
            long reviewId = ((long)(inValues[1]));
            return ((IReviewSvc)(this)).BeginAddComments(comments, reviewId, callback, asyncState);
        }
        
        private object[] OnEndAddComments(System.IAsyncResult result) {
            ((IReviewSvc)(this)).EndAddComments(result);
            return null;
        }
        
        private void OnAddCommentsCompleted(object state) {
            if ((this.AddCommentsCompleted != null)) {
                System.ServiceModel.ClientBase<IReviewSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IReviewSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.AddCommentsCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void AddCommentsAsync(System.Collections.Generic.List<CommentInfo> comments, long reviewId) {
            this.AddCommentsAsync(comments, reviewId, null);
        }
        
        public void AddCommentsAsync(System.Collections.Generic.List<CommentInfo> comments, long reviewId, object userState) {
            if ((this.onBeginAddCommentsDelegate == null)) {
                this.onBeginAddCommentsDelegate = new System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate(this.OnBeginAddComments);
            }
            if ((this.onEndAddCommentsDelegate == null)) {
                this.onEndAddCommentsDelegate = new System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate(this.OnEndAddComments);
            }
            if ((this.onAddCommentsCompletedDelegate == null)) {
                this.onAddCommentsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnAddCommentsCompleted);
            }
            base.InvokeAsync(this.onBeginAddCommentsDelegate, new object[] {
                        comments,
                        reviewId}, this.onEndAddCommentsDelegate, this.onAddCommentsCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IReviewSvc.BeginDeleteComments(System.Collections.Generic.List<CommentInfo> comments, long reviewId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeleteComments(comments, reviewId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void IReviewSvc.EndDeleteComments(System.IAsyncResult result) {
            base.Channel.EndDeleteComments(result);
        }
        
        private System.IAsyncResult OnBeginDeleteComments(object[] inValues, System.AsyncCallback callback, object asyncState) {
            System.Collections.Generic.List<CommentInfo> comments = ((System.Collections.Generic.List<CommentInfo>)(inValues[0]));
            long reviewId = ((long)(inValues[1]));
            return ((IReviewSvc)(this)).BeginDeleteComments(comments, reviewId, callback, asyncState);
        }
        
        private object[] OnEndDeleteComments(System.IAsyncResult result) {
            ((IReviewSvc)(this)).EndDeleteComments(result);
            return null;
        }
        
        private void OnDeleteCommentsCompleted(object state) {
            if ((this.DeleteCommentsCompleted != null)) {
                System.ServiceModel.ClientBase<IReviewSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IReviewSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.DeleteCommentsCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void DeleteCommentsAsync(System.Collections.Generic.List<CommentInfo> comments, long reviewId) {
            this.DeleteCommentsAsync(comments, reviewId, null);
        }
        
        public void DeleteCommentsAsync(System.Collections.Generic.List<CommentInfo> comments, long reviewId, object userState) {
            if ((this.onBeginDeleteCommentsDelegate == null)) {
                this.onBeginDeleteCommentsDelegate = new System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate(this.OnBeginDeleteComments);
            }
            if ((this.onEndDeleteCommentsDelegate == null)) {
                this.onEndDeleteCommentsDelegate = new System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate(this.OnEndDeleteComments);
            }
            if ((this.onDeleteCommentsCompletedDelegate == null)) {
                this.onDeleteCommentsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDeleteCommentsCompleted);
            }
            base.InvokeAsync(this.onBeginDeleteCommentsDelegate, new object[] {
                        comments,
                        reviewId}, this.onEndDeleteCommentsDelegate, this.onDeleteCommentsCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IReviewSvc.BeginReportError(string errorText, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginReportError(errorText, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void IReviewSvc.EndReportError(System.IAsyncResult result) {
            base.Channel.EndReportError(result);
        }
        
        private System.IAsyncResult OnBeginReportError(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string errorText = ((string)(inValues[0]));
            return ((IReviewSvc)(this)).BeginReportError(errorText, callback, asyncState);
        }
        
        private object[] OnEndReportError(System.IAsyncResult result) {
            ((IReviewSvc)(this)).EndReportError(result);
            return null;
        }
        
        private void OnReportErrorCompleted(object state) {
            if ((this.ReportErrorCompleted != null)) {
                System.ServiceModel.ClientBase<IReviewSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IReviewSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.ReportErrorCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ReportErrorAsync(string errorText) {
            this.ReportErrorAsync(errorText, null);
        }
        
        public void ReportErrorAsync(string errorText, object userState) {
            if ((this.onBeginReportErrorDelegate == null)) {
                this.onBeginReportErrorDelegate = new System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate(this.OnBeginReportError);
            }
            if ((this.onEndReportErrorDelegate == null)) {
                this.onEndReportErrorDelegate = new System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate(this.OnEndReportError);
            }
            if ((this.onReportErrorCompletedDelegate == null)) {
                this.onReportErrorCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnReportErrorCompleted);
            }
            base.InvokeAsync(this.onBeginReportErrorDelegate, new object[] {
                        errorText}, this.onEndReportErrorDelegate, this.onReportErrorCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IReviewSvc.BeginGetReviewers(long reviewId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetReviewers(reviewId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Collections.Generic.List<ReviewerInfo> IReviewSvc.EndGetReviewers(System.IAsyncResult result) {
            return base.Channel.EndGetReviewers(result);
        }
        
        private System.IAsyncResult OnBeginGetReviewers(object[] inValues, System.AsyncCallback callback, object asyncState) {
            long reviewId = ((long)(inValues[0]));
            return ((IReviewSvc)(this)).BeginGetReviewers(reviewId, callback, asyncState);
        }
        
        private object[] OnEndGetReviewers(System.IAsyncResult result) {
            System.Collections.Generic.List<ReviewerInfo> retVal = ((IReviewSvc)(this)).EndGetReviewers(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetReviewersCompleted(object state) {
            if ((this.GetReviewersCompleted != null)) {
                System.ServiceModel.ClientBase<IReviewSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IReviewSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.GetReviewersCompleted(this, new GetReviewersCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetReviewersAsync(long reviewId) {
            this.GetReviewersAsync(reviewId, null);
        }
        
        public void GetReviewersAsync(long reviewId, object userState) {
            if ((this.onBeginGetReviewersDelegate == null)) {
                this.onBeginGetReviewersDelegate = new System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate(this.OnBeginGetReviewers);
            }
            if ((this.onEndGetReviewersDelegate == null)) {
                this.onEndGetReviewersDelegate = new System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate(this.OnEndGetReviewers);
            }
            if ((this.onGetReviewersCompletedDelegate == null)) {
                this.onGetReviewersCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetReviewersCompleted);
            }
            base.InvokeAsync(this.onBeginGetReviewersDelegate, new object[] {
                        reviewId}, this.onEndGetReviewersDelegate, this.onGetReviewersCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IReviewSvc.BeginClearOnlineStatus(long reviewId, bool isComplete, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginClearOnlineStatus(reviewId, isComplete, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void IReviewSvc.EndClearOnlineStatus(System.IAsyncResult result) {
            base.Channel.EndClearOnlineStatus(result);
        }
        
        private System.IAsyncResult OnBeginClearOnlineStatus(object[] inValues, System.AsyncCallback callback, object asyncState) {
            long reviewId = ((long)(inValues[0]));
            bool isComplete = ((bool)(inValues[1]));
            return ((IReviewSvc)(this)).BeginClearOnlineStatus(reviewId, isComplete, callback, asyncState);
        }
        
        private object[] OnEndClearOnlineStatus(System.IAsyncResult result) {
            ((IReviewSvc)(this)).EndClearOnlineStatus(result);
            return null;
        }
        
        private void OnClearOnlineStatusCompleted(object state) {
            if ((this.ClearOnlineStatusCompleted != null)) {
                System.ServiceModel.ClientBase<IReviewSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IReviewSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.ClearOnlineStatusCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ClearOnlineStatusAsync(long reviewId, bool isComplete) {
            this.ClearOnlineStatusAsync(reviewId, isComplete, null);
        }
        
        public void ClearOnlineStatusAsync(long reviewId, bool isComplete, object userState) {
            if ((this.onBeginClearOnlineStatusDelegate == null)) {
                this.onBeginClearOnlineStatusDelegate = new System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate(this.OnBeginClearOnlineStatus);
            }
            if ((this.onEndClearOnlineStatusDelegate == null)) {
                this.onEndClearOnlineStatusDelegate = new System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate(this.OnEndClearOnlineStatus);
            }
            if ((this.onClearOnlineStatusCompletedDelegate == null)) {
                this.onClearOnlineStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnClearOnlineStatusCompleted);
            }
            base.InvokeAsync(this.onBeginClearOnlineStatusDelegate, new object[] {
                        reviewId,
                        isComplete}, this.onEndClearOnlineStatusDelegate, this.onClearOnlineStatusCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IReviewSvc.BeginGetReviewersStatus(long reviewId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetReviewersStatus(reviewId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Collections.Generic.List<ReviewerStatus> IReviewSvc.EndGetReviewersStatus(System.IAsyncResult result) {
            return base.Channel.EndGetReviewersStatus(result);
        }
        
        private System.IAsyncResult OnBeginGetReviewersStatus(object[] inValues, System.AsyncCallback callback, object asyncState) {
            long reviewId = ((long)(inValues[0]));
            return ((IReviewSvc)(this)).BeginGetReviewersStatus(reviewId, callback, asyncState);
        }
        
        private object[] OnEndGetReviewersStatus(System.IAsyncResult result) {
            System.Collections.Generic.List<ReviewerStatus> retVal = ((IReviewSvc)(this)).EndGetReviewersStatus(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetReviewersStatusCompleted(object state) {
            if ((this.GetReviewersStatusCompleted != null)) {
                System.ServiceModel.ClientBase<IReviewSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IReviewSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.GetReviewersStatusCompleted(this, new GetReviewersStatusCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetReviewersStatusAsync(long reviewId) {
            this.GetReviewersStatusAsync(reviewId, null);
        }
        
        public void GetReviewersStatusAsync(long reviewId, object userState) {
            if ((this.onBeginGetReviewersStatusDelegate == null)) {
                this.onBeginGetReviewersStatusDelegate = new System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate(this.OnBeginGetReviewersStatus);
            }
            if ((this.onEndGetReviewersStatusDelegate == null)) {
                this.onEndGetReviewersStatusDelegate = new System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate(this.OnEndGetReviewersStatus);
            }
            if ((this.onGetReviewersStatusCompletedDelegate == null)) {
                this.onGetReviewersStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetReviewersStatusCompleted);
            }
            base.InvokeAsync(this.onBeginGetReviewersStatusDelegate, new object[] {
                        reviewId}, this.onEndGetReviewersStatusDelegate, this.onGetReviewersStatusCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginOpen(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(callback, asyncState);
        }
        
        private object[] OnEndOpen(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndOpen(result);
            return null;
        }
        
        private void OnOpenCompleted(object state) {
            if ((this.OpenCompleted != null)) {
                System.ServiceModel.ClientBase<IReviewSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IReviewSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.OpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void OpenAsync() {
            this.OpenAsync(null);
        }
        
        public void OpenAsync(object userState) {
            if ((this.onBeginOpenDelegate == null)) {
                this.onBeginOpenDelegate = new System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate(this.OnBeginOpen);
            }
            if ((this.onEndOpenDelegate == null)) {
                this.onEndOpenDelegate = new System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate(this.OnEndOpen);
            }
            if ((this.onOpenCompletedDelegate == null)) {
                this.onOpenCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOpenCompleted);
            }
            base.InvokeAsync(this.onBeginOpenDelegate, null, this.onEndOpenDelegate, this.onOpenCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginClose(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginClose(callback, asyncState);
        }
        
        private object[] OnEndClose(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndClose(result);
            return null;
        }
        
        private void OnCloseCompleted(object state) {
            if ((this.CloseCompleted != null)) {
                System.ServiceModel.ClientBase<IReviewSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IReviewSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.CloseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CloseAsync() {
            this.CloseAsync(null);
        }
        
        public void CloseAsync(object userState) {
            if ((this.onBeginCloseDelegate == null)) {
                this.onBeginCloseDelegate = new System.ServiceModel.ClientBase<IReviewSvc>.BeginOperationDelegate(this.OnBeginClose);
            }
            if ((this.onEndCloseDelegate == null)) {
                this.onEndCloseDelegate = new System.ServiceModel.ClientBase<IReviewSvc>.EndOperationDelegate(this.OnEndClose);
            }
            if ((this.onCloseCompletedDelegate == null)) {
                this.onCloseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseCompleted);
            }
            base.InvokeAsync(this.onBeginCloseDelegate, null, this.onEndCloseDelegate, this.onCloseCompletedDelegate, userState);
        }
        
        protected override IReviewSvc CreateChannel() {
            return new ReviewSvcClientChannel(this);
        }
        
        private class ReviewSvcClientChannel : ChannelBase<IReviewSvc>, IReviewSvc {
            
            public ReviewSvcClientChannel(System.ServiceModel.ClientBase<IReviewSvc> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginGetReview(long reviewId, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = reviewId;
                System.IAsyncResult _result = base.BeginInvoke("GetReview", _args, callback, asyncState);
                return _result;
            }
            
            public ClientReviewInfo EndGetReview(System.IAsyncResult result) {
                object[] _args = new object[0];
                ClientReviewInfo _result = ((ClientReviewInfo)(base.EndInvoke("GetReview", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetComments(long reviewId, long startingCommentId, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = reviewId;
                _args[1] = startingCommentId;
                System.IAsyncResult _result = base.BeginInvoke("GetComments", _args, callback, asyncState);
                return _result;
            }
            
            public System.Collections.Generic.List<CommentInfo> EndGetComments(System.IAsyncResult result) {
                object[] _args = new object[0];
                System.Collections.Generic.List<CommentInfo> _result = ((System.Collections.Generic.List<CommentInfo>)(base.EndInvoke("GetComments", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginAddComments(System.Collections.Generic.List<CommentInfo> comments, long reviewId, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = comments;
                _args[1] = reviewId;
                System.IAsyncResult _result = base.BeginInvoke("AddComments", _args, callback, asyncState);
                return _result;
            }
            
            public void EndAddComments(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("AddComments", _args, result);
            }
            
            public System.IAsyncResult BeginDeleteComments(System.Collections.Generic.List<CommentInfo> comments, long reviewId, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = comments;
                _args[1] = reviewId;
                System.IAsyncResult _result = base.BeginInvoke("DeleteComments", _args, callback, asyncState);
                return _result;
            }
            
            public void EndDeleteComments(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("DeleteComments", _args, result);
            }
            
            public System.IAsyncResult BeginReportError(string errorText, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = errorText;
                System.IAsyncResult _result = base.BeginInvoke("ReportError", _args, callback, asyncState);
                return _result;
            }
            
            public void EndReportError(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("ReportError", _args, result);
            }
            
            public System.IAsyncResult BeginGetReviewers(long reviewId, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = reviewId;
                System.IAsyncResult _result = base.BeginInvoke("GetReviewers", _args, callback, asyncState);
                return _result;
            }
            
            public System.Collections.Generic.List<ReviewerInfo> EndGetReviewers(System.IAsyncResult result) {
                object[] _args = new object[0];
                System.Collections.Generic.List<ReviewerInfo> _result = ((System.Collections.Generic.List<ReviewerInfo>)(base.EndInvoke("GetReviewers", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginClearOnlineStatus(long reviewId, bool isComplete, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = reviewId;
                _args[1] = isComplete;
                System.IAsyncResult _result = base.BeginInvoke("ClearOnlineStatus", _args, callback, asyncState);
                return _result;
            }
            
            public void EndClearOnlineStatus(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("ClearOnlineStatus", _args, result);
            }
            
            public System.IAsyncResult BeginGetReviewersStatus(long reviewId, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = reviewId;
                System.IAsyncResult _result = base.BeginInvoke("GetReviewersStatus", _args, callback, asyncState);
                return _result;
            }
            
            public System.Collections.Generic.List<ReviewerStatus> EndGetReviewersStatus(System.IAsyncResult result) {
                object[] _args = new object[0];
                System.Collections.Generic.List<ReviewerStatus> _result = ((System.Collections.Generic.List<ReviewerStatus>)(base.EndInvoke("GetReviewersStatus", _args, result)));
                return _result;
            }
        }
    }
}
