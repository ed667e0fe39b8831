/*
 * Lays out and drives one row of a WPF settings view: a label, an optional checkbox, an integer
 * stepper or a read-only value label, and a warning text box beneath them. SetBindings reads the
 * control's Name, fills the localized label and tooltip, shows the widgets that setting needs and
 * binds them to properties under SettingsBindObj in the DataContext. On Loaded the checkbox and
 * stepper events are hooked once; they compare the stepper value with the SetUpperLimit and
 * SetButtomLimit strings and show either the limit text or the unchecked text. Showing a warning
 * doubles the row height from 35 to 70. Name and DataContext must be set before SetBindings,
 * because most bindings capture DataContext as their Source when they are built.
 */
using System;
using System.Windows;

namespace com.milato.cs4outlook.views
{
    /// <summary>
    /// Interaktionslogik für SettingEntry.xaml
    /// </summary>
    public partial class SettingEntry : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Each constant is matched against the control's Name in the SetBindings switch and reused
        /// as the translation key for the row label, so a row is configured only if its Name equals
        /// one of these strings exactly, case included.
        /// </summary>
        public const String SettingEntry_AutomaticVerificationTimespan = "automaticVerificationTimespan";
        public const String SettingEntry_ShowPaperclipHint = "showPaperclipHint";
        public const String SettingEntry_ShowTermsOfUse = "showTermsOfUse";
        public const String SettingEntry_StorePasswords = "storePasswords";
        /// <summary>
        /// The two language preset rows show their value in lbSettingValue instead of a checkbox or
        /// stepper.
        /// </summary>
        public const String SettingEntry_UILanguagePreset = "uiLanguagePreset";
        public const String SettingEntry_RecipientLanguagePreset = "recipientLanguagePreset";
        public const String SettingEntry_LogLevel = "logLevel";
        public const String SettingEntry_UploadHistoryGracePeriod = "uploadHistoryGracePeriod";
        public const String SettingEntry_KeepIncomingAttachmentSizeMax = "keepIncomingAttachmentSizeMax";
        public const String SettingEntry_KeepOutgoingAttachmentSizeMax = "keepOutgoingAttachmentSizeMax";
        public const String SettingEntry_KeepIncomingAttachmentSizePrompt = "keepIncomingAttachmentSizePrompt";
        public const String SettingEntry_KeepOutgoingAttachmentSizePrompt = "keepOutgoingAttachmentSizePrompt";
        public const String SettingEntry_ForceCryptshareAttachmentSizeMin = "forceCryptshareAttachmentSizeMin";
        /// <summary>
        /// The row with this Name is disabled outright and only displays its bound value, with no
        /// label text or tooltip assigned in SetBindings.
        /// </summary>
        public const String SettingEntry_AllowSettingsFromPropertyFiles = "allowSettingsFromPropertyFiles";
        /// <summary>
        /// This key and the next are translation keys for the two warning texts, not row Names; no
        /// switch case matches them, and only the KeepOutgoingAttachmentSizeMax case loads them.
        /// </summary>
        public const String SettingEntry_SettingsExchangeMayExhaustWarning = "SettingsExchangeMayExhaustWarning";
        public const String SettingEntry_SettingsExchangeMayExceedWarning = "SettingsExchangeMayExceedWarning";
        /// <summary>
        /// Passed as the second argument to every Translate call, selecting the "Content" entry
        /// stored under each key.
        /// </summary>
        public static String ContentString = "Content";
        /// <summary>
        /// Registered as "SetUpperLimit" with an empty-string default and an empty change callback.
        /// The value stays a string and CheckForLimits parses it with Int32.Parse each time, so the
        /// default "" fails to parse and no limit warning can appear until a numeric string is set.
        /// </summary>
        public static readonly DependencyProperty SetUpperLimitWarningProperty = DependencyProperty.Register("SetUpperLimit", typeof(String), typeof(SettingEntry), new PropertyMetadata("", OnSetUpperLimitWarning));
        /// <summary>
        /// Lower bound, stored the same way as the upper bound and also parsed on every check; with
        /// "0" here and "500" above, any stepper value from 0 to 500 keeps the warning hidden.
        /// </summary>
        public static readonly DependencyProperty SetButtomLimitWarningProperty = DependencyProperty.Register("SetButtomLimit", typeof(String), typeof(SettingEntry), new PropertyMetadata("", OnSetButtomLimitWarning));
        /// <summary>
        /// Registered as "SetWarningTextLimitExceeds"; every change runs OnSetTextChangedForLimit,
        /// which copies the text into both warningTextBox and warningTextLimitExceeds.
        /// </summary>
        public static readonly DependencyProperty SetWarningLimitsExceedsTextProperty = DependencyProperty.Register("SetWarningTextLimitExceeds", typeof(String), typeof(SettingEntry), new PropertyMetadata("", OnSetTextChangedForLimit));
        /// <summary>
        /// Registered as "SetWarningTextDisableCheckbox"; every change copies the text into
        /// warningTextBox and warningTextDisableCheckbox, making it the message shown when the
        /// checkbox is cleared.
        /// </summary>
        public static readonly DependencyProperty SetWarningDisabledTextProperty = DependencyProperty.Register("SetWarningTextDisableCheckbox", typeof(String), typeof(SettingEntry), new PropertyMetadata("", OnSetTextChangedForCheckboxDisabling));

