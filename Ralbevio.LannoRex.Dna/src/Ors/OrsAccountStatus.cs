/*
 * The states OrsService.GetAccountStatusAsync reports for the online review account. The first
 * group is what OrsService sets. The program's dialogs read the same states under other
 * names; those names are kept here as aliases of the state each dialog's flow expects, and a few
 * names the program reads that no part of the service reports get values of their own.
 */
namespace Ralbevio.LannoRex.Dna.Ors
{
	/// <summary>
	/// Status of the online review account for the current licence or trial key.
	/// </summary>
	public enum OrsAccountStatus
	{
		/// <summary>There is no licence or trial key, so the service was not asked.</summary>
		None = 0,
		/// <summary>The key may not use the service (the service answered "InEligible").</summary>
		InEligible,
		/// <summary>The key may use the service but has no account yet ("Eligible").</summary>
		Eligible,
		/// <summary>The account exists and the login succeeded ("Active").</summary>
		Active,
		/// <summary>The account's e-mail address is not validated yet ("PasswordNotValidated").</summary>
		PasswordValidationRequired,
		/// <summary>The login failed, usually a wrong password.</summary>
		LogonFailed,
		/// <summary>The account is validated, not expired, and below its review limit.</summary>
		CanPublish,
		/// <summary>The account is expired or has reached its review limit.</summary>
		PublishLimited,

		// Names read by the program that the service never reports.
		NoPassword,
		CommunicationError,
		AdministrativeOnly,
		AdministrativeSuspension,
		BillingError,
		MustChangePassword,
		Trial,
		Reinstated,

		// Names read by the program for the states above (OrsAccessCheckDialog, SectionEditorPane,
		// DocumentViewerPane, ValidateEmailPage, OrsConfigDialog, OptionsOrsPane).
		ServiceDisabled = None,
		AccountDoesNotExist = None,
		NoUser = None,
		AccountNotFound = None,
		TrialExpired = InEligible,
		ExpiredUser = InEligible,
		SubscriptionNotFound = InEligible,
		LimitedTrialStarted = Eligible,
		NewUser = Eligible,
		SignInPassed = Eligible,
		AccountNotSet = Eligible,
		New = Eligible,
		AccountInHoldingMode = PasswordValidationRequired,
		UnconfirmedUser = PasswordValidationRequired,
		AccountCreated = PasswordValidationRequired,
		PendingActivation = PasswordValidationRequired,
		InvalidPassword = LogonFailed,
		InvalidLogin = LogonFailed,
		TempPassword = LogonFailed,
		GreenLight = CanPublish,
		ActiveUser = CanPublish,
		SubscriptionValid = CanPublish,
		AccountValid = CanPublish,
		CannotPublish = PublishLimited,
		AccountExpired = PublishLimited
	}
}
