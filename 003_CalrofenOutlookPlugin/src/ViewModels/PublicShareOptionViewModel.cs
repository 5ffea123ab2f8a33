/*
 * Holds the settings for public share links and automatic attachment upload. The constructor seeds
 * defaults, LoadSettings overlays values read from OutlookPluginConfiguration, and SaveSettings
 * writes them back as string key/value pairs, with booleans and enums stored as integers. Four
 * flag properties each set ShareOption when turned on. ShareOption and IsEmailValidationEnabled
 * feed derived Can* properties, and the setters that change their inputs raise the notices for
 * them. The link duration is either a preset from a static list or a custom date, and it is turned
 * into milliseconds on save. LoadSettings relies on AutomaticUploadOptions, which the constructor
 * fills before any call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using NLog;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Helpers;
using Calrofen.OutlookPlugin.Integration;
using Calrofen.OutlookPlugin.Models;

namespace Calrofen.OutlookPlugin.ViewModels;

public class PublicShareOptionViewModel : BaseViewModel
{
	/// <summary>
	/// This is the first entry of FeatureOptions, so it becomes each instance's initial selection
	/// through FirstOrDefault.
	/// </summary>
	internal static readonly AutomaticUploadOptionModel AskUploadOption;
	internal static readonly PublicLinkDurationModel OneWeekDuration;
	internal static readonly PublicLinkDurationModel OneMonthDuration;
	/// <summary>
	/// Built from TimeSpan.MinValue and never added to Durations. SelectDurationTime therefore
	/// cannot pick it, and it is selected only by setting CustomDurationDateTime.
	/// </summary>
	internal static readonly PublicLinkDurationModel CustomDuration;
	static readonly Logger Log = LogManager.GetCurrentClassLogger();

	/// <summary>
	/// Static and shared by every instance. Each instance wraps it in its own BindableCollection
	/// for binding. List order sets both display order and SelectDurationTime's search order.
	/// </summary>
	static readonly IList<PublicLinkDurationModel> Durations = new List<PublicLinkDurationModel>();

	static readonly IList<AutomaticUploadOptionModel> FeatureOptions = new List<AutomaticUploadOptionModel>();

	AutomaticUploadOptionModel selectedAutomaticUploadOption;
	IObservableCollection<AutomaticUploadOptionModel> automaticUploadOptions;

	IObservableCollection<PublicLinkDurationModel> durationTime;

	PublicLinkDurationModel selectedDurationTime;

	/// <summary>
	/// These four flags mirror one ShareOption choice. Turning a flag on sets ShareOption, but
	/// turning it off leaves ShareOption as it was.
	/// </summary>
	bool publicShareOptionsViewOnly;
	bool publicShareOptionsDownloadOnly;
	bool publicShareOptionsViewDownload;
	bool publicShareOptionsViewDownloadEdit;

	PublicShareOption shareOption;

	bool hideBranding;
	bool isFileUploadLimitEnabled;
	double? fileUploadLimit;
	bool isPdfDocument;

	bool isAutoUploadSetupEnabled;
	bool isEmailValidationEnabled;
	bool isWatermarkApplied;

	bool isPasswordAllowed;
	string sharePassword;
	string accessCount;
	bool isAutoExpireAccessCountAllowed;
	bool isAutoExpireDateAllowed;
	DateTime? customDurationDateTime;

	/// <summary>
	/// Fills the shared lists once per process, in ascending order: 1 day, 1 week, 1 month, 2
	/// months, 6 months, 1 year.
	/// </summary>
	static PublicShareOptionViewModel()
	{
		OneWeekDuration = PublicLinkDurationModel.FromTimeSpan("PublicLinkSettingsView_Duration_1Week", TimeSpan.FromDays(7));
		OneMonthDuration = PublicLinkDurationModel.FromTimeSpan("PublicLinkSettingsView_Duration_1Month", TimeSpan.FromDays(30));
		CustomDuration = PublicLinkDurationModel.FromTimeSpan("PublicLinkSettingsView_Duration_CustomDate", TimeSpan.MinValue);

		Durations.Add(PublicLinkDurationModel.FromTimeSpan("PublicLinkSettingsView_Duration_1Day", TimeSpan.FromDays(1)));
		Durations.Add(OneWeekDuration);
		Durations.Add(OneMonthDuration);
		Durations.Add(PublicLinkDurationModel.FromTimeSpan("PublicLinkSettingsView_Duration_2Months", TimeSpan.FromDays(60)));
		Durations.Add(PublicLinkDurationModel.FromTimeSpan("PublicLinkSettingsView_Duration_6Months", TimeSpan.FromDays(180)));
		Durations.Add(PublicLinkDurationModel.FromTimeSpan("PublicLinkSettingsView_Duration_1Year", TimeSpan.FromDays(365)));

		AskUploadOption = new AutomaticUploadOptionModel
		{
			DisplayNameLocalizationKey = "PublicShareOptionView_AutomaticUploadAttachment_Ask",
			AutomaticUploadFeature = AutomaticUploadOption.Ask
		};

		FeatureOptions.Add(AskUploadOption);

		FeatureOptions.Add(new AutomaticUploadOptionModel
		{
			DisplayNameLocalizationKey = "PublicShareOptionView_AutomaticUploadAttachment_Disabled",
			AutomaticUploadFeature = AutomaticUploadOption.Disabled
		});

		FeatureOptions.Add(new AutomaticUploadOptionModel
		{
			DisplayNameLocalizationKey = "PublicShareOptionView_AutomaticUploadAttachment_Enabled",
			AutomaticUploadFeature = AutomaticUploadOption.Enabled
		});
	}

	/// <summary>
	/// Config is stored before defaults are applied. InitializeDefaultValues must set a non-null
	/// upload selection, because IsAutomaticUploadOptionControlsVisible dereferences it.
	/// </summary>
	public PublicShareOptionViewModel(IViewModelComposite composite, OutlookPluginConfiguration config) : base(composite)
	{
		Config = config;
		InitializeDefaultValues(composite);
	}

	public IObservableCollection<AutomaticUploadOptionModel> AutomaticUploadOptions
	{
		get => automaticUploadOptions;
		set
		{
			if (ReferenceEquals(value, automaticUploadOptions))
			{
				return;
			}

			automaticUploadOptions = value;
			NotifyOfPropertyChange(() => AutomaticUploadOptions);
		}
	}

	public AutomaticUploadOptionModel SelectedAutomaticUploadOption
	{
		get => selectedAutomaticUploadOption;
		set
		{
			if (ReferenceEquals(value, selectedAutomaticUploadOption))
			{
				return;
			}

			selectedAutomaticUploadOption = value;
			NotifyOfPropertyChange(() => SelectedAutomaticUploadOption);
			// The visibility value derives from the selection, so its notice is raised here too.
			NotifyOfPropertyChange(() => IsAutomaticUploadOptionControlsVisible);
		}
	}

	public IObservableCollection<PublicLinkDurationModel> DurationTime
	{
		get => durationTime;
		set
		{
			if (ReferenceEquals(value, durationTime))
			{
				return;
			}

			durationTime = value;
			NotifyOfPropertyChange(() => DurationTime);
		}
	}

	public PublicLinkDurationModel SelectedDurationTime
	{
		get => selectedDurationTime;
		set
		{
			if (ReferenceEquals(value, selectedDurationTime))
			{
				return;
			}

			selectedDurationTime = value;
			NotifyOfPropertyChange(() => SelectedDurationTime);
		}
	}

	public bool IsAutomaticUploadOptionControlsVisible
	{
		get
		{
			// Dereferences the selection. The constructor sets it to the Ask option, and that
			// option is not Disabled.
			return SelectedAutomaticUploadOption.AutomaticUploadFeature != AutomaticUploadOption.Disabled;
		}
	}

	public bool HideBranding
	{
		get => hideBranding;
		set
		{
			if (value == hideBranding)
			{
				return;
			}

			hideBranding = value;
			NotifyOfPropertyChange(() => HideBranding);
		}
	}

	public bool IsFileUploadLimitEnabled
	{
		get => isFileUploadLimitEnabled;
		set
		{
			if (value == isFileUploadLimitEnabled)
			{
				return;
			}

			isFileUploadLimitEnabled = value;
			NotifyOfPropertyChange(() => IsFileUploadLimitEnabled);

			// Disabling clears the limit, and enabling calls FocusElement with the limit's
			// property name. Because FileUploadLimit only ever sets this flag to true, the two
			// setters cannot loop: setting the limit to 5 while the flag is off stores 5, then
			// turns the flag on, which only focuses.
			if (!isFileUploadLimitEnabled)
			{
				FileUploadLimit = null;
			}
			else
			{
				FocusElement(nameof(FileUploadLimit));
			}
		}
	}

	public double? FileUploadLimit
	{
		get => fileUploadLimit;
		set
		{
			if (value == fileUploadLimit)
			{
				return;
			}

			fileUploadLimit = value;
			NotifyOfPropertyChange(() => FileUploadLimit);

			// Setting a value turns the limit flag on, but clearing it to null leaves the flag as
			// it is.
			if (value.HasValue)
			{
				IsFileUploadLimitEnabled = true;
			}
		}
	}

	public bool IsPdfDocument
	{
		get => isPdfDocument;
		set
		{
			if (value == isPdfDocument)
			{
				return;
			}

			isPdfDocument = value;
			NotifyOfPropertyChange(() => IsPdfDocument);
		}
	}

	public bool CanIsFileUploadLimitEnabled
	{
		// True only for EditDownloadUpload. ShareOption's setter raises this notice.
		get => ShareOption == PublicShareOption.EditDownloadUpload;
	}

	public bool CanIsPdfDocument
	{
		get => ShareOption != PublicShareOption.ViewOnly;
	}

	public bool IsAutoUploadSetupEnabled
	{
		get => isAutoUploadSetupEnabled;
		set
		{
			if (value == isAutoUploadSetupEnabled)
			{
				return;
			}

			isAutoUploadSetupEnabled = value;
			NotifyOfPropertyChange(() => IsAutoUploadSetupEnabled);
			// Both properties derive from this flag, so their notices are raised with it.
			NotifyOfPropertyChange(() => IsSettingsViewEnabled);
			NotifyOfPropertyChange(() => IsPasswordValid);
		}
	}

	public bool IsSettingsViewEnabled
	{
		// The settings view is enabled exactly while auto-upload setup is off.
		get => !IsAutoUploadSetupEnabled;
	}

	public bool IsPasswordAllowed
	{
		get => isPasswordAllowed;
		set
		{
			if (value == isPasswordAllowed)
			{
				return;
			}

			isPasswordAllowed = value;
			NotifyOfPropertyChange(() => IsPasswordAllowed);

			// Turning on the password option calls FocusElement for the password field. Turning it
			// off keeps the typed password.
			if (value)
			{
				FocusElement(nameof(SharePassword));
			}
		}
	}

	public string SharePassword
	{
		get => sharePassword;
		set
		{
			if (value == sharePassword)
			{
				return;
			}

			sharePassword = value;
			NotifyOfPropertyChange(() => SharePassword);
			NotifyOfPropertyChange(() => IsPasswordValid);
		}
	}

	public string AccessCount
	{
		get => accessCount;
		set
		{
			if (value == accessCount)
			{
				return;
			}

			accessCount = value;
			NotifyOfPropertyChange(() => AccessCount);
		}
	}

	public bool IsAutoExpireAccessCountAllowed
	{
		get => isAutoExpireAccessCountAllowed;
		set
		{
			if (value == isAutoExpireAccessCountAllowed)
			{
				return;
			}

			isAutoExpireAccessCountAllowed = value;
			NotifyOfPropertyChange(() => IsAutoExpireAccessCountAllowed);

			if (value)
			{
				FocusElement(nameof(AccessCount));
			}
		}
	}

	public bool IsAutoExpireDateAllowed
	{
		get => isAutoExpireDateAllowed;
		set
		{
			if (value == isAutoExpireDateAllowed)
			{
				return;
			}

			isAutoExpireDateAllowed = value;
			NotifyOfPropertyChange(() => IsAutoExpireDateAllowed);
		}
	}

	public DateTime? DisplayDateStart
	{
		// Today's date at midnight, evaluated again on each read.
		get { return DateTime.Today; }
	}

	public DateTime? CustomDurationDateTime
	{
		get => customDurationDateTime;
		set
		{
			if (value == customDurationDateTime)
			{
				return;
			}

			customDurationDateTime = value;
			NotifyOfPropertyChange(() => CustomDurationDateTime);

			// Picking a date switches the selection to CustomDuration. Clearing the date leaves
			// the current selection unchanged.
			if (value.HasValue)
			{
				SelectedDurationTime = CustomDuration;
			}
		}
	}

	/// <summary>
	/// With setup off this is false whatever the password is. With setup on it needs a password
	/// that is not blank or whitespace.
	/// </summary>
	public bool IsPasswordValid => IsAutoUploadSetupEnabled && (
		!string.IsNullOrWhiteSpace(SharePassword)
	);

	public bool PublicShareOptionsViewOnly
	{
		get => publicShareOptionsViewOnly;
		set
		{
			if (value == publicShareOptionsViewOnly)
			{
				return;
			}

			publicShareOptionsViewOnly = value;
			// ShareOption is updated before this flag's own notice is raised.
			if (value)
			{
				ShareOption = PublicShareOption.ViewOnly;
			}
			NotifyOfPropertyChange(() => PublicShareOptionsViewOnly);
		}
	}

	public bool PublicShareOptionsDownloadOnly
	{
		get => publicShareOptionsDownloadOnly;
		set
		{
			if (value == publicShareOptionsDownloadOnly)
			{
				return;
			}

			publicShareOptionsDownloadOnly = value;
			if (value)
			{
				ShareOption = PublicShareOption.Download;
			}

			NotifyOfPropertyChange(() => PublicShareOptionsDownloadOnly);
		}
	}

	public bool PublicShareOptionsViewDownload
	{
		get => publicShareOptionsViewDownload;
		set
		{
			if (value == publicShareOptionsViewDownload)
			{
				return;
			}

			publicShareOptionsViewDownload = value;

			if (value)
			{
				ShareOption = PublicShareOption.ViewDownload;
			}

			NotifyOfPropertyChange(() => PublicShareOptionsViewDownload);
		}
	}

	public bool PublicShareOptionsViewDownloadEdit
	{
		get => publicShareOptionsViewDownloadEdit;
		set
		{
			if (value == publicShareOptionsViewDownloadEdit)
			{
				return;
			}

			publicShareOptionsViewDownloadEdit = value;
			if (value)
			{
				ShareOption = PublicShareOption.EditDownloadUpload;
			}

			NotifyOfPropertyChange(() => PublicShareOptionsViewDownloadEdit);
		}
	}

	public bool IsAutomaticAttachmentUploadAllowed
	{
		get
		{
			return SelectedAutomaticUploadOption.AutomaticUploadFeature != AutomaticUploadOption.Disabled;
		}
	}

	OutlookPluginConfiguration Config
	{
		get;
		set;
	}

	/// <summary>
	/// Notices for the three dependent Can* properties go out with every real change.
	/// </summary>
	public PublicShareOption ShareOption
	{
		get => shareOption;
		set
		{
			if (value == shareOption)
			{
				return;
			}

			shareOption = value;
			NotifyOfPropertyChange(() => ShareOption);
			NotifyOfPropertyChange(() => CanIsWatermarkApplied);
			NotifyOfPropertyChange(() => CanIsPdfDocument);
			NotifyOfPropertyChange(() => CanIsFileUploadLimitEnabled);
		}
	}

	public bool IsEmailValidationEnabled
	{
		get => isEmailValidationEnabled;
		set
		{
			if (value == isEmailValidationEnabled)
			{
				return;
			}

			isEmailValidationEnabled = value;
			NotifyOfPropertyChange(() => IsEmailValidationEnabled);
			NotifyOfPropertyChange(() => CanIsWatermarkApplied);
		}
	}

	public bool IsWatermarkApplied
	{
		get => isWatermarkApplied;
		set
		{
			if (value == isWatermarkApplied)
			{
				return;
			}

			isWatermarkApplied = value;
			NotifyOfPropertyChange(() => IsWatermarkApplied);
		}
	}

	public bool CanIsWatermarkApplied
	{
		// Watermarking is possible only with email validation on and a share option other than
		// EditDownloadUpload.
		get => ShareOption != PublicShareOption.EditDownloadUpload && IsEmailValidationEnabled;
	}

	/// <summary>
	/// Only AccessCount is checked, and only while the access-count expiry is on. ErrorMessage is
	/// overwritten on every call, so validating any other property name clears it to null.
	/// </summary>
	public override string ValidateProperty(string name)
	{
		string error = null;

		if (name == nameof(AccessCount) && IsAutoExpireAccessCountAllowed && !AccessCountIsValid())
		{
			error = LocalizedStrings.PublicShareOptionView_FieldAccessCount_InvalidValue;
		}

		ErrorMessage = error;

		return error;
	}

	public void SelectDurationTime(long newDurationTime)
	{
		// Falls back to one week when no preset matches. That includes a remainder saved from a
		// custom date, so a custom expiry comes back as one week after a reload.
		SelectedDurationTime = OneWeekDuration;
		foreach (var single in Durations)
		{
			if (single.DurationInMilliseconds == newDurationTime)
			{
				SelectedDurationTime = single;
				break;
			}
		}
	}

	public long GetDurationTimeFromSelectedValue()
	{
		// Uses Equals, so the selected object must match the CustomDuration instance itself.
		if (SelectedDurationTime.Equals(CustomDuration))
		{
			// A custom selection with no date saves as the unlimited value.
			if (CustomDurationDateTime == null)
			{
				return PublicLinkParameters.DurationTimeUnlimitedValue;
			}

			// Adding a day keeps the link alive through the whole chosen day. For example,
			// choosing tomorrow at 18:00 local today gives an expiry at the midnight after
			// tomorrow, a remainder of 30 hours, or 108000000 ms.
			DateTime expirationDateTime = CustomDurationDateTime.Value.AddDays(1);
			expirationDateTime = expirationDateTime.ToUniversalTime();
			TimeSpan remainingTime = expirationDateTime.Subtract(DateTime.UtcNow);

			// A date already in the past also yields the unlimited value rather than a negative
			// duration.
			if (remainingTime.TotalMilliseconds < 0)
			{
				return PublicLinkParameters.DurationTimeUnlimitedValue;
			}

			// Rounds the fractional milliseconds to a whole count.
			return Convert.ToInt64(remainingTime.TotalMilliseconds);
		}

		return SelectedDurationTime.DurationInMilliseconds;
	}

	protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
	{
		await base.OnInitializeAsync(cancellationToken);

		DisplayName = LocalizedStrings.CheckBoxDialogView_Title;

		Log.Debug("PublicShareOptionView is initialized.");
	}

	protected override async Task OnActivateAsync(CancellationToken cancellationToken)
	{
		await base.OnActivateAsync(cancellationToken);
		Log.Debug("PublicShareOptionView is activated.");
	}

	protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
	{
		await base.OnDeactivateAsync(close, cancellationToken);
		Log.Debug("PublicShareOptionView is deactivated.");
	}

	/// <summary>
	/// Blank text counts as valid and means no count. Otherwise it must parse as an int greater
	/// than zero: "5" passes, while "0", "-3", "abc" and anything above int.MaxValue fail.
	/// </summary>
	internal bool AccessCountIsValid()
	{
		if (string.IsNullOrWhiteSpace(AccessCount))
		{
			return true;
		}

		if (!int.TryParse(AccessCount, out int numericValue))
		{
			return false;
		}

		if (numericValue <= 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// With no Config nothing is written. The upload choice is always saved, while every other key
	/// is saved only when upload is not Disabled, so those keys keep their old stored values in
	/// that case.
	/// </summary>
	public void SaveSettings()
	{
		if (Config == null)
		{
			return;
		}

		Config.SaveConfigurationData("IsAutoUploadEnabled", Convert.ToInt32(SelectedAutomaticUploadOption.AutomaticUploadFeature).ToString());

		if (IsAutomaticAttachmentUploadAllowed)
		{
			// If no flag is set this stays ViewOnly. The later checks win, so EditDownloadUpload
			// takes priority over the other flags.
			PublicShareOption publicShareOption = PublicShareOption.ViewOnly;

			if (PublicShareOptionsViewOnly)
			{
				publicShareOption = PublicShareOption.ViewOnly;
			}

			if (PublicShareOptionsDownloadOnly)
			{
				publicShareOption = PublicShareOption.Download;
			}

			if (PublicShareOptionsViewDownload)
			{
				publicShareOption = PublicShareOption.ViewDownload;
			}

			if (PublicShareOptionsViewDownloadEdit)
			{
				publicShareOption = PublicShareOption.EditDownloadUpload;
			}

			Config.SaveConfigurationData("PublicShareOption", Convert.ToInt32(publicShareOption).ToString());

			Config.SaveConfigurationData("HideBranding", Convert.ToInt32(HideBranding).ToString());
			Config.SaveConfigurationData("PdfVersion", Convert.ToInt32(IsPdfDocument).ToString());
			// A null limit is written as an empty string, which LoadSettings skips, so the loaded
			// limit stays as it was.
			Config.SaveConfigurationData("FileUploadLimit", FileUploadLimit.ToString());

			// When the count text is invalid, the flag is saved as "0" and the count as empty, so
			// invalid text is never persisted.
			Config.SaveConfigurationData("IsAutoExpireAccessCountAllowed", AccessCountIsValid() ? Convert.ToInt32(IsAutoExpireAccessCountAllowed).ToString() : "0");
			Config.SaveConfigurationData("IsAutoExpireDateAllowed", Convert.ToInt32(IsAutoExpireDateAllowed).ToString());

			Config.SaveConfigurationData("DurationTime", GetDurationTimeFromSelectedValue().ToString());
			Config.SaveConfigurationData("AccessCount", AccessCountIsValid() ? AccessCount : string.Empty);

			Config.SaveConfigurationData("IsEmailValidationEnabled", Convert.ToInt32(IsEmailValidationEnabled).ToString());
			Config.SaveConfigurationData("IsWatermarkApplied", Convert.ToInt32(IsWatermarkApplied).ToString());

			// These keys are neither written nor read by this class, and they are removed on every
			// save that gets this far.
			Config.DeleteConfigurationKey("DownloadModeOriginal");
			Config.DeleteConfigurationKey("DownloadModePdf");
			Config.DeleteConfigurationKey("IsDownloadEnabled");
			Config.DeleteConfigurationKey("IsDirectLink");
			Config.DeleteConfigurationKey("IsStandardLink");
		}
	}

	/// <summary>
	/// Each key is applied only when present and not blank, and otherwise the current value is
	/// kept. Boolean keys treat any text other than "0" as true. Passing false keeps the current
	/// upload selection. A stored number that matches no upload option also leaves it unchanged.
	/// </summary>
	public void LoadSettings(bool loadAutomaticUploadOption)
	{
		string settingValue;
		if (loadAutomaticUploadOption)
		{
			settingValue = Config.GetConfigurationValue("IsAutoUploadEnabled");
			if (!string.IsNullOrWhiteSpace(settingValue))
			{
				if (int.TryParse(settingValue, out int newUploadSettingValue))
				{
					foreach (var automaticUploadSettingValue in AutomaticUploadOptions)
					{
						if ((int)automaticUploadSettingValue.AutomaticUploadFeature == newUploadSettingValue)
						{
							SelectedAutomaticUploadOption = automaticUploadSettingValue;
							break;
						}
					}
				}
			}
		}

		settingValue = Config.GetConfigurationValue("IsAutoExpireAccessCountAllowed");
		if (!string.IsNullOrWhiteSpace(settingValue))
		{
			IsAutoExpireAccessCountAllowed = settingValue != "0";
		}

		settingValue = Config.GetConfigurationValue("IsAutoExpireDateAllowed");
		if (!string.IsNullOrWhiteSpace(settingValue))
		{
			IsAutoExpireDateAllowed = settingValue != "0";
		}

		settingValue = Config.GetConfigurationValue("PublicShareOption");
		if (!string.IsNullOrWhiteSpace(settingValue))
		{
			if (int.TryParse(settingValue, out int publicShareOption))
			{
				// All four flags are assigned from the one stored number. A number that matches no
				// option clears all four but leaves ShareOption unchanged.
				PublicShareOptionsViewOnly = publicShareOption == (int)PublicShareOption.ViewOnly;
				PublicShareOptionsDownloadOnly = publicShareOption == (int)PublicShareOption.Download;
				PublicShareOptionsViewDownload = publicShareOption == (int)PublicShareOption.ViewDownload;
				PublicShareOptionsViewDownloadEdit = publicShareOption == (int)PublicShareOption.EditDownloadUpload;
			}
		}

		settingValue = Config.GetConfigurationValue("HideBranding");
		if (!string.IsNullOrWhiteSpace(settingValue))
		{
			HideBranding = settingValue != "0";
		}

		settingValue = Config.GetConfigurationValue("FileUploadLimit");
		if (!string.IsNullOrWhiteSpace(settingValue))
		{
			// Parsed as double, as the property is and as SaveSettings writes it.
			if (double.TryParse(settingValue, out double fileUploadLimitValue))
			{
				FileUploadLimit = fileUploadLimitValue;
			}
		}

		settingValue = Config.GetConfigurationValue("PdfVersion");
		if (!string.IsNullOrWhiteSpace(settingValue))
		{
			IsPdfDocument = settingValue != "0";
		}

		settingValue = Config.GetConfigurationValue("IsEmailValidationEnabled");
		if (!string.IsNullOrWhiteSpace(settingValue))
		{
			IsEmailValidationEnabled = settingValue != "0";
		}

		settingValue = Config.GetConfigurationValue("IsWatermarkApplied");
		if (!string.IsNullOrWhiteSpace(settingValue))
		{
			IsWatermarkApplied = settingValue != "0";
		}

		settingValue = Config.GetConfigurationValue("AccessCount");
		if (!string.IsNullOrWhiteSpace(settingValue))
		{
			if (long.TryParse(settingValue, out long accessCountValue))
			{
				// Round-tripping through long normalises the text, so " 007" becomes "7". A count
				// that fits a long but not an int is loaded here and then fails the check below.
				AccessCount = accessCountValue.ToString();
			}
		}

		// Runs even when no count was stored, so it checks whatever count is current.
		if (!AccessCountIsValid())
		{
			IsAutoExpireAccessCountAllowed = false;
		}

		// Duration is applied last, so this key alone sets the selected duration.
		settingValue = Config.GetConfigurationValue("DurationTime");
		if (!string.IsNullOrWhiteSpace(settingValue))
		{
			if (long.TryParse(settingValue, out long savedDurationTime))
			{
				SelectDurationTime(savedDurationTime);
			}
		}
	}

	/// <summary>
	/// AutomaticUploadOptions must be filled before the selection is taken from it. Turning on the
	/// EditDownloadUpload flag sets ShareOption, which makes the file upload limit available and
	/// watermarking unavailable.
	/// </summary>
	void InitializeDefaultValues(IViewModelComposite composite)
	{
		AutomaticUploadOptions = new BindableCollection<AutomaticUploadOptionModel>(FeatureOptions);
		SelectedAutomaticUploadOption = AutomaticUploadOptions.FirstOrDefault();

		HideBranding = false;
		IsPdfDocument = true;

		PublicShareOptionsViewOnly = false;
		PublicShareOptionsDownloadOnly = false;
		PublicShareOptionsViewDownload = false;
		PublicShareOptionsViewDownloadEdit = true;

		// With setup off, IsPasswordValid starts out false.
		IsAutoUploadSetupEnabled = false;
		IsPasswordAllowed = false;

		IsEmailValidationEnabled = false;
		IsWatermarkApplied = false;

		DurationTime = new BindableCollection<PublicLinkDurationModel>(Durations);
		// Date expiry starts on with a one-week preset, while access-count expiry starts off.
		IsAutoExpireDateAllowed = true;
		IsAutoExpireAccessCountAllowed = false;
		SelectedDurationTime = OneWeekDuration;
	}
}