        /// <summary>
        /// Backing field for SetWarningTextVisibility. It starts false, so the constructor lays the
        /// row out at height 35 with the warning collapsed.
        /// </summary>
        private bool _SetWarningTextVisibility = false;
        /// <summary>
        /// Keeps the Loaded handler from attaching the same event handlers again when Loaded fires
        /// more than once, which WPF does whenever the control re-enters the visual tree.
        /// </summary>
        public Boolean clickEventWasHooked = false;
        /// <summary>
        /// Message shown when the stepper value leaves the range. It is filled either by the
        /// SetWarningTextLimitExceeds dependency property or by the KeepOutgoingAttachmentSizeMax
        /// case in SetBindings.
        /// </summary>
        private String warningTextLimitExceeds = "";
        /// <summary>
        /// Message shown when the checkbox is cleared. A non-empty value also makes the Loaded
        /// handler show the warning straight away for a row that loads unchecked.
        /// </summary>
        private String warningTextDisableCheckbox = "";
        /// <summary>
        /// Does not call SetBindings itself; the owner has to call it after setting Name and
        /// DataContext.
        /// </summary>
        public SettingEntry()
        {
            // Must run first: it creates the named elements such as settingsEntryUserControl and
            // warningTextBox that the next call writes to.
            this.InitializeComponent();
            this.clickEventWasHooked = false;
            // Applies the initial collapsed state: height 35 and the warning box collapsed.
            this.OnSetWarningTextVisibility(_SetWarningTextVisibility);
        }

