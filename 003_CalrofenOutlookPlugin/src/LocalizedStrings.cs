/*
 * Supplies the add-in's user-facing texts by key from the
 * Calrofen.OutlookPlugin.Localization.Strings resources embedded in this assembly, through one
 * ResourceManager and a long run of read-only properties that each fetch one key. Plain texts go
 * through GetLocalizationKey, which uses ResourceCulture when it is set and otherwise lets the
 * ResourceManager use the thread's UI culture. Texts that carry brand wording go through
 * FormatBrandedKey, which hands the looked-up text and the IBranding object to
 * HaackFormatter.HaackFormat. The _Format methods then run string.Format over that branded text
 * with the caller's arguments. PreloadCulture switches the calling thread's cultures and loads one
 * resource set ahead of use, and this class stores no looked-up text, so each property read does a
 * fresh lookup.
 */
using NLog;
using Calrofen.OutlookPlugin.Helpers;
using System;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Calrofen.OutlookPlugin
{
    /// <summary>
    /// Manages localization.
    /// </summary>
    public class LocalizedStrings
    {
        /// <summary>
        /// Brand data handed to HaackFormatter.HaackFormat on every branded lookup
        /// (FormatBrandedKey and GetBrandedLocalizationKey). It is set once in the constructor and
        /// never replaced, so all branded texts from one instance use the same branding. No null
        /// check is made here; what a null branding does is up to HaackFormat.
        /// </summary>
        private readonly IBranding branding;
        /// <summary>
        /// Source of every string this class returns. It is readonly, so code that wants different
        /// resources must supply them through the internal constructor rather than swap them on an
        /// existing instance.
        /// </summary>
        private readonly System.Resources.ResourceManager resourceManager;

        /// <summary>
        /// Default entry point: builds the resource manager over the assembly's embedded Strings
        /// resources and chains to the internal constructor, so both construction paths end in the
        /// same two field assignments.
        /// </summary>
        public LocalizedStrings(IBranding branding)
            : this(branding, CreateResourceManager())
        {
        }

        /// <summary>
        /// Takes an existing ResourceManager, so code inside the assembly can substitute its own
        /// resource source. ResourceCulture starts out null after either constructor, meaning
        /// lookups follow the thread's UI culture until it is assigned.
        /// </summary>
        internal LocalizedStrings(IBranding branding, System.Resources.ResourceManager resourceManager)
        {
            this.branding = branding;
            this.resourceManager = resourceManager;
        }

        /// <summary>
        /// Exposes to in-assembly code the same branding instance that the branded lookups use;
        /// there is no setter.
        /// </summary>
        internal IBranding Branding
        {
            get
            {
                return branding;
            }
        }

        /// <summary>
        /// Gives in-assembly code direct access to the underlying manager, for example to read keys
        /// that have no property here. Calls made straight on it ignore ResourceCulture unless the
        /// caller passes a culture itself.
        /// </summary>
        internal System.Resources.ResourceManager ResourceManager
        {
            get
            {
                return resourceManager;
            }
        }

        /// <summary>
        /// Culture used by the one-argument GetLocalizationKey, and so by every property and
        /// _Format method below. Null, the initial value, lets ResourceManager.GetString fall back
        /// to the current thread's CurrentUICulture; setting it pins those texts to one culture
        /// whatever thread reads them. Because the getters read it on each access, a change applies
        /// from the next read onward.
        /// </summary>
        internal System.Globalization.CultureInfo ResourceCulture { get; set; }

        /// <summary>
        /// The base name must match the namespace-qualified name of the embedded resources.
        /// ResourceManager finds satellite resources for other cultures by the same base name and
        /// falls back to the neutral resources when a culture has none.
        /// </summary>
        private static System.Resources.ResourceManager CreateResourceManager()
        {
            // typeof(LocalizedStrings).Assembly ties the lookup to the assembly holding this
            // class, so the neutral resources must be compiled into that assembly and not into a
            // caller's.
            return new System.Resources.ResourceManager("Calrofen.OutlookPlugin.Localization.Strings", typeof(LocalizedStrings).Assembly);
        }

        /// <summary>
        /// Main lookup behind the properties: forwards to the two-argument overload with
        /// ResourceCulture. Example: with ResourceCulture null and a thread UI culture of de-AT,
        /// the ResourceManager tries de-AT, then de, then the neutral resources for the key.
        /// </summary>
        internal string GetLocalizationKey(string localizationKey)
        {
            return GetLocalizationKey(localizationKey, ResourceCulture);
        }

        /// <summary>
        /// Returns the raw resource text for the given culture, without branding.
        /// ResourceManager.GetString returns null when the key exists nowhere along the fallback
        /// chain, so a misspelt key yields null rather than an exception; a null culture means the
        /// thread's CurrentUICulture.
        /// </summary>
        internal string GetLocalizationKey(string localizationKey, CultureInfo cultureInfo)
        {
            return ResourceManager.GetString(localizationKey, cultureInfo);
        }

        /// <summary>
        /// Culture-explicit counterpart of FormatBrandedKey: it looks the key up in the given
        /// culture and then applies the branding. It leaves ResourceCulture and the thread cultures
        /// untouched, so one text can be produced in a culture other than the one the properties
        /// use.
        /// </summary>
        internal string GetBrandedLocalizationKey(string localizationKey, System.Globalization.CultureInfo cultureInfo)
        {
            // Lookup happens first and branding second. If the key is not found, HaackFormat
            // receives null, and its handling of that decides the result.
            return HaackFormatter.HaackFormat(GetLocalizationKey(localizationKey, cultureInfo), branding);
        }

        /// <summary>
        /// Branded lookup in ResourceCulture, or in the thread UI culture when that is null. It
        /// fetches the raw text, passes it with the branding object to HaackFormatter.HaackFormat
        /// and returns what that yields. Properties whose resource text needs branding call this
        /// instead of GetLocalizationKey; the plain lookup would return the text as stored, before
        /// HaackFormat processes it.
        /// </summary>
        internal string FormatBrandedKey(string localizationKey)
        {
            return HaackFormatter.HaackFormat(GetLocalizationKey(localizationKey), branding);
        }

        /// <summary>
        /// Switches the calling thread to the named culture and loads that culture's resource set
        /// before any property is read. The name must be one CultureInfo.GetCultureInfo accepts,
        /// such as "fr-FR"; an unknown name throws CultureNotFoundException before any thread state
        /// changes.
        /// </summary>
        internal void PreloadCulture(string cultureName)
        {
            // Preload localization strings.
            // Set threads culture first, thus localization looks properly for user language. 
            CultureInfo currentCulture = CultureInfo.GetCultureInfo(cultureName);
            // CurrentCulture governs number and date formatting, including how string.Format
            // renders the arguments in the _Format methods. Only this thread is affected; other
            // threads keep their own cultures.
            System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
            // CurrentUICulture is what GetString falls back to while ResourceCulture is null. So
            // after PreloadCulture("fr-FR"), property reads on this thread return the French
            // texts, unless ResourceCulture has been set to something else; this method does not
            // assign ResourceCulture.
            System.Threading.Thread.CurrentThread.CurrentUICulture = currentCulture;
            // With createIfNotExists true, GetResourceSet loads the culture's set, and the
            // ResourceManager keeps it for later lookups. With tryParents true, it falls back
            // through parent cultures to the neutral set when the exact culture has no satellite.
            // Reading FileInformationView_NoFileSelected gives the trace line a sample value that
            // shows which language was loaded.
            string sampleValue = ResourceManager.GetResourceSet(currentCulture, true, true).GetString("FileInformationView_NoFileSelected");
            // Logged at Trace level, so the line is written only when the NLog configuration
            // enables Trace for this class. The logger is fetched again on each call.
            LogManager.GetCurrentClassLogger().Trace("PreloadCulture " + cultureName + ": " + sampleValue);
        }

        /// <summary>
        /// AttachFileView texts. Every property from here to the end is read-only and recomputed on
        /// each get, so reading one repeatedly repeats the lookup. Each key literal equals the
        /// property name and must match the resource entry exactly, since a mismatched key returns
        /// null.
        /// </summary>
        internal string AttachFileView_Title { get { return GetLocalizationKey("AttachFileView_Title"); } }
        /// <summary>
        /// The description takes the branded path, while the title and error beside it are plain
        /// lookups.
        /// </summary>
        internal string AttachFileView_Description { get { return FormatBrandedKey("AttachFileView_Description"); } }
        internal string AttachFileView_Error_MailSizeExceeded { get { return GetLocalizationKey("AttachFileView_Error_MailSizeExceeded"); } }

        /// <summary>
        /// Shared button and status texts for the views. In this block, only the AttachTeamLink
        /// tooltip and the FailedToShowWindow and UnknownError descriptions are branded; the rest
        /// are plain lookups.
        /// </summary>
        internal string BaseView_CancelButton_Label { get { return GetLocalizationKey("BaseView_CancelButton_Label"); } }
        internal string BaseView_Button_Yes_Content { get { return GetLocalizationKey("BaseView_Button_Yes_Content"); } }
        internal string BaseView_Button_No_Content { get { return GetLocalizationKey("BaseView_Button_No_Content"); } }
        internal string BaseView_Button_Ok_Content { get { return GetLocalizationKey("BaseView_Button_Ok_Content"); } }
        internal string BaseView_Button_CloseWindow_Content { get { return GetLocalizationKey("BaseView_Button_CloseWindow_Content"); } }
        internal string BaseView_Button_SaveWindow_Content { get { return GetLocalizationKey("BaseView_Button_SaveWindow_Content"); } }
        internal string BaseView_Button_AddFolderMessage_Content { get { return GetLocalizationKey("BaseView_Button_AddFolderMessage_Content"); } }
        internal string BaseView_Button_RefreshProjects_Content { get { return GetLocalizationKey("BaseView_Button_RefreshProjects_Content"); } }
        internal string BaseView_Button_AttachPublicLink_Content { get { return GetLocalizationKey("BaseView_Button_AttachPublicLink_Content"); } }
        internal string BaseView_Button_AttachPublicLink_Tooltip { get { return GetLocalizationKey("BaseView_Button_AttachPublicLink_Tooltip"); } }
        internal string BaseView_Button_AttachTeamLink_Content { get { return GetLocalizationKey("BaseView_Button_AttachTeamLink_Content"); } }
        /// <summary>
        /// Branded: this tooltip passes through HaackFormat, unlike its Content partner just above.
        /// </summary>
        internal string BaseView_Button_AttachTeamLink_Tooltip { get { return FormatBrandedKey("BaseView_Button_AttachTeamLink_Tooltip"); } }
        internal string BaseView_Button_CreatePublicLink_Content { get { return GetLocalizationKey("BaseView_Button_CreatePublicLink_Content"); } }
        internal string BaseView_Button_CreatePublicLink_Tooltip { get { return GetLocalizationKey("BaseView_Button_CreatePublicLink_Tooltip"); } }
        internal string BaseView_Button_EditPublicLink_Content { get { return GetLocalizationKey("BaseView_Button_EditPublicLink_Content"); } }
        internal string BaseView_Button_EditPublicLink_Tooltip { get { return GetLocalizationKey("BaseView_Button_EditPublicLink_Tooltip"); } }
        internal string BaseView_Button_UploadAndAttachLink_Content { get { return GetLocalizationKey("BaseView_Button_UploadAndAttachLink_Content"); } }
        internal string BaseView_Button_AttachFile_Content { get { return GetLocalizationKey("BaseView_Button_AttachFile_Content"); } }
        internal string BaseView_Button_AttachFile_Tooltip { get { return GetLocalizationKey("BaseView_Button_AttachFile_Tooltip"); } }
        internal string BaseView_PleaseWait { get { return GetLocalizationKey("BaseView_PleaseWait"); } }
        internal string BaseView_AttachLink_Title { get { return GetLocalizationKey("BaseView_AttachLink_Title"); } }
        internal string BaseView_LoadingProjects_Content { get { return GetLocalizationKey("BaseView_LoadingProjects_Content"); } }
        /// <summary>
        /// Returns the branded template with its string.Format placeholders still unfilled. Callers
        /// with values to insert use the _Format method that follows, which reads the same key.
        /// </summary>
        internal string BaseView_Error_FailedToShowWindow_Description { get { return FormatBrandedKey("BaseView_Error_FailedToShowWindow_Description"); } }

        /// <summary>
        /// Brands first, then fills numbered placeholders: the text from FormatBrandedKey becomes
        /// the string.Format pattern, and args fill {0}, {1} and so on. Example: if the branded
        /// text were "Could not open {0}.", calling this with "Settings" returns "Could not open
        /// Settings.". An index with no matching argument, or a stray brace in the text, makes
        /// string.Format throw FormatException.
        /// </summary>
        internal string BaseView_Error_FailedToShowWindow_Description_Format(params object[] args)
        {
            return string.Format(FormatBrandedKey("BaseView_Error_FailedToShowWindow_Description"), args);
        }

        /// <summary>
        /// Same property-plus-_Format pairing as above: this getter gives the branded text without
        /// formatting.
        /// </summary>
        internal string BaseView_UnknownError_Description { get { return FormatBrandedKey("BaseView_UnknownError_Description"); } }

        /// <summary>
        /// Same flow as BaseView_Error_FailedToShowWindow_Description_Format, on the UnknownError
        /// key. Arguments beyond the placeholders present in the text are ignored by string.Format.
        /// </summary>
        internal string BaseView_UnknownError_Description_Format(params object[] args)
        {
            return string.Format(FormatBrandedKey("BaseView_UnknownError_Description"), args);
        }

        /// <summary>
        /// Plain lookups for default error texts. None is branded or formatted here, so any braces
        /// in them reach the caller as literal text.
        /// </summary>
        internal string BaseView_NoActiveProject_Content { get { return GetLocalizationKey("BaseView_NoActiveProject_Content"); } }
        internal string BaseView_DefaultError_Description { get { return GetLocalizationKey("BaseView_DefaultError_Description"); } }
        internal string BaseView_DefaultError_MailSizeExceeded_Title { get { return GetLocalizationKey("BaseView_DefaultError_MailSizeExceeded_Title"); } }
        internal string BaseView_DefaultError_MailSizeExceeded_Description { get { return GetLocalizationKey("BaseView_DefaultError_MailSizeExceeded_Description"); } }

        /// <summary>
        /// Labels for the file information panel, all plain lookups.
        /// </summary>
        internal string FileInformationView_Header { get { return GetLocalizationKey("FileInformationView_Header"); } }
        /// <summary>
        /// PreloadCulture also reads this key as its sample. If the entry is removed, the trace
        /// line there shows an empty value, because concatenating a null string adds nothing.
        /// </summary>
        internal string FileInformationView_NoFileSelected { get { return GetLocalizationKey("FileInformationView_NoFileSelected"); } }
        internal string FileInformationView_FileSize_Text { get { return GetLocalizationKey("FileInformationView_FileSize_Text"); } }
        internal string FileInformationView_Modified_Text { get { return GetLocalizationKey("FileInformationView_Modified_Text"); } }
        internal string FileInformationView_Created_Text { get { return GetLocalizationKey("FileInformationView_Created_Text"); } }
        internal string FileInformationView_ChangedBy_Text { get { return GetLocalizationKey("FileInformationView_ChangedBy_Text"); } }
        internal string FileInformationView_Link_Text { get { return GetLocalizationKey("FileInformationView_Link_Text"); } }
        internal string FileInformationView_Status_Text { get { return GetLocalizationKey("FileInformationView_Status_Text"); } }
        internal string FileInformationView_ContextMenu_Copy { get { return GetLocalizationKey("FileInformationView_ContextMenu_Copy"); } }
        internal string FileInformationView_Status_PublicLink_Text { get { return GetLocalizationKey("FileInformationView_Status_PublicLink_Text"); } }
        internal string FileInformationView_Status_TeamLink_Text { get { return GetLocalizationKey("FileInformationView_Status_TeamLink_Text"); } }
        internal string FileInformationView_ChangedBy_MissingUserInfo_Text { get { return GetLocalizationKey("FileInformationView_ChangedBy_MissingUserInfo_Text"); } }
        internal string FileInformationView_Link_CopyIcon_Tooltip { get { return GetLocalizationKey("FileInformationView_Link_CopyIcon_Tooltip"); } }

        /// <summary>
        /// Linked-teams view texts, all plain lookups in ResourceCulture or the thread UI culture.
        /// </summary>
        internal string LinkedTeamsView_Button_Login_Content { get { return GetLocalizationKey("LinkedTeamsView_Button_Login_Content"); } }
        internal string LinkedTeamsView_Title { get { return GetLocalizationKey("LinkedTeamsView_Title"); } }
        internal string LinkedTeamsView_Description { get { return GetLocalizationKey("LinkedTeamsView_Description"); } }
        internal string LinkedTeamsView_Label_LinkedTeams_Content { get { return GetLocalizationKey("LinkedTeamsView_Label_LinkedTeams_Content"); } }
        internal string LinkedTeamsView_Label_PasswordReason_Content { get { return GetLocalizationKey("LinkedTeamsView_Label_PasswordReason_Content"); } }

        /// <summary>
        /// Login view: the title and description are branded, and the field labels and buttons are
        /// not.
        /// </summary>
        internal string LoginView_Title { get { return FormatBrandedKey("LoginView_Title"); } }
        internal string LoginView_Description { get { return FormatBrandedKey("LoginView_Description"); } }
        internal string LoginView_Button_Login_Content { get { return GetLocalizationKey("LoginView_Button_Login_Content"); } }
        internal string LoginView_Label_Email_Content { get { return GetLocalizationKey("LoginView_Label_Email_Content"); } }
        internal string LoginView_Label_Password_Content { get { return GetLocalizationKey("LoginView_Label_Password_Content"); } }
        internal string LoginView_CheckBox_RememberPassword_Content { get { return GetLocalizationKey("LoginView_CheckBox_RememberPassword_Content"); } }
        /// <summary>
        /// Error texts keyed per login error code, with suffixes in the codes' own casing, such as
        /// incorrectCredentials and twoFaCodeRequired. ResourceManager matches keys
        /// case-sensitively unless IgnoreCase is set, which this class does not do, so the spelling
        /// must match the resource entry exactly.
        /// </summary>
        internal string LoginView_Error_LoginErrorCode_incorrectCredentials { get { return GetLocalizationKey("LoginView_Error_LoginErrorCode_incorrectCredentials"); } }
        internal string LoginView_Error_LoginErrorCode_twoFaCodeRequired { get { return GetLocalizationKey("LoginView_Error_LoginErrorCode_twoFaCodeRequired"); } }
        internal string LoginView_Error_LoginErrorCode_twoFaCodeExpired { get { return GetLocalizationKey("LoginView_Error_LoginErrorCode_twoFaCodeExpired"); } }
        internal string LoginView_Error_LoginErrorCode_twoFaCodeInvalid { get { return GetLocalizationKey("LoginView_Error_LoginErrorCode_twoFaCodeInvalid"); } }
        internal string LoginView_Error_LoginErrorCode_twoFaSetupRequired { get { return GetLocalizationKey("LoginView_Error_LoginErrorCode_twoFaSetupRequired"); } }
        internal string LoginView_Error_LoginErrorCode_LinkedAccounts { get { return GetLocalizationKey("LoginView_Error_LoginErrorCode_LinkedAccounts"); } }
        /// <summary>
        /// The generic login failure text is branded and also has a _Format variant just below for
        /// inserting details.
        /// </summary>
        internal string LoginView_Error_LoginFailedGeneric { get { return FormatBrandedKey("LoginView_Error_LoginFailedGeneric"); } }

        /// <summary>
        /// Same brand-then-format order as the other _Format methods. Because branding runs first,
        /// any text HaackFormat puts in becomes part of the pattern, so braces in it are read by
        /// string.Format as format items.
        /// </summary>
        internal string LoginView_Error_LoginFailedGeneric_Format(params object[] args)
        {
            return string.Format(FormatBrandedKey("LoginView_Error_LoginFailedGeneric"), args);
        }

        /// <summary>
        /// The timeout text is branded; the login error texts from here to the end of this block
        /// are plain.
        /// </summary>
        internal string LoginView_Error_LoginTimeout { get { return FormatBrandedKey("LoginView_Error_LoginTimeout"); } }
        internal string LoginView_Error_AutoLoginFailed { get { return GetLocalizationKey("LoginView_Error_AutoLoginFailed"); } }
        internal string LoginView_Error_LoginCancelled { get { return GetLocalizationKey("LoginView_Error_LoginCancelled"); } }
        /// <summary>
        /// Account and device state messages. Several keep lowercase-first suffixes as written,
        /// such as deviceNotApproved and accountExpired, so their keys must match that spelling.
        /// </summary>
        internal string LoginView_Error_LoginErrorCode_DefaultAccountIssue { get { return GetLocalizationKey("LoginView_Error_LoginErrorCode_DefaultAccountIssue"); } }
        internal string LoginView_Error_LoginErrorCode_deviceNotApproved { get { return GetLocalizationKey("LoginView_Error_LoginErrorCode_deviceNotApproved"); } }
        internal string LoginView_Error_LoginErrorCode_AccountIsInvalid { get { return GetLocalizationKey("LoginView_Error_LoginErrorCode_AccountIsInvalid"); } }
        internal string LoginView_Error_LoginErrorCode_PasswordIsLocked { get { return GetLocalizationKey("LoginView_Error_LoginErrorCode_PasswordIsLocked"); } }
        internal string LoginView_Error_LoginErrorCode_ChooseUserAccountIsInvalid { get { return GetLocalizationKey("LoginView_Error_LoginErrorCode_ChooseUserAccountIsInvalid"); } }
        internal string LoginView_Error_LoginErrorCode_accountExpired { get { return GetLocalizationKey("LoginView_Error_LoginErrorCode_accountExpired"); } }
        internal string LoginView_Error_LoginErrorCode_accountIsDeactivated { get { return GetLocalizationKey("LoginView_Error_LoginErrorCode_accountIsDeactivated"); } }
        internal string LoginView_Error_LoginErrorCode_accountIsDisabled { get { return GetLocalizationKey("LoginView_Error_LoginErrorCode_accountIsDisabled"); } }
        internal string LoginView_Error_LoginErrorCode_accountIsDeleted { get { return GetLocalizationKey("LoginView_Error_LoginErrorCode_accountIsDeleted"); } }
        internal string LoginView_Error_LoginErrorCode_deviceIsDeleted { get { return GetLocalizationKey("LoginView_Error_LoginErrorCode_deviceIsDeleted"); } }
        internal string LoginView_Error_LoginErrorCode_deviceIsDisabled { get { return GetLocalizationKey("LoginView_Error_LoginErrorCode_deviceIsDisabled"); } }

        /// <summary>
        /// Token request view: only the SMS description is branded and has a _Format variant; the
        /// generic and TOTP descriptions are plain.
        /// </summary>
        internal string LoginRequestTokenView_Title { get { return GetLocalizationKey("LoginRequestTokenView_Title"); } }
        internal string LoginRequestTokenView_Description { get { return GetLocalizationKey("LoginRequestTokenView_Description"); } }
        internal string LoginRequestTokenView_Description_TOTP { get { return GetLocalizationKey("LoginRequestTokenView_Description_TOTP"); } }
        internal string LoginRequestTokenView_Description_SMS { get { return FormatBrandedKey("LoginRequestTokenView_Description_SMS"); } }

        /// <summary>
        /// Fills the SMS description's numbered placeholders after branding. Arguments go in the
        /// order the numbers in the resource text refer to; a translation may place {0} and {1}
        /// anywhere in the sentence.
        /// </summary>
        internal string LoginRequestTokenView_Description_SMS_Format(params object[] args)
        {
            return string.Format(FormatBrandedKey("LoginRequestTokenView_Description_SMS"), args);
        }

        internal string LoginRequestTokenView_Label_Token_Content { get { return GetLocalizationKey("LoginRequestTokenView_Label_Token_Content"); } }
        internal string LoginRequestTokenView_Button_Login_Content { get { return GetLocalizationKey("LoginRequestTokenView_Button_Login_Content"); } }

        /// <summary>
        /// Ribbon button labels: the attach-file label is branded, and the settings and upload
        /// labels are plain.
        /// </summary>
        internal string OutlookRibbon_btnAttachFile_Label { get { return FormatBrandedKey("OutlookRibbon_btnAttachFile_Label"); } }
        internal string OutlookRibbon_btnShowSettings_Label { get { return GetLocalizationKey("OutlookRibbon_btnShowSettings_Label"); } }
        internal string OutlookRibbon_btnUploadFiles_Label { get { return GetLocalizationKey("OutlookRibbon_btnUploadFiles_Label"); } }

        /// <summary>
        /// Public-link settings texts, all plain lookups. Title_Part1 and Title_Part2 are separate
        /// keys, so a caller that shows them together joins them itself; this class adds no
        /// separator.
        /// </summary>
        internal string PublicLinkSettingsView_Create_Title { get { return GetLocalizationKey("PublicLinkSettingsView_Create_Title"); } }
        internal string PublicLinkSettingsView_Edit_Title { get { return GetLocalizationKey("PublicLinkSettingsView_Edit_Title"); } }
        internal string PublicLinkSettingsView_Title_Part1 { get { return GetLocalizationKey("PublicLinkSettingsView_Title_Part1"); } }
        internal string PublicLinkSettingsView_Title_Part2 { get { return GetLocalizationKey("PublicLinkSettingsView_Title_Part2"); } }
        internal string PublicLinkSettingsView_IsStandardLink_ItemTitle { get { return GetLocalizationKey("PublicLinkSettingsView_IsStandardLink_ItemTitle"); } }
        internal string PublicLinkSettingsView_IsStandardLink_ItemDescription { get { return GetLocalizationKey("PublicLinkSettingsView_IsStandardLink_ItemDescription"); } }
        internal string PublicLinkSettingsView_IsDirectLink_ItemTitle { get { return GetLocalizationKey("PublicLinkSettingsView_IsDirectLink_ItemTitle"); } }
        internal string PublicLinkSettingsView_IsDirectLink_ItemDescription { get { return GetLocalizationKey("PublicLinkSettingsView_IsDirectLink_ItemDescription"); } }
        internal string PublicLinkSettingsView_AdvancedSettings_Header { get { return GetLocalizationKey("PublicLinkSettingsView_AdvancedSettings_Header"); } }
        internal string PublicLinkSettingsView_IsDownloadEnabled_ItemTitle { get { return GetLocalizationKey("PublicLinkSettingsView_IsDownloadEnabled_ItemTitle"); } }
        internal string PublicLinkSettingsView_DownloadModeOriginal_ItemTitle { get { return GetLocalizationKey("PublicLinkSettingsView_DownloadModeOriginal_ItemTitle"); } }
        internal string PublicLinkSettingsView_DownloadModeOriginal_ItemDescription { get { return GetLocalizationKey("PublicLinkSettingsView_DownloadModeOriginal_ItemDescription"); } }
        internal string PublicLinkSettingsView_DownloadModePdf_ItemTitle { get { return GetLocalizationKey("PublicLinkSettingsView_DownloadModePdf_ItemTitle"); } }
        internal string PublicLinkSettingsView_DownloadModePdf_ItemDescription { get { return GetLocalizationKey("PublicLinkSettingsView_DownloadModePdf_ItemDescription"); } }
        internal string PublicLinkSettingsView_IsUploadEnabled_ItemTitle { get { return GetLocalizationKey("PublicLinkSettingsView_IsUploadEnabled_ItemTitle"); } }
        internal string PublicLinkSettingsView_IsUploadEnabled_ItemDescription { get { return GetLocalizationKey("PublicLinkSettingsView_IsUploadEnabled_ItemDescription"); } }
        internal string PublicLinkSettingsView_IsPasswordProtectedAllowed_Content { get { return GetLocalizationKey("PublicLinkSettingsView_IsPasswordProtectedAllowed_Content"); } }
        internal string PublicLinkSettingsView_IsAutoExpireDateAllowed_Content { get { return GetLocalizationKey("PublicLinkSettingsView_IsAutoExpireDateAllowed_Content"); } }
        internal string PublicLinkSettingsView_SelectDuration_Content { get { return GetLocalizationKey("PublicLinkSettingsView_SelectDuration_Content"); } }
        internal string PublicLinkSettingsView_SelectExpirationDate_Content { get { return GetLocalizationKey("PublicLinkSettingsView_SelectExpirationDate_Content"); } }
        internal string PublicLinkSettingsView_CustomDurationDateTime_Watermark { get { return GetLocalizationKey("PublicLinkSettingsView_CustomDurationDateTime_Watermark"); } }
        internal string PublicLinkSettingsView_IsAutoExpireAccessCountAllowed_Content { get { return GetLocalizationKey("PublicLinkSettingsView_IsAutoExpireAccessCountAllowed_Content"); } }
        /// <summary>
        /// Duration choices for link expiry, returned only as display text; no time span or date is
        /// attached to them here.
        /// </summary>
        internal string PublicLinkSettingsView_Duration_1Day { get { return GetLocalizationKey("PublicLinkSettingsView_Duration_1Day"); } }
        internal string PublicLinkSettingsView_Duration_1Week { get { return GetLocalizationKey("PublicLinkSettingsView_Duration_1Week"); } }
        internal string PublicLinkSettingsView_Duration_1Month { get { return GetLocalizationKey("PublicLinkSettingsView_Duration_1Month"); } }
        internal string PublicLinkSettingsView_Duration_2Months { get { return GetLocalizationKey("PublicLinkSettingsView_Duration_2Months"); } }
        internal string PublicLinkSettingsView_Duration_6Months { get { return GetLocalizationKey("PublicLinkSettingsView_Duration_6Months"); } }
        internal string PublicLinkSettingsView_Duration_1Year { get { return GetLocalizationKey("PublicLinkSettingsView_Duration_1Year"); } }
        internal string PublicLinkSettingsView_Duration_CustomDate { get { return GetLocalizationKey("PublicLinkSettingsView_Duration_CustomDate"); } }

        /// <summary>
        /// Progress and done texts for enabling and modifying a link, plain lookups.
        /// </summary>
        internal string PublicLinkSettingsView_LinkEnable_Progress { get { return GetLocalizationKey("PublicLinkSettingsView_LinkEnable_Progress"); } }
        internal string PublicLinkSettingsView_LinkEnable_Done { get { return GetLocalizationKey("PublicLinkSettingsView_LinkEnable_Done"); } }

        internal string PublicLinkSettingsView_LinkModify_Progress { get { return GetLocalizationKey("PublicLinkSettingsView_LinkModify_Progress"); } }
        internal string PublicLinkSettingsView_LinkModify_Done { get { return GetLocalizationKey("PublicLinkSettingsView_LinkModify_Done"); } }

        /// <summary>
        /// The error title is plain; its description is branded, with a _Format variant just below.
        /// </summary>
        internal string PublicLinkSettingsView_ErrorMessage_Title { get { return GetLocalizationKey("PublicLinkSettingsView_ErrorMessage_Title"); } }
        internal string PublicLinkSettingsView_ErrorMessage_Description { get { return FormatBrandedKey("PublicLinkSettingsView_ErrorMessage_Description"); } }

        /// <summary>
        /// Inserts arguments into the branded description. Even when called with no arguments it
        /// still runs string.Format, so a text containing {0} throws FormatException instead of
        /// showing the placeholder; the property above returns the text without that step.
        /// </summary>
        internal string PublicLinkSettingsView_ErrorMessage_Description_Format(params object[] args)
        {
            return string.Format(FormatBrandedKey("PublicLinkSettingsView_ErrorMessage_Description"), args);
        }

        internal string PublicLinkSettingsView_Button_CreatePublicLink_Content { get { return GetLocalizationKey("PublicLinkSettingsView_Button_CreatePublicLink_Content"); } }
        internal string PublicLinkSettingsView_Button_EditPublicLink_Content { get { return GetLocalizationKey("PublicLinkSettingsView_Button_EditPublicLink_Content"); } }

        /// <summary>
        /// Upload-done view: three description parts are read separately, and only Part3 is
        /// branded.
        /// </summary>
        internal string UploadFileDoneView_Title { get { return GetLocalizationKey("UploadFileDoneView_Title"); } }
        internal string UploadFileDoneView_Description_Part1 { get { return GetLocalizationKey("UploadFileDoneView_Description_Part1"); } }
        internal string UploadFileDoneView_Description_Part2 { get { return GetLocalizationKey("UploadFileDoneView_Description_Part2"); } }
        internal string UploadFileDoneView_Description_Part3 { get { return FormatBrandedKey("UploadFileDoneView_Description_Part3"); } }

        /// <summary>
        /// Upload destination view texts. Description_Part1 and the Permissions and Unknown errors
        /// are branded, and those two errors also have _Format variants.
        /// </summary>
        internal string UploadFileDestinationView_Title { get { return GetLocalizationKey("UploadFileDestinationView_Title"); } }
        internal string UploadFileDestinationView_Description_Part1 { get { return FormatBrandedKey("UploadFileDestinationView_Description_Part1"); } }
        internal string UploadFileDestinationView_Description_Part2 { get { return GetLocalizationKey("UploadFileDestinationView_Description_Part2"); } }
        internal string UploadFileDestinationView_Button_AddFolder_Content { get { return GetLocalizationKey("UploadFileDestinationView_Button_AddFolder_Content"); } }
        internal string UploadFileDestinationView_Error_NoFileSelected { get { return GetLocalizationKey("UploadFileDestinationView_Error_NoFileSelected"); } }
        internal string UploadFileDestinationView_Error_Permissions { get { return FormatBrandedKey("UploadFileDestinationView_Error_Permissions"); } }

        /// <summary>
        /// Permissions error with arguments filled in after branding; it reads the same key as the
        /// property above.
        /// </summary>
        internal string UploadFileDestinationView_Error_Permissions_Format(params object[] args)
        {
            return string.Format(FormatBrandedKey("UploadFileDestinationView_Error_Permissions"), args);
        }

        internal string UploadFileDestinationView_Error_Unknown { get { return FormatBrandedKey("UploadFileDestinationView_Error_Unknown"); } }

        /// <summary>
        /// Unknown-error counterpart of the method above, with the same order: fetch, brand, then
        /// string.Format with args.
        /// </summary>
        internal string UploadFileDestinationView_Error_Unknown_Format(params object[] args)
        {
            return string.Format(FormatBrandedKey("UploadFileDestinationView_Error_Unknown"), args);
        }

        /// <summary>
        /// Plain folder-exists message. It reads a different key from
        /// CalrofenClientApi_Error_FolderAlreadyExists further down, so the two texts are
        /// translated independently.
        /// </summary>
        internal string UploadFileDestinationView_Error_FolderNameExists { get { return GetLocalizationKey("UploadFileDestinationView_Error_FolderNameExists"); } }

        /// <summary>
        /// Upload progress view: Part3 and the failed-to-open error are branded, and the rest are
        /// plain.
        /// </summary>
        internal string UploadFileProgressView_Title { get { return GetLocalizationKey("UploadFileProgressView_Title"); } }
        internal string UploadFileProgressView_Description_Part1 { get { return GetLocalizationKey("UploadFileProgressView_Description_Part1"); } }
        internal string UploadFileProgressView_Description_Part2 { get { return GetLocalizationKey("UploadFileProgressView_Description_Part2"); } }
        internal string UploadFileProgressView_Description_Part3 { get { return FormatBrandedKey("UploadFileProgressView_Description_Part3"); } }
        internal string UploadFileProgressView_FileUpload_Done { get { return GetLocalizationKey("UploadFileProgressView_FileUpload_Done"); } }
        internal string UploadFileProgressView_FileUpload_Error_FailedToOpenFile { get { return FormatBrandedKey("UploadFileProgressView_FileUpload_Error_FailedToOpenFile"); } }

        /// <summary>
        /// Inserts caller values into the failed-to-open text after branding. For example, with a
        /// branded text of "{0} could not be opened." and the argument "a.docx", the result is
        /// "a.docx could not be opened.".
        /// </summary>
        internal string UploadFileProgressView_FileUpload_Error_FailedToOpenFile_Format(params object[] args)
        {
            return string.Format(FormatBrandedKey("UploadFileProgressView_FileUpload_Error_FailedToOpenFile"), args);
        }

        /// <summary>
        /// The no-response and progress texts are returned as stored; any counter or placeholder in
        /// the progress text is filled by the caller, not here.
        /// </summary>
        internal string UploadFileProgressView_FileUpload_Error_NoResponseFromServer { get { return GetLocalizationKey("UploadFileProgressView_FileUpload_Error_NoResponseFromServer"); } }
        internal string UploadFileProgressView_FileUpload_Progress { get { return GetLocalizationKey("UploadFileProgressView_FileUpload_Progress"); } }

        /// <summary>
        /// Attachment upload progress view, following the same layout as the file upload block:
        /// Part3 and the error description are branded.
        /// </summary>
        internal string UploadAttachmentsProgressView_Title { get { return GetLocalizationKey("UploadAttachmentsProgressView_Title"); } }
        internal string UploadAttachmentsProgressView_Description_Part1 { get { return GetLocalizationKey("UploadAttachmentsProgressView_Description_Part1"); } }
        internal string UploadAttachmentsProgressView_Description_Part2 { get { return GetLocalizationKey("UploadAttachmentsProgressView_Description_Part2"); } }
        internal string UploadAttachmentsProgressView_Description_Part3 { get { return FormatBrandedKey("UploadAttachmentsProgressView_Description_Part3"); } }
        internal string UploadAttachmentsProgressView_FileUpload_Done { get { return GetLocalizationKey("UploadAttachmentsProgressView_FileUpload_Done"); } }
        internal string UploadAttachmentsProgressView_FileUpload_Error_NoResponseFromServer { get { return GetLocalizationKey("UploadAttachmentsProgressView_FileUpload_Error_NoResponseFromServer"); } }
        internal string UploadAttachmentsProgressView_ErrorMessage_Title { get { return GetLocalizationKey("UploadAttachmentsProgressView_ErrorMessage_Title"); } }
        internal string UploadAttachmentsProgressView_ErrorMessage_Description { get { return FormatBrandedKey("UploadAttachmentsProgressView_ErrorMessage_Description"); } }

        /// <summary>
        /// Error description with arguments: string.Format runs on the branded text, which uses the
        /// thread's CurrentCulture for any numbers or dates passed in.
        /// </summary>
        internal string UploadAttachmentsProgressView_ErrorMessage_Description_Format(params object[] args)
        {
            return string.Format(FormatBrandedKey("UploadAttachmentsProgressView_ErrorMessage_Description"), args);
        }
        
        internal string UploadAttachmentsProgressView_FileUpload_Progress { get { return GetLocalizationKey("UploadAttachmentsProgressView_FileUpload_Progress"); } }

        /// <summary>
        /// Download progress view: only the error description is branded and has a _Format variant.
        /// </summary>
        internal string DownloadFileProgressView_Title { get { return GetLocalizationKey("DownloadFileProgressView_Title"); } }
        internal string DownloadFileProgressView_Description_Part1 { get { return GetLocalizationKey("DownloadFileProgressView_Description_Part1"); } }
        internal string DownloadFileProgressView_Description_Part2 { get { return GetLocalizationKey("DownloadFileProgressView_Description_Part2"); } }
        internal string DownloadFileProgressView_ErrorMessage_Title { get { return GetLocalizationKey("DownloadFileProgressView_ErrorMessage_Title"); } }
        internal string DownloadFileProgressView_ErrorMessage_Description { get { return FormatBrandedKey("DownloadFileProgressView_ErrorMessage_Description"); } }

        /// <summary>
        /// Same brand-then-format path as the upload error methods, on the download error key.
        /// </summary>
        internal string DownloadFileProgressView_ErrorMessage_Description_Format(params object[] args)
        {
            return string.Format(FormatBrandedKey("DownloadFileProgressView_ErrorMessage_Description"), args);
        }

        internal string DownloadFileProgressView_FileDownload_Progress { get { return GetLocalizationKey("DownloadFileProgressView_FileDownload_Progress"); } }

        /// <summary>
        /// Settings window title and its invalid-form error texts, plain lookups.
        /// </summary>
        internal string SettingsView_Title { get { return GetLocalizationKey("SettingsView_Title"); } }
        internal string SettingsView_Error_InvalidFormData_Content { get { return GetLocalizationKey("SettingsView_Error_InvalidFormData_Content"); } }
        internal string SettingsView_Error_InvalidFormData_Title { get { return GetLocalizationKey("SettingsView_Error_InvalidFormData_Title"); } }

        /// <summary>
        /// About page texts. The three LoggedIn variants are separate keys, so a caller choosing
        /// between them or combining them does so itself.
        /// </summary>
        internal string SettingsAboutView_Title { get { return GetLocalizationKey("SettingsAboutView_Title"); } }
        internal string SettingsAboutView_Button_Logout_Content { get { return GetLocalizationKey("SettingsAboutView_Button_Logout_Content"); } }
        internal string SettingsAboutView_LoginStatusText_NotLoggedIn { get { return GetLocalizationKey("SettingsAboutView_LoginStatusText_NotLoggedIn"); } }
        internal string SettingsAboutView_LoginStatusText_LoggedIn { get { return GetLocalizationKey("SettingsAboutView_LoginStatusText_LoggedIn"); } }
        internal string SettingsAboutView_LoginStatusText_LoggedIn2 { get { return GetLocalizationKey("SettingsAboutView_LoginStatusText_LoggedIn2"); } }
        internal string SettingsAboutView_LoginStatusText_LoggedIn3 { get { return GetLocalizationKey("SettingsAboutView_LoginStatusText_LoggedIn3"); } }
        internal string SettingsAboutView_ContextMenuItem_CopyLogsToDesktop { get { return GetLocalizationKey("SettingsAboutView_ContextMenuItem_CopyLogsToDesktop"); } }
        internal string SettingsAboutView_ContextMenuItem_CopyDeviceInfoToClipboard { get { return GetLocalizationKey("SettingsAboutView_ContextMenuItem_CopyDeviceInfoToClipboard"); } }

        /// <summary>
        /// Public-link settings page: the automatic-upload choices Disabled, Enabled and Ask are
        /// three separate keys, each read on its own.
        /// </summary>
        internal string SettingsPublicLinkView_Title { get { return GetLocalizationKey("SettingsPublicLinkView_Title"); } }
        internal string SettingsPublicLinkView_AutomaticUploadAttachment_Disabled { get { return GetLocalizationKey("SettingsPublicLinkView_AutomaticUploadAttachment_Disabled"); } }
        internal string SettingsPublicLinkView_AutomaticUploadAttachment_Enabled { get { return GetLocalizationKey("SettingsPublicLinkView_AutomaticUploadAttachment_Enabled"); } }
        internal string SettingsPublicLinkView_AutomaticUploadAttachment_Ask { get { return GetLocalizationKey("SettingsPublicLinkView_AutomaticUploadAttachment_Ask"); } }
        internal string SettingsPublicLinkView_Label_AutomaticUploadOption { get { return GetLocalizationKey("SettingsPublicLinkView_Label_AutomaticUploadOption"); } }
        internal string SettingsPublicLinkView_IsAutoExpireDateAllowed_Content { get { return GetLocalizationKey("SettingsPublicLinkView_IsAutoExpireDateAllowed_Content"); } }

        /// <summary>
        /// Help page titles, descriptions and button labels, plain lookups.
        /// </summary>
        internal string SettingsHelpView_Title { get { return GetLocalizationKey("SettingsHelpView_Title"); } }
        internal string SettingsHelpView_Title_HelpCenter { get { return GetLocalizationKey("SettingsHelpView_Title_HelpCenter"); } }
        internal string SettingsHelpView_Description_HelpCenter { get { return GetLocalizationKey("SettingsHelpView_Description_HelpCenter"); } }
        internal string SettingsHelpView_Button_HelpCenter_Content { get { return GetLocalizationKey("SettingsHelpView_Button_HelpCenter_Content"); } }
        internal string SettingsHelpView_Title_ContactUs { get { return GetLocalizationKey("SettingsHelpView_Title_ContactUs"); } }
        internal string SettingsHelpView_Description_ContactUs_ContactMsp { get { return GetLocalizationKey("SettingsHelpView_Description_ContactUs_ContactMsp"); } }
        internal string SettingsHelpView_Button_ContactUs_Content { get { return GetLocalizationKey("SettingsHelpView_Button_ContactUs_Content"); } }

        /// <summary>
        /// Add-folder dialog texts, including the messages for an empty name and for invalid
        /// characters; no validation logic lives here, only the texts.
        /// </summary>
        internal string AddFolderView_Title { get { return GetLocalizationKey("AddFolderView_Title"); } }
        internal string AddFolderView_Button_CreateNewFolder_Content { get { return GetLocalizationKey("AddFolderView_Button_CreateNewFolder_Content"); } }
        internal string AddFolderView_NewFolderName_Description { get { return GetLocalizationKey("AddFolderView_NewFolderName_Description"); } }
        internal string AddFolderView_NewFolderName_Validation_EmptyField { get { return GetLocalizationKey("AddFolderView_NewFolderName_Validation_EmptyField"); } }
        internal string AddFolderView_NewFolderName_Validation_InvalidCharacters { get { return GetLocalizationKey("AddFolderView_NewFolderName_Validation_InvalidCharacters"); } }

        /// <summary>
        /// Client API error texts. HttpRequestException, HttpResponseError, its ErrorStatusCode
        /// variant and ClientApiError are branded, and each has a _Format method; the connection,
        /// JSON and response errors beside them are plain.
        /// </summary>
        internal string CalrofenClientApi_Error_HttpRequestException { get { return FormatBrandedKey("CalrofenClientApi_Error_HttpRequestException"); } }

        /// <summary>
        /// Fills the request-failure text's placeholders after branding, by the same steps as every
        /// _Format method here.
        /// </summary>
        internal string CalrofenClientApi_Error_HttpRequestException_Format(params object[] args)
        {
            return string.Format(FormatBrandedKey("CalrofenClientApi_Error_HttpRequestException"), args);
        }

        internal string CalrofenClientApi_Error_NoInternetConnection { get { return GetLocalizationKey("CalrofenClientApi_Error_NoInternetConnection"); } }
        internal string CalrofenClientApi_Error_HttpResponseError { get { return FormatBrandedKey("CalrofenClientApi_Error_HttpResponseError"); } }

        /// <summary>
        /// Response-error text with arguments; if the branded text holds fewer placeholders than
        /// args supplies, the extra values are dropped without error.
        /// </summary>
        internal string CalrofenClientApi_Error_HttpResponseError_Format(params object[] args)
        {
            return string.Format(FormatBrandedKey("CalrofenClientApi_Error_HttpResponseError"), args);
        }

        internal string CalrofenClientApi_Error_HttpResponseError_ErrorStatusCode { get { return FormatBrandedKey("CalrofenClientApi_Error_HttpResponseError_ErrorStatusCode"); } }

        /// <summary>
        /// Status-code variant: string.Format calls ToString on each argument, so a numeric status
        /// such as 404 appears as "404" wherever the text places {0}.
        /// </summary>
        internal string CalrofenClientApi_Error_HttpResponseError_ErrorStatusCode_Format(params object[] args)
        {
            return string.Format(FormatBrandedKey("CalrofenClientApi_Error_HttpResponseError_ErrorStatusCode"), args);
        }

        internal string CalrofenClientApi_Error_HttpResponseError_InvalidJsonDocument { get { return GetLocalizationKey("CalrofenClientApi_Error_HttpResponseError_InvalidJsonDocument"); } }
        internal string CalrofenClientApi_Error_HttpResponseError_InvalidJsonObject { get { return GetLocalizationKey("CalrofenClientApi_Error_HttpResponseError_InvalidJsonObject"); } }
        internal string CalrofenClientApi_Error_HttpResponseError_InvalidResponse { get { return GetLocalizationKey("CalrofenClientApi_Error_HttpResponseError_InvalidResponse"); } }
        internal string CalrofenClientApi_Error_ClientApiError { get { return FormatBrandedKey("CalrofenClientApi_Error_ClientApiError"); } }

        /// <summary>
        /// ClientApiError text with arguments, again branded before string.Format sees it.
        /// </summary>
        internal string CalrofenClientApi_Error_ClientApiError_Format(params object[] args)
        {
            return string.Format(FormatBrandedKey("CalrofenClientApi_Error_ClientApiError"), args);
        }

        /// <summary>
        /// One plain text per ErrorResponseCode member, 22 in all, in the enum's declaration order
        /// from computerNotFound to internalServerError. The property names start with a capital
        /// while the enum members start lowercase, so the two cannot be matched by an exact,
        /// case-sensitive name comparison. A new enum member calls for a new key and property in
        /// the same position.
        /// </summary>
        internal string CalrofenClientApi_Error_ComputerNotFound { get { return GetLocalizationKey("CalrofenClientApi_Error_ComputerNotFound"); } }
        internal string CalrofenClientApi_Error_FolderNotFound { get { return GetLocalizationKey("CalrofenClientApi_Error_FolderNotFound"); } }
        internal string CalrofenClientApi_Error_NotFolder { get { return GetLocalizationKey("CalrofenClientApi_Error_NotFolder"); } }
        internal string CalrofenClientApi_Error_NotFile { get { return GetLocalizationKey("CalrofenClientApi_Error_NotFile"); } }
        internal string CalrofenClientApi_Error_FileIsCurrentlyNotAvailable { get { return GetLocalizationKey("CalrofenClientApi_Error_FileIsCurrentlyNotAvailable"); } }
        internal string CalrofenClientApi_Error_IncorrectMimeType { get { return GetLocalizationKey("CalrofenClientApi_Error_IncorrectMimeType"); } }
        internal string CalrofenClientApi_Error_UnsupportedFormat { get { return GetLocalizationKey("CalrofenClientApi_Error_UnsupportedFormat"); } }
        internal string CalrofenClientApi_Error_UnavailableFormat { get { return GetLocalizationKey("CalrofenClientApi_Error_UnavailableFormat"); } }
        internal string CalrofenClientApi_Error_PublicShareNotEnabledForUser { get { return GetLocalizationKey("CalrofenClientApi_Error_PublicShareNotEnabledForUser"); } }
        internal string CalrofenClientApi_Error_FileNotFound { get { return GetLocalizationKey("CalrofenClientApi_Error_FileNotFound"); } }
        internal string CalrofenClientApi_Error_PublicShareAlreadyEnabled { get { return GetLocalizationKey("CalrofenClientApi_Error_PublicShareAlreadyEnabled"); } }
        internal string CalrofenClientApi_Error_CannotModifyPublicShare { get { return GetLocalizationKey("CalrofenClientApi_Error_CannotModifyPublicShare"); } }
        internal string CalrofenClientApi_Error_PublicShareNotEnabled { get { return GetLocalizationKey("CalrofenClientApi_Error_PublicShareNotEnabled"); } }
        internal string CalrofenClientApi_Error_PermissionDenied { get { return GetLocalizationKey("CalrofenClientApi_Error_PermissionDenied"); } }
        internal string CalrofenClientApi_Error_FolderAlreadyExists { get { return GetLocalizationKey("CalrofenClientApi_Error_FolderAlreadyExists"); } }
        internal string CalrofenClientApi_Error_OperationFailed { get { return GetLocalizationKey("CalrofenClientApi_Error_OperationFailed"); } }
        internal string CalrofenClientApi_Error_CannotUploadToFolder { get { return GetLocalizationKey("CalrofenClientApi_Error_CannotUploadToFolder"); } }
        internal string CalrofenClientApi_Error_FileIsLocked { get { return GetLocalizationKey("CalrofenClientApi_Error_FileIsLocked"); } }
        internal string CalrofenClientApi_Error_MissingParameter { get { return GetLocalizationKey("CalrofenClientApi_Error_MissingParameter"); } }
        internal string CalrofenClientApi_Error_UserUnknown { get { return GetLocalizationKey("CalrofenClientApi_Error_UserUnknown"); } }
        internal string CalrofenClientApi_Error_UserStorageExceeded { get { return GetLocalizationKey("CalrofenClientApi_Error_UserStorageExceeded"); } }
        internal string CalrofenClientApi_Error_InternalServerError { get { return GetLocalizationKey("CalrofenClientApi_Error_InternalServerError"); } }
        /// <summary>
        /// Default_Unknown has no ErrorResponseCode member of its own; it is the one text in this
        /// block outside the enum's list.
        /// </summary>
        internal string CalrofenClientApi_Error_Default_Unknown { get { return GetLocalizationKey("CalrofenClientApi_Error_Default_Unknown"); } }

        /// <summary>
        /// Checkbox dialog texts, mostly in singular and _Plural pairs. This class does not choose
        /// between them, so the caller picks the key by item count.
        /// </summary>
        internal string CheckBoxDialogView_Title { get { return GetLocalizationKey("CheckBoxDialogView_Title"); } }
        internal string CheckBoxDialogView_Description { get { return GetLocalizationKey("CheckBoxDialogView_Description"); } }
        internal string CheckBoxDialogView_Description_Plural { get { return GetLocalizationKey("CheckBoxDialogView_Description_Plural"); } }
        internal string CheckBoxDialogView_CheckBox_DontAskAgain { get { return GetLocalizationKey("CheckBoxDialogView_CheckBox_DontAskAgain"); } }
        internal string CheckBoxDialogView_Button_AttachPublicLink_Content { get { return GetLocalizationKey("CheckBoxDialogView_Button_AttachPublicLink_Content"); } }
        internal string CheckBoxDialogView_Button_AttachPublicLink_Content_Plural { get { return GetLocalizationKey("CheckBoxDialogView_Button_AttachPublicLink_Content_Plural"); } }
        internal string CheckBoxDialogView_Button_AttachPublicLink_Tooltip { get { return GetLocalizationKey("CheckBoxDialogView_Button_AttachPublicLink_Tooltip"); } }
        internal string CheckBoxDialogView_Button_AttachPublicLink_Tooltip_Plural { get { return GetLocalizationKey("CheckBoxDialogView_Button_AttachPublicLink_Tooltip_Plural"); } }
        internal string CheckBoxDialogView_Button_AttachOriginalFile_Content { get { return GetLocalizationKey("CheckBoxDialogView_Button_AttachOriginalFile_Content"); } }
        internal string CheckBoxDialogView_Button_AttachOriginalFile_Content_Plural { get { return GetLocalizationKey("CheckBoxDialogView_Button_AttachOriginalFile_Content_Plural"); } }
        internal string CheckBoxDialogView_Button_AttachOriginalFile_Tooltip { get { return GetLocalizationKey("CheckBoxDialogView_Button_AttachOriginalFile_Tooltip"); } }
        internal string CheckBoxDialogView_Button_AttachOriginalFile_Tooltip_Plural { get { return GetLocalizationKey("CheckBoxDialogView_Button_AttachOriginalFile_Tooltip_Plural"); } }
        internal string CheckBoxDialogView_Extender_ConfigurePublicLink_Header { get { return GetLocalizationKey("CheckBoxDialogView_Extender_ConfigurePublicLink_Header"); } }
        internal string CheckBoxDialogView_Extender_ConfigurePublicLink_Header_Plural { get { return GetLocalizationKey("CheckBoxDialogView_Extender_ConfigurePublicLink_Header_Plural"); } }

        /// <summary>
        /// Automatic-upload error view texts, plain lookups.
        /// </summary>
        internal string AutomaticUploadErrorView_CheckBox_DontShowAgain_Content { get { return GetLocalizationKey("AutomaticUploadErrorView_CheckBox_DontShowAgain_Content"); } }
        internal string AutomaticUploadErrorView_MainDescription_Content { get { return GetLocalizationKey("AutomaticUploadErrorView_MainDescription_Content"); } }
        internal string AutomaticUploadErrorView_FooterDescription_Content { get { return GetLocalizationKey("AutomaticUploadErrorView_FooterDescription_Content"); } }

        /// <summary>
        /// Column headers, breadcrumb and filter label for the file list, plain lookups.
        /// </summary>
        internal string FileListView_Header_ProjectNameColumn_Content { get { return GetLocalizationKey("FileListView_Header_ProjectNameColumn_Content"); } }
        internal string FileListView_Header_ProjectOwnerColumn_Content { get { return GetLocalizationKey("FileListView_Header_ProjectOwnerColumn_Content"); } }
        internal string FileListView_Header_SizeColumn_Content { get { return GetLocalizationKey("FileListView_Header_SizeColumn_Content"); } }
        internal string FileListView_Header_DateColumn_Content { get { return GetLocalizationKey("FileListView_Header_DateColumn_Content"); } }
        internal string FileListView_Header_FileNameColumn_Content { get { return GetLocalizationKey("FileListView_Header_FileNameColumn_Content"); } }
        internal string FileListView_Header_FileChangedByColumn_Content { get { return GetLocalizationKey("FileListView_Header_FileChangedByColumn_Content"); } }
        internal string FileListView_BreadCrumb_DefaultProjectFolder_Content { get { return GetLocalizationKey("FileListView_BreadCrumb_DefaultProjectFolder_Content"); } }
        internal string FileListView_Filter_Name_Content { get { return GetLocalizationKey("FileListView_Filter_Name_Content"); } }

        /// <summary>
        /// Upload conflict view: the main description is branded and has a _Format variant, while
        /// the keep-both and overwrite texts are plain.
        /// </summary>
        internal string UploadConflictView_Title { get { return GetLocalizationKey("UploadConflictView_Title"); } }
        internal string UploadConflictView_MainDescription_Content { get { return FormatBrandedKey("UploadConflictView_MainDescription_Content"); } }

        /// <summary>
        /// Conflict description with arguments filled in after branding; as with the others, the
        /// number of args must cover every placeholder index in the text, or FormatException is
        /// thrown.
        /// </summary>
        internal string UploadConflictView_MainDescription_Content_Format(params object[] args)
        {
            return string.Format(FormatBrandedKey("UploadConflictView_MainDescription_Content"), args);
        }

        internal string UploadConflictView_Button_KeepBoth_Content { get { return GetLocalizationKey("UploadConflictView_Button_KeepBoth_Content"); } }
        internal string UploadConflictView_Button_KeepBoth_Tooltip { get { return GetLocalizationKey("UploadConflictView_Button_KeepBoth_Tooltip"); } }
        internal string UploadConflictView_Button_Overwrite_Content { get { return GetLocalizationKey("UploadConflictView_Button_Overwrite_Content"); } }
        internal string UploadConflictView_Button_Overwrite_Tooltip { get { return GetLocalizationKey("UploadConflictView_Button_Overwrite_Tooltip"); } }
        /// <summary>
        /// Public share option view texts, all plain lookups. They include the MB unit label, which
        /// is a separate key from the upload-limit checkbox text, so a caller places the two side
        /// by side itself.
        /// </summary>
        internal string PublicShareOptionView_Label_AutomaticUploadOption { get { return GetLocalizationKey("PublicShareOptionView_Label_AutomaticUploadOption"); } }
        internal string PublicShareOptionView_AutomaticUploadAttachment_Disabled { get { return GetLocalizationKey("PublicShareOptionView_AutomaticUploadAttachment_Disabled"); } }
        internal string PublicShareOptionView_AutomaticUploadAttachment_Enabled { get { return GetLocalizationKey("PublicShareOptionView_AutomaticUploadAttachment_Enabled"); } }
        internal string PublicShareOptionView_AutomaticUploadAttachment_Ask { get { return GetLocalizationKey("PublicShareOptionView_AutomaticUploadAttachment_Ask"); } }
        internal string PublicShareOptionView_ShareOptionMode_GroupBox_Title { get { return GetLocalizationKey("PublicShareOptionView_ShareOptionMode_GroupBox_Title"); } }
        internal string PublicShareOptionView_ShareOptionMode_ViewOnly_File_ItemTitle { get { return GetLocalizationKey("PublicShareOptionView_ShareOptionMode_ViewOnly_File_ItemTitle"); } }
        internal string PublicShareOptionView_ShareOptionMode_ViewOnly_File_ItemDescription { get { return GetLocalizationKey("PublicShareOptionView_ShareOptionMode_ViewOnly_File_ItemDescription"); } }
        internal string PublicShareOptionView_ShareOptionMode_DownloadOnly_File_ItemTitle { get { return GetLocalizationKey("PublicShareOptionView_ShareOptionMode_DownloadOnly_File_ItemTitle"); } }
        internal string PublicShareOptionView_ShareOptionMode_DownloadOnly_File_ItemDescription { get { return GetLocalizationKey("PublicShareOptionView_ShareOptionMode_DownloadOnly_File_ItemDescription"); } }
        internal string PublicShareOptionView_ShareOptionMode_ViewAndDownload_File_ItemTitle { get { return GetLocalizationKey("PublicShareOptionView_ShareOptionMode_ViewAndDownload_File_ItemTitle"); } }
        internal string PublicShareOptionView_ShareOptionMode_ViewAndDownload_File_ItemDescription { get { return GetLocalizationKey("PublicShareOptionView_ShareOptionMode_ViewAndDownload_File_ItemDescription"); } }
        internal string PublicShareOptionView_ShareOptionMode_ViewDownloadEdit_File_ItemTitle { get { return GetLocalizationKey("PublicShareOptionView_ShareOptionMode_ViewDownloadEdit_File_ItemTitle"); } }
        internal string PublicShareOptionView_ShareOptionMode_ViewDownloadEdit_File_ItemDescription { get { return GetLocalizationKey("PublicShareOptionView_ShareOptionMode_ViewDownloadEdit_File_ItemDescription"); } }
        internal string PublicShareOptionView_AdvancedOptions_GroupBox_Title { get { return GetLocalizationKey("PublicShareOptionView_AdvancedOptions_GroupBox_Title"); } }
        internal string PublicShareOptionView_AdvancedOptions_HideBranding_Content { get { return GetLocalizationKey("PublicShareOptionView_AdvancedOptions_HideBranding_Content"); } }
        internal string PublicShareOptionView_AdvancedOptions_IsFileUploadLimitEnabled_Content { get { return GetLocalizationKey("PublicShareOptionView_AdvancedOptions_IsFileUploadLimitEnabled_Content"); } }
        internal string PublicShareOptionView_AdvancedOptions_IsFileUploadLimitEnabled_MB_Content { get { return GetLocalizationKey("PublicShareOptionView_AdvancedOptions_IsFileUploadLimitEnabled_MB_Content"); } }
        internal string PublicShareOptionView_AdvancedOptions_IsPdfDocument_Content { get { return GetLocalizationKey("PublicShareOptionView_AdvancedOptions_IsPdfDocument_Content"); } }
        internal string PublicShareOptionView_SecurityOptions_GroupBox_Title { get { return GetLocalizationKey("PublicShareOptionView_SecurityOptions_GroupBox_Title"); } }
        internal string PublicShareOptionView_SecurityOptions_IsPasswordAllowed_Content { get { return GetLocalizationKey("PublicShareOptionView_SecurityOptions_IsPasswordAllowed_Content"); } }
        internal string PublicShareOptionView_ExpirationOptions_GroupBox_Title { get { return GetLocalizationKey("PublicShareOptionView_ExpirationOptions_GroupBox_Title"); } }
        internal string PublicShareOptionView_IsAutoExpireDateAllowed_Content { get { return GetLocalizationKey("PublicShareOptionView_IsAutoExpireDateAllowed_Content"); } }
        internal string PublicShareOptionView_IsAutoExpireAccessCountAllowed_Content { get { return GetLocalizationKey("PublicShareOptionView_IsAutoExpireAccessCountAllowed_Content"); } }
        internal string PublicShareOptionView_FieldAccessCount_InvalidValue { get { return GetLocalizationKey("PublicShareOptionView_FieldAccessCount_InvalidValue"); } }

        /// <summary>
        /// Window title for the public share option view, read like every text here on each access,
        /// in ResourceCulture or the thread UI culture.
        /// </summary>
        internal string PublicShareOptionView_Title { get { return GetLocalizationKey("PublicShareOptionView_Title"); } }
    }
}