        /// <summary>
        /// Configures the row for the setting named by this.Name, so it has to be called after Name
        /// and DataContext are set. Each case follows the same pattern: translate the label and the
        /// "...TT" tooltip key, make the needed widgets visible, bind the value, then bind the
        /// row's visibility and enabled state to the matching "...IsVisible" and "...IsEnabled"
        /// properties. A Name matching no case leaves the control as the XAML built it.
        /// </summary>
        public void SetBindings()
        {
            // The switch compares with ordinary string equality, so a misspelled or differently
            // cased Name falls through every case without error.
            switch (this.Name)
            {

                // The only case that uses both widgets with a fixed range and that binds
                // visibility and enabled state on gridContent instead of on the whole control, so
                // the outer row box stays in the layout even when its content is collapsed.
                case SettingEntry_AutomaticVerificationTimespan:
                    // Assign content
                    lbSettingName.Content = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>(SettingEntry_AutomaticVerificationTimespan, ContentString);
                    // set tooltip
                    this.ToolTip = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("automaticVerificationTimespanTT", ContentString);
                    // GUI stuff
                    checkBox.Visibility = Visibility.Visible;
                    numericStepper.Visibility = Visibility.Visible;
                    // The stepper range for this setting is 5 to 300; the other stepper rows set
                    // only a minimum and keep the default maximum.
                    numericStepper.Minimum = 5;
                    numericStepper.Maximum = 300;
                    // do binding by hand (can be done in xaml, but rather hard to understand
                    System.Windows.Data.Binding b = new System.Windows.Data.Binding("SettingsBindObj.AutomaticVerificationTimespan");
                    // Source is the DataContext at this moment, so the binding keeps pointing at
                    // that object even if DataContext is replaced later.
                    b.Source = this.DataContext;
                    // PropertyChanged pushes every step of the stepper back to the settings object
                    // at once, instead of waiting for focus to leave the control.
                    b.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    numericStepper.SetBinding(Xceed.Wpf.Toolkit.IntegerUpDown.ValueProperty, b);
                    // The checkbox binds to a separate "...Bool" property, so the on/off state and
                    // the number are stored as two properties on the settings object.
                    System.Windows.Data.Binding b2 = new System.Windows.Data.Binding("SettingsBindObj.AutomaticVerificationTimespanBool");
                    b2.Source = this.DataContext;
                    b2.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    checkBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, b2);
                    // visibility
                    System.Windows.Data.Binding b3 = new System.Windows.Data.Binding("SettingsBindObj.AutomaticVerificationTimespanIsVisible");
                    // Converts the bound IsVisible value into a Visibility for the element this
                    // binding is set on.
                    b3.Converter = new custom.BoolToCollapsedConverter();
                    b3.Path = new PropertyPath("SettingsBindObj.AutomaticVerificationTimespanIsVisible");
                    // Unlike the other visibility bindings, this one gets no Source, so it
                    // resolves the path against gridContent's inherited DataContext whenever that
                    // changes.
                    b3.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    // Hides only the inner grid; the same pattern in every other case hides the
                    // whole row through this.SetBinding.
                    gridContent.SetBinding(System.Windows.UIElement.VisibilityProperty, b3);
                    // mutable
                    System.Windows.Data.Binding b4 = new System.Windows.Data.Binding("SettingsBindObj.AutomaticVerificationTimespanIsEnabled");
                    b4.Source = this.DataContext;
                    b4.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    // Enabling or disabling gridContent cascades to the checkbox and stepper
                    // inside it.
                    gridContent.SetBinding(System.Windows.Controls.Control.IsEnabledProperty, b4);
                    break;
                // Checkbox-only row; the stepper stays hidden, so CheckForLimits never shows a
                // limit warning here.
                case SettingEntry_ShowPaperclipHint:
                    // Assign content
                    lbSettingName.Content = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>(SettingEntry_ShowPaperclipHint, ContentString);
                    // set tooltip
                    this.ToolTip = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("showPaperclipHintTT", ContentString);
                    // GUI stuff
                    checkBox.Visibility = Visibility.Visible;
                    // do binding by hand (can be done in xaml, but rather hard to understand
                    System.Windows.Data.Binding b5 = new System.Windows.Data.Binding("SettingsBindObj.ShowPaperclipHint");
                    b5.Source = this.DataContext;
                    b5.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    checkBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, b5);
                    // visibility
                    System.Windows.Data.Binding b6 = new System.Windows.Data.Binding("SettingsBindObj.ShowPaperclipHintIsVisible");
                    b6.Converter = new custom.BoolToCollapsedConverter();
                    b6.Path = new PropertyPath("SettingsBindObj.ShowPaperclipHintIsVisible");
                    b6.Source = this.DataContext;
                    b6.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    // Bound on the whole control, so a false IsVisible value removes the entire
                    // row, warning box included.
                    this.SetBinding(System.Windows.UIElement.VisibilityProperty, b6);
                    // mutable
                    System.Windows.Data.Binding b7 = new System.Windows.Data.Binding("SettingsBindObj.ShowPaperclipHintIsEnabled");
                    b7.Source = this.DataContext;
                    b7.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    // Disabling the whole row also blocks the label MouseDown toggle, since a
                    // disabled element does not receive mouse input.
                    this.SetBinding(System.Windows.Controls.Control.IsEnabledProperty, b7);
                    break;
                // Checkbox-only row built the same way as the ShowPaperclipHint case.
                case SettingEntry_ShowTermsOfUse:
                    // Assign content
                    lbSettingName.Content = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>(SettingEntry_ShowTermsOfUse, ContentString);
                    // set tooltip
                    this.ToolTip = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("showTermsOfUseTT", ContentString);
                    // GUI stuff
                    checkBox.Visibility = Visibility.Visible;
                    // do binding by hand (can be done in xaml, but rather hard to understand
                    System.Windows.Data.Binding b8 = new System.Windows.Data.Binding("SettingsBindObj.ShowTermsOfUse");
                    b8.Source = this.DataContext;
                    b8.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    checkBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, b8);
                    // visibility
                    System.Windows.Data.Binding b9 = new System.Windows.Data.Binding("SettingsBindObj.ShowTermsOfUseIsVisible");
                    b9.Converter = new custom.BoolToCollapsedConverter();
                    b9.Path = new PropertyPath("SettingsBindObj.ShowTermsOfUseIsVisible");
                    b9.Source = this.DataContext;
                    b9.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.UIElement.VisibilityProperty, b9);
                    // mutable
                    System.Windows.Data.Binding b10 = new System.Windows.Data.Binding("SettingsBindObj.ShowTermsOfUseIsEnabled");
                    b10.Source = this.DataContext;
                    b10.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.Controls.Control.IsEnabledProperty, b10);
                    break;
                // Checkbox-only row; its value binding sets no UpdateSourceTrigger, so it uses the
                // IsChecked property's own default trigger.
                case SettingEntry_StorePasswords:
                    // Assign content
                    lbSettingName.Content = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>(SettingEntry_StorePasswords, ContentString);
                    // set tooltip
                    this.ToolTip = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("storePasswordsTT", ContentString);
                    // GUI stuff
                    checkBox.Visibility = Visibility.Visible;
                    // do binding by hand (can be done in xaml, but rather hard to understand
                    System.Windows.Data.Binding b11 = new System.Windows.Data.Binding("SettingsBindObj.StorePasswords");
                    b11.Source = this.DataContext;
                    checkBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, b11);
                    // visibility
                    System.Windows.Data.Binding b12 = new System.Windows.Data.Binding("SettingsBindObj.StorePasswordsIsVisible");
                    b12.Converter = new custom.BoolToCollapsedConverter();
                    b12.Path = new PropertyPath("SettingsBindObj.StorePasswordsIsVisible");
                    b12.Source = this.DataContext;
                    b12.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.UIElement.VisibilityProperty, b12);
                    // mutable
                    System.Windows.Data.Binding b13 = new System.Windows.Data.Binding("SettingsBindObj.StorePasswordsIsEnabled");
                    b13.Source = this.DataContext;
                    b13.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.Controls.Control.IsEnabledProperty, b13);
                    break;
                // Display-only row: the preset is shown as the label's Content and there is no
                // input widget to edit it.
                case SettingEntry_UILanguagePreset:
                    // Assign content
                    lbSettingName.Content = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>(SettingEntry_UILanguagePreset, ContentString);
                    // set tooltip
                    this.ToolTip = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("uiLanguagePresetTT", ContentString);
                    // GUI stuff
                    lbSettingValue.Visibility = Visibility.Visible;
                    // do binding by hand (can be done in xaml, but rather hard to understand
                    System.Windows.Data.Binding b14 = new System.Windows.Data.Binding("SettingsBindObj.UiLanguagePreset");
                    b14.Source = this.DataContext;
                    b14.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    // Content bindings default to one-way, so the settings object is read here and
                    // never written back from this row.
                    lbSettingValue.SetBinding(System.Windows.Controls.ContentControl.ContentProperty, b14);
                    // visibility
                    System.Windows.Data.Binding b15 = new System.Windows.Data.Binding("SettingsBindObj.UiLanguagePresetIsVisible");
                    b15.Converter = new custom.BoolToCollapsedConverter();
                    b15.Path = new PropertyPath("SettingsBindObj.UiLanguagePresetIsVisible");
                    b15.Source = this.DataContext;
                    b15.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.UIElement.VisibilityProperty, b15);
                    // mutable
                    System.Windows.Data.Binding b16 = new System.Windows.Data.Binding("SettingsBindObj.UiLanguagePresetIsEnabled");
                    b16.Source = this.DataContext;
                    b16.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.Controls.Control.IsEnabledProperty, b16);
                    break;
                // Display-only row built like the UI language preset row but bound to the
                // recipient preset properties.
                case SettingEntry_RecipientLanguagePreset:
                    // Assign content
                    lbSettingName.Content = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>(SettingEntry_RecipientLanguagePreset, ContentString);
                    // set tooltip
                    this.ToolTip = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("recipientLanguagePresetTT", ContentString);
                    // GUI stuff
                    lbSettingValue.Visibility = Visibility.Visible;
                    // do binding by hand (can be done in xaml, but rather hard to understand
                    System.Windows.Data.Binding b17 = new System.Windows.Data.Binding("SettingsBindObj.RecipientLanguagePreset");
                    b17.Source = this.DataContext;
                    b17.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    lbSettingValue.SetBinding(System.Windows.Controls.ContentControl.ContentProperty, b17);
                    // visibility
                    System.Windows.Data.Binding b18 = new System.Windows.Data.Binding("SettingsBindObj.RecipientLanguagePresetIsVisible");
                    b18.Converter = new custom.BoolToCollapsedConverter();
                    b18.Path = new PropertyPath("SettingsBindObj.RecipientLanguagePresetIsVisible");
                    b18.Source = this.DataContext;
                    b18.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.UIElement.VisibilityProperty, b18);
                    // mutable
                    System.Windows.Data.Binding b19 = new System.Windows.Data.Binding("SettingsBindObj.RecipientLanguagePresetIsEnabled");
                    b19.Source = this.DataContext;
                    b19.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.Controls.Control.IsEnabledProperty, b19);
                    break;
                // The checkbox is bound to LogLevelBool, a boolean property on the settings
                // object, not to LogLevel directly.
                case SettingEntry_LogLevel:
                    // Assign content
                    lbSettingName.Content = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>(SettingEntry_LogLevel, ContentString);
                    // set tooltip
                    this.ToolTip = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("logLevelTT", ContentString);
                    // GUI stuff
                    checkBox.Visibility = Visibility.Visible;
                    // do binding by hand (can be done in xaml, but rather hard to understand
                    System.Windows.Data.Binding b20 = new System.Windows.Data.Binding("SettingsBindObj.LogLevelBool");
                    b20.Source = this.DataContext;
                    b20.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    checkBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, b20);
                    // visibility
                    System.Windows.Data.Binding b21 = new System.Windows.Data.Binding("SettingsBindObj.LogLevelIsVisible");
                    b21.Converter = new custom.BoolToCollapsedConverter();
                    b21.Path = new PropertyPath("SettingsBindObj.LogLevelIsVisible");
                    b21.Source = this.DataContext;
                    b21.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.UIElement.VisibilityProperty, b21);
                    // mutable
                    System.Windows.Data.Binding b22 = new System.Windows.Data.Binding("SettingsBindObj.LogLevelIsEnabled");
                    b22.Source = this.DataContext;
                    b22.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.Controls.Control.IsEnabledProperty, b22);
                    break;
                // Checkbox plus stepper with a minimum of 1; no maximum is set here, so the
                // stepper keeps whatever maximum the XAML or the control defaults give it.
                case SettingEntry_UploadHistoryGracePeriod:
                    // Assign content
                    lbSettingName.Content = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>(SettingEntry_UploadHistoryGracePeriod, ContentString);
                    // set tooltip
                    this.ToolTip = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("uploadHistoryGracePeriodTT", ContentString);
                    // GUI stuff
                    checkBox.Visibility = Visibility.Visible;
                    numericStepper.Visibility = Visibility.Visible;
                    numericStepper.Minimum = 1;
                    // do binding by hand (can be done in xaml, but rather hard to understand
                    System.Windows.Data.Binding b23 = new System.Windows.Data.Binding("SettingsBindObj.UploadHistoryGracePeriod");
                    b23.Source = this.DataContext;
                    b23.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    numericStepper.SetBinding(Xceed.Wpf.Toolkit.IntegerUpDown.ValueProperty, b23);
                    System.Windows.Data.Binding b24 = new System.Windows.Data.Binding("SettingsBindObj.UploadHistoryGracePeriodBool");
                    b24.Source = this.DataContext;
                    b24.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    checkBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, b24);
                    // visibility
                    System.Windows.Data.Binding b25 = new System.Windows.Data.Binding("SettingsBindObj.UploadHistoryGracePeriodIsVisible");
                    b25.Converter = new custom.BoolToCollapsedConverter();
                    b25.Path = new PropertyPath("SettingsBindObj.UploadHistoryGracePeriodIsVisible");
                    b25.Source = this.DataContext;
                    b25.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.UIElement.VisibilityProperty, b25);
                    // mutable
                    System.Windows.Data.Binding b26 = new System.Windows.Data.Binding("SettingsBindObj.UploadHistoryGracePeriodIsEnabled");
                    b26.Source = this.DataContext;
                    b26.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.Controls.Control.IsEnabledProperty, b26);
                    break;
                // First of the attachment-size rows: checkbox plus stepper with a minimum of 0,
                // the stepper value passing through RangeToZeroConverter.
                case SettingEntry_KeepIncomingAttachmentSizeMax:
                    // Assign content
                    lbSettingName.Content = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>(SettingEntry_KeepIncomingAttachmentSizeMax, ContentString);
                    // set tooltip
                    this.ToolTip = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("keepIncomingAttachmentSizeMaxTT", ContentString);
                    // GUI stuff
                    checkBox.Visibility = Visibility.Visible;
                    numericStepper.Visibility = Visibility.Visible;
                    numericStepper.Minimum = 0;
                    // do binding by hand (can be done in xaml, but rather hard to understand
                    System.Windows.Data.Binding b27 = new System.Windows.Data.Binding("SettingsBindObj.KeepIncomingAttachmentSizeMax");
                    // Placed between the source property and the stepper, so the stepper shows the
                    // converter's output instead of the raw stored number.
                    b27.Converter = new custom.RangeToZeroConverter();
                    b27.Source = this.DataContext;
                    b27.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    numericStepper.SetBinding(Xceed.Wpf.Toolkit.IntegerUpDown.ValueProperty, b27);
                    System.Windows.Data.Binding b28 = new System.Windows.Data.Binding("SettingsBindObj.KeepIncomingAttachmentSizeMaxBool");
                    b28.Source = this.DataContext;
                    b28.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    checkBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, b28);
                    // visibility
                    System.Windows.Data.Binding b29 = new System.Windows.Data.Binding("SettingsBindObj.KeepIncomingAttachmentSizeMaxIsVisible");
                    b29.Converter = new custom.BoolToCollapsedConverter();
                    b29.Path = new PropertyPath("SettingsBindObj.KeepIncomingAttachmentSizeMaxIsVisible");
                    b29.Source = this.DataContext;
                    b29.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.UIElement.VisibilityProperty, b29);
                    // mutable
                    System.Windows.Data.Binding b30 = new System.Windows.Data.Binding("SettingsBindObj.KeepIncomingAttachmentSizeMaxIsEnabled");
                    b30.Source = this.DataContext;
                    b30.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.Controls.Control.IsEnabledProperty, b30);
                    break;
                // Same layout as the incoming row, and the only case that also loads the two
                // warning texts, so in code-driven setup only this row gets the limit and
                // unchecked warnings.
                case SettingEntry_KeepOutgoingAttachmentSizeMax:
                    // Assign content
                    lbSettingName.Content = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>(SettingEntry_KeepOutgoingAttachmentSizeMax, ContentString);
                    // set tooltip
                    this.ToolTip = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("keepOutgoingAttachmentSizeMaxTT", ContentString);
                    // GUI stuff
                    checkBox.Visibility = Visibility.Visible;
                    numericStepper.Visibility = Visibility.Visible;
                    numericStepper.Minimum = 0;

                    // do binding by hand (can be done in xaml, but rather hard to understand
                    System.Windows.Data.Binding b31 = new System.Windows.Data.Binding("SettingsBindObj.KeepOutgoingAttachmentSizeMax");
                    // Same converter as the incoming row, so both directions display their size
                    // limits the same way.
                    b31.Converter = new custom.RangeToZeroConverter();
                    b31.Source = this.DataContext;
                    b31.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    numericStepper.SetBinding(Xceed.Wpf.Toolkit.IntegerUpDown.ValueProperty, b31);
                    System.Windows.Data.Binding b32 = new System.Windows.Data.Binding("SettingsBindObj.KeepOutgoingAttachmentSizeMaxBool");
                    b32.Source = this.DataContext;
                    b32.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    checkBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, b32);
                    // visibility
                    System.Windows.Data.Binding b33 = new System.Windows.Data.Binding("SettingsBindObj.KeepOutgoingAttachmentSizeMaxIsVisible");
                    b33.Converter = new custom.BoolToCollapsedConverter();
                    b33.Path = new PropertyPath("SettingsBindObj.KeepOutgoingAttachmentSizeMaxIsVisible");
                    b33.Source = this.DataContext;
                    b33.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.UIElement.VisibilityProperty, b33);
                    // mutable
                    System.Windows.Data.Binding b34 = new System.Windows.Data.Binding("SettingsBindObj.KeepOutgoingAttachmentSizeMaxIsEnabled");
                    b34.Source = this.DataContext;
                    b34.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.Controls.Control.IsEnabledProperty, b34);

                    // The text for exceeding the limits is loaded from the "...MayExhaustWarning"
                    // key and the unchecked text on the next line from "...MayExceedWarning".
                    // Assigning the fields directly does not touch warningTextBox, so nothing
                    // shows until a handler runs.
                    warningTextLimitExceeds = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>(SettingEntry_SettingsExchangeMayExhaustWarning, ContentString);
                    warningTextDisableCheckbox = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>(SettingEntry_SettingsExchangeMayExceedWarning, ContentString);
                    break;
                // Checkbox plus stepper with a minimum of 0 and RangeToZeroConverter; it loads no
                // warning texts here, so warnings appear only if the texts are set through the
                // dependency properties.
                case SettingEntry_KeepIncomingAttachmentSizePrompt:
                    // Assign content
                    lbSettingName.Content = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>(SettingEntry_KeepIncomingAttachmentSizePrompt, ContentString);
                    // set tooltip
                    this.ToolTip = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("keepIncomingAttachmentSizePromptTT", ContentString);
                    // GUI stuff
                    checkBox.Visibility = Visibility.Visible;
                    numericStepper.Visibility = Visibility.Visible;
                    numericStepper.Minimum = 0;
                    // Repeats the checkbox visibility set a few lines above; the second assignment
                    // has no further effect.
                    checkBox.Visibility = Visibility.Visible;
                    // do binding by hand (can be done in xaml, but rather hard to understand
                    System.Windows.Data.Binding b35 = new System.Windows.Data.Binding("SettingsBindObj.KeepIncomingAttachmentSizePrompt");
                    b35.Converter = new custom.RangeToZeroConverter();
                    b35.Source = this.DataContext;
                    b35.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    numericStepper.SetBinding(Xceed.Wpf.Toolkit.IntegerUpDown.ValueProperty, b35);
                    System.Windows.Data.Binding b36 = new System.Windows.Data.Binding("SettingsBindObj.KeepIncomingAttachmentSizePromptBool");
                    b36.Source = this.DataContext;
                    b36.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    checkBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, b36);
                    // visibility
                    System.Windows.Data.Binding b37 = new System.Windows.Data.Binding("SettingsBindObj.KeepIncomingAttachmentSizePromptIsVisible");
                    b37.Converter = new custom.BoolToCollapsedConverter();
                    b37.Path = new PropertyPath("SettingsBindObj.KeepIncomingAttachmentSizePromptIsVisible");
                    b37.Source = this.DataContext;
                    b37.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.UIElement.VisibilityProperty, b37);
                    // mutable
                    System.Windows.Data.Binding b38 = new System.Windows.Data.Binding("SettingsBindObj.KeepIncomingAttachmentSizePromptIsEnabled");
                    b38.Source = this.DataContext;
                    b38.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.Controls.Control.IsEnabledProperty, b38);
                    break;
                // Outgoing counterpart of the incoming prompt row, with identical widgets, minimum
                // and converter.
                case SettingEntry_KeepOutgoingAttachmentSizePrompt:
                    // Assign content
                    lbSettingName.Content = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>(SettingEntry_KeepOutgoingAttachmentSizePrompt, ContentString);
                    // set tooltip
                    this.ToolTip = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("keepOutgoingAttachmentSizePromptTT", ContentString);
                    // GUI stuff
                    checkBox.Visibility = Visibility.Visible;
                    numericStepper.Visibility = Visibility.Visible;
                    numericStepper.Minimum = 0;
                    // do binding by hand (can be done in xaml, but rather hard to understand
                    System.Windows.Data.Binding b39 = new System.Windows.Data.Binding("SettingsBindObj.KeepOutgoingAttachmentSizePrompt");
                    b39.Converter = new custom.RangeToZeroConverter();
                    b39.Source = this.DataContext;
                    b39.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    numericStepper.SetBinding(Xceed.Wpf.Toolkit.IntegerUpDown.ValueProperty, b39);
                    System.Windows.Data.Binding b40 = new System.Windows.Data.Binding("SettingsBindObj.KeepOutgoingAttachmentSizePromptBool");
                    b40.Source = this.DataContext;
                    b40.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    checkBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, b40);
                    // visibility
                    System.Windows.Data.Binding b41 = new System.Windows.Data.Binding("SettingsBindObj.KeepOutgoingAttachmentSizePromptIsVisible");
                    b41.Converter = new custom.BoolToCollapsedConverter();
                    b41.Path = new PropertyPath("SettingsBindObj.KeepOutgoingAttachmentSizePromptIsVisible");
                    b41.Source = this.DataContext;
                    b41.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.UIElement.VisibilityProperty, b41);
                    // mutable
                    System.Windows.Data.Binding b42 = new System.Windows.Data.Binding("SettingsBindObj.KeepOutgoingAttachmentSizePromptIsEnabled");
                    b42.Source = this.DataContext;
                    b42.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.Controls.Control.IsEnabledProperty, b42);
                    break;
                // Checkbox plus stepper with a minimum of 0 and RangeToZeroConverter, bound to the
                // minimum-size properties of this setting.
                case SettingEntry_ForceCryptshareAttachmentSizeMin:
                    // Assign content
                    lbSettingName.Content = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>(SettingEntry_ForceCryptshareAttachmentSizeMin, ContentString);
                    // set tooltip
                    this.ToolTip = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("forceCryptshareAttachmentSizeMinTT", ContentString);
                    // GUI stuff
                    checkBox.Visibility = Visibility.Visible;
                    numericStepper.Visibility = Visibility.Visible;
                    numericStepper.Minimum = 0;
                    // do binding by hand (can be done in xaml, but rather hard to understand
                    System.Windows.Data.Binding b43 = new System.Windows.Data.Binding("SettingsBindObj.ForceCryptshareAttachmentSizeMin");
                    b43.Converter = new custom.RangeToZeroConverter();
                    b43.Source = this.DataContext;
                    b43.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    numericStepper.SetBinding(Xceed.Wpf.Toolkit.IntegerUpDown.ValueProperty, b43);
                    System.Windows.Data.Binding b44 = new System.Windows.Data.Binding("SettingsBindObj.ForceCryptshareAttachmentSizeMinBool");
                    b44.Source = this.DataContext;
                    b44.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    checkBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, b44);
                    // visibility
                    System.Windows.Data.Binding b45 = new System.Windows.Data.Binding("SettingsBindObj.ForceCryptshareAttachmentSizeMinIsVisible");
                    b45.Converter = new custom.BoolToCollapsedConverter();
                    b45.Path = new PropertyPath("SettingsBindObj.ForceCryptshareAttachmentSizeMinIsVisible");
                    b45.Source = this.DataContext;
                    b45.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.UIElement.VisibilityProperty, b45);
                    // mutable
                    System.Windows.Data.Binding b46 = new System.Windows.Data.Binding("SettingsBindObj.ForceCryptshareAttachmentSizeMinIsEnabled");
                    b46.Source = this.DataContext;
                    b46.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    this.SetBinding(System.Windows.Controls.Control.IsEnabledProperty, b46);
                    break;
                // Read-only row: the whole control is disabled, the value is shown in
                // lbSettingValue, and unlike the other cases there is no label, tooltip,
                // visibility or enabled binding.
                case SettingEntry_AllowSettingsFromPropertyFiles:
                    // Sets IsEnabled to a local value, so the row stays disabled no matter what
                    // the settings object holds.
                    this.IsEnabled = false;
                    lbSettingValue.Visibility = Visibility.Visible;
                    System.Windows.Data.Binding b47 = new System.Windows.Data.Binding("SettingsBindObj.AllowSettingsFromPropertyFiles");
                    b47.Source = this.DataContext;
                    b47.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    lbSettingValue.SetBinding(System.Windows.Controls.ContentControl.ContentProperty, b47);
                    break;
            }
        }

        /// <summary>
        /// Hooked to the control's Loaded event, which runs after SetBindings has normally been
        /// called, so it can react to the warning texts that SetBindings or XAML supplied.
        /// </summary>
        private void settingsEntryUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Guards against attaching the handlers again on a later Loaded; without it each
            // reload would add another copy and every value change would run the check several
            // times.
            if (!this.clickEventWasHooked)
            {
                // The flag is set only inside this branch, so it records that the stepper handler
                // was attached; the checkbox handlers below are added on the same pass.
                if (numericStepper != null)
                {
                    numericStepper.ValueChanged += NumericStepper_ValueChanged;
                    clickEventWasHooked = true;
                }
                // Checked re-runs the limit check and Unchecked shows the unchecked text, so
                // toggling the box switches between the two messages.
                checkBox.Checked += CheckBox_Checked;
                checkBox.Unchecked += CheckBox_Unchecked;
            }
            // Shows the unchecked warning at load time for a row whose checkbox starts cleared,
            // since no Unchecked event fires for the initial bound value.
            if(!String.IsNullOrEmpty(warningTextDisableCheckbox) && !checkBox.IsChecked.Value)
            {
                this.warningTextBox.Text = this.warningTextDisableCheckbox;
                // Setting the property resizes the row to 70 and shows the box.
                this.SetWarningTextVisibility = true;
            }
        }

        /// <summary>
        /// Shows the unchecked text when one is configured; a row without one hides the warning,
        /// which also clears a limit warning left from before.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(warningTextDisableCheckbox))
            {
                this.warningTextBox.Text = this.warningTextDisableCheckbox;
                this.SetWarningTextVisibility = true;
            } else
            {
                this.SetWarningTextVisibility = false;
            }
        }

        /// <summary>
        /// Checking the box does not hide the warning directly; CheckForLimits decides. Unchecked
        /// left text in warningTextBox, so the check's non-empty gate passes and a value within the
        /// limits hides the warning.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckForLimits();
        }

        /// <summary>
        /// Runs on every stepper change, including changes from the binding when the settings
        /// object updates, so the warning follows the value whatever caused it.
        /// </summary>
        private void NumericStepper_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            CheckForLimits();
        }

        /// <summary>
        /// Acts only when warningTextBox holds some text and the stepper is visible. The text is
        /// non-empty once a warning text has been set or Unchecked has run, so rows that never get
        /// warning texts skip the check. Example: upper "500", lower "0", value 600 gives 500 &lt;
        /// 600, so the limit text is shown at height 70; value 300 matches neither side and the
        /// warning is hidden.
        /// </summary>
        private void CheckForLimits()
        {
            // Check of ValueChange or CheckBox is the attachment-upper-limit and it is visible
            if (!String.IsNullOrEmpty(this.warningTextBox.Text) && this.numericStepper.Visibility == Visibility.Visible)
            {
                // Int32.Parse throws for the default "" or any non-numeric limit. The catch
                // swallows it and the warning stays as it was, so a row whose limits are never set
                // keeps its current warning state.
                try
                {
                    // The cast reaches IntegerUpDown.Value, a nullable int. When it is null, both
                    // lifted comparisons are false, so an empty stepper always counts as within
                    // the limits and hides the warning.
                    if (Int32.Parse(this.SetUpperLimit) < ((Xceed.Wpf.Toolkit.IntegerUpDown)this.numericStepper).Value || Int32.Parse(this.SetButtomLimit) > ((Xceed.Wpf.Toolkit.IntegerUpDown)this.numericStepper).Value)
                    {
                        // Overwrites whatever message the box held, for example the unchecked
                        // text, with the limit text.
                        this.warningTextBox.Text = this.warningTextLimitExceeds;
                        this.SetWarningTextVisibility = true;
                    }
                    else
                    {
                        // Hides the box but leaves its text, so the next CheckForLimits still
                        // passes the non-empty gate.
                        this.SetWarningTextVisibility = false;
                    }
                } catch (Exception) { /* this is ok, this function might get called before the SetUpperLimit is set */ }
            }
        }

        /// <summary>
        /// Empty callback: changing a limit does not re-run the check, so a new limit takes effect
        /// only on the next value change or checkbox check.
        /// </summary>
        private static void OnSetUpperLimitWarning(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Empty for the lower limit as well, with the same delay before a new value is used.
        /// </summary>
        private static void OnSetButtomLimitWarning(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The single place that applies the warning layout: a visible warning gives the row height
        /// 70 for the extra line, otherwise it goes back to 35 and the box is collapsed so it takes
        /// no space.
        /// </summary>
        private void OnSetWarningTextVisibility(bool value)
        {
            if(value == true)
            {
                this.settingsEntryUserControl.Height = 70;
                this.warningTextBox.Visibility = Visibility.Visible;
            } else
            {
                this.settingsEntryUserControl.Height = 35;
                this.warningTextBox.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// CLR wrapper for the upper-limit dependency property; a null assignment is stored as "",
        /// which Int32.Parse rejects, so it behaves the same as an unset limit.
        /// </summary>
        public String SetUpperLimit
        {
            get => (String)this.GetValue(SetUpperLimitWarningProperty);
            set => SetValue(SetUpperLimitWarningProperty, value ?? "");
        }

        /// <summary>
        /// Lower-limit wrapper with the same null-to-empty rule as SetUpperLimit.
        /// </summary>
        public String SetButtomLimit
        {
            get => (String)this.GetValue(SetButtomLimitWarningProperty);
            set => SetValue(SetButtomLimitWarningProperty, value ?? "");
        }

        /// <summary>
        /// A plain CLR property, not a dependency property, so it cannot be a binding target; only
        /// this class's code drives it.
        /// </summary>
        public Boolean SetWarningTextVisibility
        {
            get
            {
                // Reading the property also re-applies the height and box visibility for the
                // current value.
                this.OnSetWarningTextVisibility(this._SetWarningTextVisibility);
                return this._SetWarningTextVisibility;
            }
            set
            {
                // Storing the value first means the layout call below uses the new state.
                this._SetWarningTextVisibility = value;
                this.OnSetWarningTextVisibility(this._SetWarningTextVisibility);
            }
        }

        /// <summary>
        /// Setting this runs OnSetTextChangedForLimit, so assigning it in XAML gives a row the
        /// limit text without any SetBindings case.
        /// </summary>
        public String SetWarningTextLimitExceeds
        {
            get => (String)this.GetValue(SetWarningLimitsExceedsTextProperty);
            set => SetValue(SetWarningLimitsExceedsTextProperty, value);
        }

        /// <summary>
        /// Setting this runs OnSetTextChangedForCheckboxDisabling, which makes the text the
        /// unchecked message and puts it into the box at once.
        /// </summary>
        public String SetWarningTextDisableCheckbox
        {
            get => (String)this.GetValue(SetWarningDisabledTextProperty);
            set => SetValue(SetWarningDisabledTextProperty, value);
        }
        
        /// <summary>
        /// Updates both the field and the visible box. Writing the box only fills its text and
        /// leaves its visibility alone, but the non-empty text lets CheckForLimits act on later
        /// changes.
        /// </summary>
        private static void OnSetTextChangedForLimit(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SettingEntry se = d as SettingEntry;
            // Both change callbacks write to the same warningTextBox, so whichever text was set
            // last shows until a handler replaces it.
            se.warningTextBox.Text = e.NewValue.ToString();
            se.warningTextLimitExceeds = e.NewValue.ToString();
        }

        private static void OnSetTextChangedForCheckboxDisabling(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Mirrors the limit callback but fills the field used by Loaded and
            // CheckBox_Unchecked.
            SettingEntry se = d as SettingEntry;
            se.warningTextBox.Text = e.NewValue.ToString();
            se.warningTextDisableCheckbox = e.NewValue.ToString();
        }

        /// <summary>
        /// Lets a click on the label toggle the checkbox, which raises Checked or Unchecked and so
        /// runs the same warning logic as clicking the box itself.
        /// </summary>
        private void lbSettingName_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Rows that use only a value label keep the checkbox hidden, so clicks on their labels
            // change nothing.
            if(checkBox.Visibility == Visibility.Visible)
            {
                // Negating a nullable bool leaves null as null, so an indeterminate checkbox stays
                // indeterminate; true and false flip as expected.
                checkBox.IsChecked = !checkBox.IsChecked;
            }
        }
    }
}
