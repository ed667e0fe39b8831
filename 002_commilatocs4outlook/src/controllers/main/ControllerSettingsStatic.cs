/*
 * Keeps a per-account table of add-in settings, keyed by account e-mail address. The table starts
 * from built-in defaults, is merged with option values fetched from the account's server, and is
 * copied to and from one shared binding object used by the settings view.
 * GenerateDefaultSettingsForEachMailAccount must run before any other step, because every later
 * lookup indexes SettingsList by address and setting name. Server loads run on BackgroundWorker
 * threads and share the SettingsSyncIsBusy flag, so only one load is meant to run at a time. Most
 * paths end by recomputing the global log level from all accounts.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Cryptshare.API;

using NLog;

using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.models.settingsdialog.dataobjects;

namespace com.milato.cs4outlook.controllers.main
{
    /// <summary>
    /// Static helper class with no instance state. Its data lives in the DynamicDataModelSettings
    /// and PersistentDataModelUserSettings singletons, plus the private logger and lock declared at
    /// the end.
    /// </summary>
    class ControllerSettingsStatic
    {
        /// <summary>
        /// Seeds default settings for every known Outlook account on the calling thread. It then
        /// starts one background worker that fetches server settings for each configured user
        /// account in turn. The method returns without waiting for that worker.
        /// </summary>
        public static void LoadServerSettingsOnStartupAsync()
        {
            log.Trace("Start to load settings on startup ...");
            // One worker is created on every call, even when there are no user accounts. In that
            // case it is never started, so neither its DoWork nor its RunWorkerCompleted handler
            // ever runs.
            BackgroundWorker loadServerSettingsStartupWorker = new BackgroundWorker();

            // Must come before ProcessSettings runs. ProcessSettingsHelper indexes SettingsList by
            // address and setting name, and that indexing fails for any account that has no entry
            // yet.
            GenerateDefaultSettingsForEachMailAccount();

            // With zero user accounts there is nothing to fetch. The busy flag then stays
            // untouched and the defaults just generated are the only settings in place.
            if (PersistentDataModelUserSettings.Instance.UserAccounts.Count > 0)
            {
                loadServerSettingsStartupWorker.DoWork += (sender, e) =>
                {
                    log.Trace("Start the background-worker to load settings ...");

                    // Set on the worker thread once DoWork starts. While it is true,
                    // LoadServerSettingsAsync returns at once without starting a load of its own.
                    DynamicDataModelSettings.Instance.SettingsSyncIsBusy = true;

                    // Accounts are fetched one after another on the same worker thread. A failure
                    // in one account is caught inside ProcessSettings, so the loop continues with
                    // the next account.
                    foreach (var accSettingsObj in PersistentDataModelUserSettings.Instance.UserAccounts)
                    {
                        ProcessSettings(accSettingsObj);
                    }
                };

                // RunWorkerAsync returns at once. The server calls run on a thread-pool thread
                // while startup goes on.
                loadServerSettingsStartupWorker.RunWorkerAsync();
            }

            // The completion handler clears the busy flag on every outcome. Only the success
            // branch recomputes the global log level from the freshly merged settings.
            loadServerSettingsStartupWorker.RunWorkerCompleted += (sender, e) =>
            {
                if (e.Cancelled)
                {
                    log.Trace("Canceled the background-worker to load settings on startup!");
                }
                else if (e.Error != null)
                {
                    log.Error(e.Error, "Failed to load settings on startup!");
                }
                else
                {
                    // Server values may have changed logLevel for some account, so the active
                    // logging level is derived again from the whole table.
                    CheckIfLoggingWasActivatedInSomeAccounts();

                    log.Trace("Stopped the background-worker to load settings on startup.");
                }

                // Reached on cancel, on error and on success alike. This keeps a failed startup
                // load from blocking later calls to LoadServerSettingsAsync.
                DynamicDataModelSettings.Instance.SettingsSyncIsBusy = false;
            };

            // Logged when the worker has been started, not when it has finished; the server work
            // may still be running.
            log.Trace("Finished load settings on startup.");
        }

        /// <summary>
        /// Reloads one account's server settings in the background. When the load ends, it
        /// refreshes the settings-view binding object and reports through Callback: true for a
        /// completed run, false for cancel or error. If a load is already marked busy, it returns
        /// at once and Callback is never called.
        /// </summary>
        public static void LoadServerSettingsAsync(AccountSettingsObj accSettingsObj, Action<bool> Callback = null)
        {
            // The lock orders concurrent callers around the busy check and the worker start. The
            // busy flag itself is only set later, inside DoWork on the worker thread.
            lock (_loadServerSettingsAsyncLock)
            {
                // An early return here leaves the caller without any callback. A caller that waits
                // for Callback has to handle this case separately.
                if (DynamicDataModelSettings.Instance.SettingsSyncIsBusy)
                {
                    return;
                }

                // A new worker per request. Its handlers capture accSettingsObj and Callback, so
                // each request completes with its own account and callback.
                BackgroundWorker loadServerSettingsWorker = new BackgroundWorker();

                loadServerSettingsWorker.DoWork += (sender, e) =>
                {
                    // The progress indicator is switched on from the worker thread. It is turned
                    // off again in OnCompletedWorkerForLoadServerSettings on every outcome.
                    PersistentDataModelUserSettings.Instance.CircularProgressBarIsVisible = true;

                    DynamicDataModelSettings.Instance.SettingsSyncIsBusy = true;

                    ProcessSettings(accSettingsObj);
                };

                // BackgroundWorker raises RunWorkerCompleted on the synchronization context
                // captured by RunWorkerAsync. On a UI thread, the binding-object update and
                // Callback therefore run on that UI thread.
                loadServerSettingsWorker.RunWorkerCompleted += (sender, e) =>
                {
                    OnCompletedWorkerForLoadServerSettings(accSettingsObj, Callback, e);
                };

                // Starting inside the lock means the next caller cannot enter until this worker
                // has been queued.
                loadServerSettingsWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Shared completion logic for LoadServerSettingsAsync. It logs the outcome, refreshes the
        /// view binding and the log level only on success, invokes the optional callback, and
        /// always resets the busy flag and the progress indicator.
        /// </summary>
        private static void OnCompletedWorkerForLoadServerSettings(AccountSettingsObj accSettingsObj, Action<bool> Callback, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                log.Trace("Canceled background-worker to load server settings!");

                // Callback is optional. A null Callback is simply skipped on each branch.
                if (Callback != null) Callback(false);
            }
            else if (e.Error != null)
            {
                log.Error(e.Error, "Failed to load server settings!");

                if (Callback != null) Callback(false);
            }
            else
            {
                log.Trace("Finished background-worker to load server settings.");

                // The binding object is filled only when the account has an address, because
                // ProcessBindObjectForSettingsView looks up SettingsList by that address.
                // ProcessSettings catches its own exceptions, so a failed server request also ends
                // up on this success branch and rebinds whatever values are already in the table.
                if (accSettingsObj.EMailAddress != null) ProcessBindObjectForSettingsView(accSettingsObj.EMailAddress);

                // Runs before Callback so the caller sees the logging level already updated.
                CheckIfLoggingWasActivatedInSomeAccounts();

                if (Callback != null) Callback(true);
            }

            // Both resets sit outside the outcome branches, so an error or a cancel never leaves
            // the view stuck in the busy state.
            DynamicDataModelSettings.Instance.SettingsSyncIsBusy = false;

            PersistentDataModelUserSettings.Instance.CircularProgressBarIsVisible = false;
        }

        /// <summary>
        /// Fetches the option values from the account's server and merges them into that account's
        /// entry in SettingsList. It does this one setting name at a time and uses only the names
        /// present in ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES. Every exception is passed to
        /// ControllerExceptionsStatic instead of being rethrown, so callers never see a failure
        /// from here.
        /// </summary>
        public static void ProcessSettings(AccountSettingsObj accSettingsObj)
        {
            try
            {
                log.Info("Start to load process settings...");

                // Without a server URL no client can be built. The account keeps its current
                // values and only a trace line is written.
                if (accSettingsObj.ServerUrl != null)
                {
                    // The client is built from the account object and then used for the single
                    // settings request on the next line.
                    var client = ControllerServerIOStatic.GenerateClient(accSettingsObj);

                    // The result maps option names to server values. Names that the server sends
                    // but that are missing from the default table are never read.
                    var serverSettings = ControllerServerIOStatic.GetClientSettingsFromServer(client);

                    // An empty reply leaves every local entry unchanged, including the
                    // IsInitialValue flags set when the defaults were generated.
                    if (serverSettings.Count > 0)
                    {
                        // Iterating the default table's keys, not the server's, limits the merge
                        // to settings the add-in knows. For each key, ProcessSettingsHelper skips
                        // it when the server did not send that name.
                        foreach (var value in ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES.Keys)
                        {
                            log.Trace("Server Settings Default Values: " + value);

                            ProcessSettingsHelper(serverSettings, accSettingsObj.EMailAddress, value);
                        }
                    }
                    else
                    {
                        log.Trace("Requested server settings have no values.");
                    }
                }
                else
                {
                    log.Trace("Failed to process server settings - Server url: {0} || Client store location: {1}", accSettingsObj.ServerUrl, PersistentDataModelUserSettings.Instance.ClientStoreLocation);
                }

                log.Trace("Finished to load process settings.");
            }
            catch (Exception e)
            {
                // Covers client creation, the server request and the merge. A failure partway
                // through leaves any settings merged before it in place.
                ControllerExceptionsStatic.ProcessException(e, "Process Settings Exception");
            }
        }

        /// <summary>
        /// Merges one server option named by value into the account's entry. The first branch
        /// handles a server that locks the option (restriction other than Editable) or an entry
        /// still holding its initial default. When allowSettingsFromPropertyFiles is false, that
        /// branch copies value, restriction and type from the server and clears IsInitialValue. The
        /// second branch handles an editable server option over an entry that is already
        /// initialized. There, a value the user could already edit is kept, and only the
        /// restriction and type are refreshed.
        /// </summary>
        private static void ProcessSettingsHelper(IDictionary<string, ServerOptionValue> serverSettings, string accountSmtp, string value)
        {
            log.Trace("Started Process Setting Helper ...");

            //NOTE This is very important because this is the list of supported settings
            if (!serverSettings.ContainsKey(value)) return;

            // Example: the server sends logLevel as Editable with "3" and the local entry still
            // has IsInitialValue true. The first branch is taken, the server's "3" replaces the
            // default, and the entry is no longer initial. On the next load the entry is no longer
            // initial, so an Editable server value reaches the else branch instead.
            if (serverSettings[value].Restriction != AddonOptionRestriction.Editable || DynamicDataModelSettings.Instance.SettingsList[accountSmtp][value].IsInitialValue)
            {
                log.Trace(value + " is not editable.");

                // The negation compares equal to true exactly when the server's
                // allowSettingsFromPropertyFiles converts to false. The key is read without a
                // ContainsKey check, so the server reply must contain it; otherwise the lookup
                // throws and ProcessSettings catches the exception. When the flag is true, this
                // branch changes nothing.
                if (!Convert.ToBoolean(serverSettings["allowSettingsFromPropertyFiles"].Value) == true)
                {
                    log.Trace("Serversettings allowSettingsFromPropertyFiles is false. Check if server settings are valid...");

                    // A false result means the entry has already been replaced with the built-in
                    // default, so the copy below is skipped.
                    if (CheckIfServerSettingsIsValid(serverSettings, accountSmtp, value))
                    {
                        log.Trace("Server Settings are valid!");

                        // All four fields are copied together, so the entry takes on the server's
                        // value and its lock state in one step. Clearing IsInitialValue sends
                        // later loads of an Editable option into the else branch.
                        DynamicDataModelSettings.Instance.SettingsList[accountSmtp][value].Value = serverSettings[value].Value;
                        DynamicDataModelSettings.Instance.SettingsList[accountSmtp][value].Restriction = serverSettings[value].Restriction;
                        DynamicDataModelSettings.Instance.SettingsList[accountSmtp][value].Type = serverSettings[value].Type;
                        DynamicDataModelSettings.Instance.SettingsList[accountSmtp][value].IsInitialValue = false;
                    }
                }
            }
            else
            {
                // Always true when reached: the else branch only runs when the restriction is
                // Editable and the entry is not initial.
                if (serverSettings[value].Restriction == AddonOptionRestriction.Editable)
                {
                    log.Trace(value + " is editable. Check if server settings are valid...");

                    if (CheckIfServerSettingsIsValid(serverSettings, accountSmtp, value))
                    {
                        log.Trace("Server Settings are valid!");

                        // Example: the user set keepIncomingAttachmentSizeMax to "20" while the
                        // option was Editable, and the server now sends "50", still Editable. The
                        // local "20" is kept. If the server had earlier locked the option as
                        // ReadOnly and now unlocks it, the server's "50" is taken instead.
                        if (DynamicDataModelSettings.Instance.SettingsList[accountSmtp][value].Restriction != AddonOptionRestriction.Editable)
                            DynamicDataModelSettings.Instance.SettingsList[accountSmtp][value].Value = serverSettings[value].Value;

                        // The restriction is refreshed even when the value is kept, so the
                        // settings view and SaveBindObject follow the server's current lock state.
                        DynamicDataModelSettings.Instance.SettingsList[accountSmtp][value].Restriction = serverSettings[value].Restriction;
                        DynamicDataModelSettings.Instance.SettingsList[accountSmtp][value].Type = serverSettings[value].Type;
                        DynamicDataModelSettings.Instance.SettingsList[accountSmtp][value].IsInitialValue = false;
                    }
                }
            }
        }

        /// <summary>
        /// Treats a server option as usable only when both the option and its Value are non-null.
        /// Otherwise it overwrites the account's entry with the built-in default for that name and
        /// returns false, so the caller copies nothing.
        /// </summary>
        private static bool CheckIfServerSettingsIsValid(IDictionary<string, ServerOptionValue> serverSettings, string accountSmtp, string value)
        {
            // serverSettings[value] is safe to index here because ProcessSettingsHelper has
            // already checked ContainsKey.
            if (serverSettings[value] == null || serverSettings[value].Value == null)
            {
                log.Warn("A received server value is not valid: {0}", value);

                log.Warn("Default value will be applied - Name: {0} || Value: {1} || Restriction: {2} || Type: {3}"
                    , value
                    , ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES[value].Value
                    , ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES[value].Restriction
                    , ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES[value].Type);

                //NOTE Do we have to apply to each email-account? For now I do
                DynamicDataModelSettings.Instance.SettingsList[accountSmtp][value] = ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES[value];

                // By this point the entry holds the default object, which carries the default's
                // own restriction and type.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Makes sure every known Outlook account, plus newSmtp when given, has an entry in
        /// SettingsList with all fourteen named settings. New accounts get a full default set
        /// flagged IsInitialValue. Existing entries with fewer keys than the default table are
        /// filled up without changing the values they already have. The global log level is
        /// recomputed at the end.
        /// </summary>
        public static void GenerateDefaultSettingsForEachMailAccount(string newSmtp = null)
        {
            log.Trace("Started to generate default settings for each email account...");

            // Paired with the UnRegisterMethod call at the end; both use the same empty string
            // argument.
            MethodTimeLogger.TimeLogger.RegisterMethod("");

            var fullAccounts = PersistentDataModelUserSettings.Instance.AvailableOutlookAccounts;

            // A non-null newSmtp is appended as another account before the loop, so it receives
            // defaults in the same pass.
            if (newSmtp != null)
            {
                fullAccounts.Add(new AccountListObj(newSmtp));
            }

            // A new account gets a fresh dictionary. An existing account is left as it is here and
            // only checked for missing keys below.
            foreach (var address in fullAccounts)
            {
                // Accounts that already have an entry keep their values and IsInitialValue flags,
                // so calling this method again does not reset earlier server merges.
                if (!DynamicDataModelSettings.Instance.SettingsList.ContainsKey(address.AccountEmail))
                {
                    log.Trace("Generate default settings for account: {0}", address.AccountEmail);

                    // Every read of the constant table gives new instances, so each account gets its
                    // own copies and setting IsInitialValue below marks only this account's entries.
                    var tmpVal = new SerializableDictionary<string, ServerOptionValue>
                    {
                        { "automaticVerificationTimespan", ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES["automaticVerificationTimespan"] },
                        { "showPaperclipHint", ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES["showPaperclipHint"] },
                        { "showTermsOfUse", ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES["showTermsOfUse"] },
                        { "storePasswords", ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES["storePasswords"] },
                        { "uiLanguagePreset", ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES["uiLanguagePreset"] },
                        { "recipientLanguagePreset", ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES["recipientLanguagePreset"] },
                        { "logLevel", ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES["logLevel"] },
                        { "uploadHistoryGracePeriod", ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES["uploadHistoryGracePeriod"] },
                        { "keepIncomingAttachmentSizeMax", ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES["keepIncomingAttachmentSizeMax"] },
                        { "keepIncomingAttachmentSizePrompt", ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES["keepIncomingAttachmentSizePrompt"] },
                        { "keepOutgoingAttachmentSizeMax", ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES["keepOutgoingAttachmentSizeMax"] },
                        { "keepOutgoingAttachmentSizePrompt", ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES["keepOutgoingAttachmentSizePrompt"] },
                        { "allowSettingsFromPropertyFiles", ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES["allowSettingsFromPropertyFiles"] },
                        { "forceCryptshareAttachmentSizeMin", ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES["forceCryptshareAttachmentSizeMin"] },
                    };

                    // Flagging every new entry as initial lets ProcessSettingsHelper overwrite
                    // these defaults with server values on the first load, even for options the
                    // server marks Editable.
                    foreach (var setting in tmpVal)
                    {
                        setting.Value.IsInitialValue = true;
                    }

                    // Add is only reached when ContainsKey was false, so it never meets a
                    // duplicate address.
                    DynamicDataModelSettings.Instance.SettingsList.Add(address.AccountEmail, tmpVal);
                }
                else
                    log.Trace("Default values available for {0}", address.AccountEmail);

                //NOTE FIX - hidden bug load settings from server didn't complete in two client - Last round load server settings ->
                if (DynamicDataModelSettings.Instance.SettingsList[address.AccountEmail].Count < ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES.Count)
                {

                    // Example: a stored entry that has only twelve of the fourteen names gets the
                    // two missing ones from the default table. The twelve existing values stay as
                    // they are, and the added entries keep whatever IsInitialValue the default
                    // table gives them.
                    log.Trace("Some values are missing for {0} - Start to complete values by default ...", address.AccountEmail);

                    // Each call adds its key only when the key is absent, so running these lines
                    // on a complete entry changes nothing.
                    AddSettingsKeyToDynamicDataModel("automaticVerificationTimespan", address.AccountEmail);
                    AddSettingsKeyToDynamicDataModel("showPaperclipHint", address.AccountEmail);
                    AddSettingsKeyToDynamicDataModel("showTermsOfUse", address.AccountEmail);
                    AddSettingsKeyToDynamicDataModel("storePasswords", address.AccountEmail);
                    AddSettingsKeyToDynamicDataModel("uiLanguagePreset", address.AccountEmail);
                    AddSettingsKeyToDynamicDataModel("recipientLanguagePreset", address.AccountEmail);
                    AddSettingsKeyToDynamicDataModel("logLevel", address.AccountEmail);
                    AddSettingsKeyToDynamicDataModel("uploadHistoryGracePeriod", address.AccountEmail);
                    AddSettingsKeyToDynamicDataModel("keepIncomingAttachmentSizeMax", address.AccountEmail);
                    AddSettingsKeyToDynamicDataModel("keepIncomingAttachmentSizePrompt", address.AccountEmail);
                    AddSettingsKeyToDynamicDataModel("keepOutgoingAttachmentSizeMax", address.AccountEmail);
                    AddSettingsKeyToDynamicDataModel("keepOutgoingAttachmentSizePrompt", address.AccountEmail);
                    AddSettingsKeyToDynamicDataModel("allowSettingsFromPropertyFiles", address.AccountEmail);
                    AddSettingsKeyToDynamicDataModel("forceCryptshareAttachmentSizeMin", address.AccountEmail);

                    log.Trace("Some values were missing - Finished to complete values by default.");
                }
            }

            // A new account's default logLevel counts toward the global log level straight away.
            CheckIfLoggingWasActivatedInSomeAccounts();

            MethodTimeLogger.TimeLogger.UnRegisterMethod("");

            log.Trace("Finished to generate default settings.");
        }

        /// <summary>
        /// Inserts the default table's value for keyName into the account's entry only when that
        /// name is missing; an existing value is never replaced. The account's entry must already
        /// exist.
        /// </summary>
        private static void AddSettingsKeyToDynamicDataModel(string keyName, string accountEmail)
        {
            // Indexing by accountEmail assumes the caller has already created the account's entry,
            // as GenerateDefaultSettingsForEachMailAccount does just before this call.
            if (!DynamicDataModelSettings.Instance.SettingsList[accountEmail].ContainsKey(keyName))
            {
                DynamicDataModelSettings.Instance.SettingsList[accountEmail].Add(keyName, ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES[keyName]);
            }
        }

        /// <summary>
        /// Copies one account's settings into the shared SettingsBindObj for the settings view.
        /// Each value is read as a typed value through GetDictValue, and each restriction is turned
        /// into an enabled flag and a visible flag. ReadOnly gives disabled but visible, Hidden
        /// gives disabled and invisible, and any other restriction gives enabled and visible. An
        /// exception stops the remaining assignments and is only logged, so properties set before
        /// it keep their new values.
        /// </summary>
        public static void ProcessBindObjectForSettingsView(string smtpAddress)
        {
            try
            {
                log.Trace("Started to process binding object for settings view...");

                //NOTE automaticVerificationTimespan
                DynamicDataModelSettings.Instance.SettingsBindObj.AutomaticVerificationTimespan = DynamicDataModelSettings.Instance.GetDictValue<int>(smtpAddress, "automaticVerificationTimespan");
                // The checkbox state is derived from the number: any positive timespan counts as
                // switched on. Example: 0 gives false and 30 gives true.
                DynamicDataModelSettings.Instance.SettingsBindObj.AutomaticVerificationTimespanBool = DynamicDataModelSettings.Instance.SettingsBindObj.AutomaticVerificationTimespan > 0 ? true : false;

                // The same three-way mapping from restriction to enabled and visible repeats below
                // for each setting. Only allowSettingsFromPropertyFiles, at the end, gets no
                // flags.
                if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["automaticVerificationTimespan"].Restriction == AddonOptionRestriction.ReadOnly)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.AutomaticVerificationTimespanIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.AutomaticVerificationTimespanIsVisible = true;
                }
                else if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["automaticVerificationTimespan"].Restriction == AddonOptionRestriction.Hidden)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.AutomaticVerificationTimespanIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.AutomaticVerificationTimespanIsVisible = false;
                }
                else
                {
                    // Editable, and any restriction other than ReadOnly or Hidden, leaves the
                    // control usable.
                    DynamicDataModelSettings.Instance.SettingsBindObj.AutomaticVerificationTimespanIsEnabled = true;
                    DynamicDataModelSettings.Instance.SettingsBindObj.AutomaticVerificationTimespanIsVisible = true;
                }

                //NOTE showPaperclipHint
                DynamicDataModelSettings.Instance.SettingsBindObj.ShowPaperclipHint = DynamicDataModelSettings.Instance.GetDictValue<bool>(smtpAddress, "showPaperclipHint");

                if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["showPaperclipHint"].Restriction == AddonOptionRestriction.ReadOnly)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.ShowPaperclipHintIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.ShowPaperclipHintIsVisible = true;
                }
                else if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["showPaperclipHint"].Restriction == AddonOptionRestriction.Hidden)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.ShowPaperclipHintIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.ShowPaperclipHintIsVisible = false;
                }
                else
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.ShowPaperclipHintIsEnabled = true;
                    DynamicDataModelSettings.Instance.SettingsBindObj.ShowPaperclipHintIsVisible = true;
                }

                //NOTE showTermsOfUse
                DynamicDataModelSettings.Instance.SettingsBindObj.ShowTermsOfUse = DynamicDataModelSettings.Instance.GetDictValue<bool>(smtpAddress, "showTermsOfUse");

                if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["showTermsOfUse"].Restriction == AddonOptionRestriction.ReadOnly)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.ShowTermsOfUseIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.ShowTermsOfUseIsVisible = true;
                }
                else if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["showTermsOfUse"].Restriction == AddonOptionRestriction.Hidden)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.ShowTermsOfUseIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.ShowTermsOfUseIsVisible = false;
                }
                else
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.ShowTermsOfUseIsEnabled = true;
                    DynamicDataModelSettings.Instance.SettingsBindObj.ShowTermsOfUseIsVisible = true;
                }

                //NOTE storePasswords
                DynamicDataModelSettings.Instance.SettingsBindObj.StorePasswords = DynamicDataModelSettings.Instance.GetDictValue<bool>(smtpAddress, "storePasswords");

                if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["storePasswords"].Restriction == AddonOptionRestriction.ReadOnly)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.StorePasswordsIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.StorePasswordsIsVisible = true;
                }
                else if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["storePasswords"].Restriction == AddonOptionRestriction.Hidden)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.StorePasswordsIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.StorePasswordsIsVisible = false;
                }
                else
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.StorePasswordsIsEnabled = true;
                    DynamicDataModelSettings.Instance.SettingsBindObj.StorePasswordsIsVisible = true;
                }

                //NOTE uiLanguagePreset
                DynamicDataModelSettings.Instance.SettingsBindObj.UiLanguagePreset = DynamicDataModelSettings.Instance.GetDictValue<string>(smtpAddress, "uiLanguagePreset");

                if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["uiLanguagePreset"].Restriction == AddonOptionRestriction.ReadOnly)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.UiLanguagePresetIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.UiLanguagePresetIsVisible = true;
                }
                else if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["uiLanguagePreset"].Restriction == AddonOptionRestriction.Hidden)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.UiLanguagePresetIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.UiLanguagePresetIsVisible = false;
                }
                else
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.UiLanguagePresetIsEnabled = true;
                    DynamicDataModelSettings.Instance.SettingsBindObj.UiLanguagePresetIsVisible = true;
                }

                //NOTE recipientLanguagePreset
                DynamicDataModelSettings.Instance.SettingsBindObj.RecipientLanguagePreset = DynamicDataModelSettings.Instance.GetDictValue<string>(smtpAddress, "recipientLanguagePreset");

                if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["recipientLanguagePreset"].Restriction == AddonOptionRestriction.ReadOnly)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.RecipientLanguagePresetIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.RecipientLanguagePresetIsVisible = true;
                }
                else if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["recipientLanguagePreset"].Restriction == AddonOptionRestriction.Hidden)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.RecipientLanguagePresetIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.RecipientLanguagePresetIsVisible = false;
                }
                else
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.RecipientLanguagePresetIsEnabled = true;
                    DynamicDataModelSettings.Instance.SettingsBindObj.RecipientLanguagePresetIsVisible = true;
                }

                //NOTE logLevel
                DynamicDataModelSettings.Instance.SettingsBindObj.LogLevel = DynamicDataModelSettings.Instance.GetDictValue<int>(smtpAddress, "logLevel");

                if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["logLevel"].Restriction == AddonOptionRestriction.ReadOnly)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.LogLevelIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.LogLevelIsVisible = true;
                }
                else if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["logLevel"].Restriction == AddonOptionRestriction.Hidden)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.LogLevelIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.LogLevelIsVisible = false;
                }
                else
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.LogLevelIsEnabled = true;
                    DynamicDataModelSettings.Instance.SettingsBindObj.LogLevelIsVisible = true;
                }

                //NOTE uploadHistoryGracePeriod
                DynamicDataModelSettings.Instance.SettingsBindObj.UploadHistoryGracePeriod = DynamicDataModelSettings.Instance.GetDictValue<int>(smtpAddress, "uploadHistoryGracePeriod");
                // As with the timespan, only a value above zero switches the grace-period option
                // on.
                DynamicDataModelSettings.Instance.SettingsBindObj.UploadHistoryGracePeriodBool = DynamicDataModelSettings.Instance.SettingsBindObj.UploadHistoryGracePeriod > 0 ? true : false;

                if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["uploadHistoryGracePeriod"].Restriction == AddonOptionRestriction.ReadOnly)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.UploadHistoryGracePeriodIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.UploadHistoryGracePeriodIsVisible = true;
                }
                else if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["uploadHistoryGracePeriod"].Restriction == AddonOptionRestriction.Hidden)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.UploadHistoryGracePeriodIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.UploadHistoryGracePeriodIsVisible = false;
                }
                else
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.UploadHistoryGracePeriodIsEnabled = true;
                    DynamicDataModelSettings.Instance.SettingsBindObj.UploadHistoryGracePeriodIsVisible = true;
                }

                //NOTE keepIncomingAttachmentSizeMax
                DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizeMax = DynamicDataModelSettings.Instance.GetDictValue<int>(smtpAddress, "keepIncomingAttachmentSizeMax");
                // The size settings use -1 to mean switched off, so 0 already counts as on.
                // Example: -1 gives false, while 0 and 10 give true.
                DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizeMaxBool = DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizeMax > -1 ? true : false;

                if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["keepIncomingAttachmentSizeMax"].Restriction == AddonOptionRestriction.ReadOnly)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizeMaxIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizeMaxIsVisible = true;
                }
                else if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["keepIncomingAttachmentSizeMax"].Restriction == AddonOptionRestriction.Hidden)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizeMaxIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizeMaxIsVisible = false;
                }
                else
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizeMaxIsEnabled = true;
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizeMaxIsVisible = true;
                }

                //NOTE keepOutgoingAttachmentSizeMax
                DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizeMax = DynamicDataModelSettings.Instance.GetDictValue<int>(smtpAddress, "keepOutgoingAttachmentSizeMax");
                // Same -1 cutoff as the incoming size limit. SaveBindObject depends on this cutoff
                // when it turns -1 into 0.
                DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizeMaxBool = DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizeMax > -1 ? true : false;

                if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["keepOutgoingAttachmentSizeMax"].Restriction == AddonOptionRestriction.ReadOnly)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizeMaxIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizeMaxIsVisible = true;
                }
                else if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["keepOutgoingAttachmentSizeMax"].Restriction == AddonOptionRestriction.Hidden)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizeMaxIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizeMaxIsVisible = false;
                }
                else
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizeMaxIsEnabled = true;
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizeMaxIsVisible = true;
                }

                //NOTE keepIncomingAttachmentSizePrompt
                DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizePrompt = DynamicDataModelSettings.Instance.GetDictValue<int>(smtpAddress, "keepIncomingAttachmentSizePrompt");
                // A prompt threshold of 0 still counts as active under the greater-than-minus-one
                // test.
                DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizePromptBool = DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizePrompt > -1 ? true : false;

                if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["keepIncomingAttachmentSizePrompt"].Restriction == AddonOptionRestriction.ReadOnly)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizePromptIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizePromptIsVisible = true;
                }
                else if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["keepIncomingAttachmentSizePrompt"].Restriction == AddonOptionRestriction.Hidden)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizePromptIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizePromptIsVisible = false;
                }
                else
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizePromptIsEnabled = true;
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizePromptIsVisible = true;
                }

                //NOTE keepOutgoingAttachmentSizePrompt
                DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizePrompt = DynamicDataModelSettings.Instance.GetDictValue<int>(smtpAddress, "keepOutgoingAttachmentSizePrompt");
                DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizePromptBool = DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizePrompt > -1 ? true : false;

                if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["keepOutgoingAttachmentSizePrompt"].Restriction == AddonOptionRestriction.ReadOnly)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizePromptIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizePromptIsVisible = true;
                }
                else if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["keepOutgoingAttachmentSizePrompt"].Restriction == AddonOptionRestriction.Hidden)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizePromptIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizePromptIsVisible = false;
                }
                else
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizePromptIsEnabled = true;
                    DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizePromptIsVisible = true;
                }

                //NOTE forceCryptshareAttachmentSizeMin
                DynamicDataModelSettings.Instance.SettingsBindObj.ForceCryptshareAttachmentSizeMin = DynamicDataModelSettings.Instance.GetDictValue<int>(smtpAddress, "forceCryptshareAttachmentSizeMin");
                // Same -1 cutoff as the other size settings.
                DynamicDataModelSettings.Instance.SettingsBindObj.ForceCryptshareAttachmentSizeMinBool = DynamicDataModelSettings.Instance.SettingsBindObj.ForceCryptshareAttachmentSizeMin > -1 ? true : false;

                if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["forceCryptshareAttachmentSizeMin"].Restriction == AddonOptionRestriction.ReadOnly)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.ForceCryptshareAttachmentSizeMinIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.ForceCryptshareAttachmentSizeMinIsVisible = true;
                }
                else if (DynamicDataModelSettings.Instance.SettingsList[smtpAddress]["forceCryptshareAttachmentSizeMin"].Restriction == AddonOptionRestriction.Hidden)
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.ForceCryptshareAttachmentSizeMinIsEnabled = false;
                    DynamicDataModelSettings.Instance.SettingsBindObj.ForceCryptshareAttachmentSizeMinIsVisible = false;
                }
                else
                {
                    DynamicDataModelSettings.Instance.SettingsBindObj.ForceCryptshareAttachmentSizeMinIsEnabled = true;
                    DynamicDataModelSettings.Instance.SettingsBindObj.ForceCryptshareAttachmentSizeMinIsVisible = true;
                }

                //NOTE allowSettingsFromPropertyFiles
                DynamicDataModelSettings.Instance.SettingsBindObj.AllowSettingsFromPropertyFiles = DynamicDataModelSettings.Instance.GetDictValue<bool>(smtpAddress, "allowSettingsFromPropertyFiles");

                log.Trace("Finished to process binding object for settings view.");
            }
            catch (Exception e)
            {
                // The exception is not rethrown, so callers such as
                // OnCompletedWorkerForLoadServerSettings go on with a partly updated binding
                // object.
                log.Error(e, "Failed to process binding object for settings view!");
            }
        }

        /// <summary>
        /// Writes the binding object's current values back into the account's entry as strings.
        /// Only entries whose restriction is Editable change, because AddToDynamicModelSettingsList
        /// ignores the rest, and the global log level is recomputed afterwards. Only a
        /// NullReferenceException is caught here; a missing account or key surfaces as another
        /// exception type and reaches the caller.
        /// </summary>
        public static void SaveBindObject(string accountSmtp)
        {
            log.Trace("Start to save settings bind object...");
            log.Trace("Bind Smtp address: {0}", accountSmtp);

            try
            {
                // Numbers and booleans are stored through ToString. GetDictValue has to convert
                // them back when ProcessBindObjectForSettingsView next reads them.
                AddToDynamicModelSettingsList(accountSmtp, "automaticVerificationTimespan", DynamicDataModelSettings.Instance.SettingsBindObj.AutomaticVerificationTimespan.ToString());
                AddToDynamicModelSettingsList(accountSmtp, "showPaperclipHint", DynamicDataModelSettings.Instance.SettingsBindObj.ShowPaperclipHint.ToString());
                AddToDynamicModelSettingsList(accountSmtp, "showTermsOfUse", DynamicDataModelSettings.Instance.SettingsBindObj.ShowTermsOfUse.ToString());
                AddToDynamicModelSettingsList(accountSmtp, "storePasswords", DynamicDataModelSettings.Instance.SettingsBindObj.StorePasswords.ToString());
                // The language presets are already strings and are stored as they are, null
                // included.
                AddToDynamicModelSettingsList(accountSmtp, "uiLanguagePreset", DynamicDataModelSettings.Instance.SettingsBindObj.UiLanguagePreset);
                AddToDynamicModelSettingsList(accountSmtp, "recipientLanguagePreset", DynamicDataModelSettings.Instance.SettingsBindObj.RecipientLanguagePreset);
                AddToDynamicModelSettingsList(accountSmtp, "logLevel", DynamicDataModelSettings.Instance.SettingsBindObj.LogLevel.ToString());
                AddToDynamicModelSettingsList(accountSmtp, "uploadHistoryGracePeriod", DynamicDataModelSettings.Instance.SettingsBindObj.UploadHistoryGracePeriod.ToString());
                // A -1 value with the checkbox ticked is stored as "0". Reading it back then gives
                // a Bool of true under the greater-than-minus-one test in
                // ProcessBindObjectForSettingsView. Example: Max -1 and Bool true saves "0", Max
                // -1 and Bool false saves "-1", and Max 25 saves "25" whatever the Bool is.
                AddToDynamicModelSettingsList(accountSmtp, "keepIncomingAttachmentSizeMax", (DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizeMax == -1 && DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizeMaxBool != false) ? 0.ToString() : DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizeMax.ToString());
                AddToDynamicModelSettingsList(accountSmtp, "keepIncomingAttachmentSizePrompt", (DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizePrompt == -1 && DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizePromptBool != false) ? 0.ToString() : DynamicDataModelSettings.Instance.SettingsBindObj.KeepIncomingAttachmentSizePrompt.ToString());
                AddToDynamicModelSettingsList(accountSmtp, "keepOutgoingAttachmentSizeMax", (DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizeMax == -1 && DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizeMaxBool != false) ? 0.ToString() : DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizeMax.ToString());
                AddToDynamicModelSettingsList(accountSmtp, "keepOutgoingAttachmentSizePrompt", (DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizePrompt == -1 && DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizePromptBool != false) ? 0.ToString() : DynamicDataModelSettings.Instance.SettingsBindObj.KeepOutgoingAttachmentSizePrompt.ToString());
                // Only stored if the server left this option Editable; a locked value from the
                // server is kept.
                AddToDynamicModelSettingsList(accountSmtp, "allowSettingsFromPropertyFiles", DynamicDataModelSettings.Instance.SettingsBindObj.AllowSettingsFromPropertyFiles.ToString());
                // Same -1-to-0 rule as the other size settings, so a ticked checkbox survives a
                // save and reload.
                AddToDynamicModelSettingsList(accountSmtp, "forceCryptshareAttachmentSizeMin", (DynamicDataModelSettings.Instance.SettingsBindObj.ForceCryptshareAttachmentSizeMin == -1 && DynamicDataModelSettings.Instance.SettingsBindObj.ForceCryptshareAttachmentSizeMinBool != false) ? 0.ToString() : DynamicDataModelSettings.Instance.SettingsBindObj.ForceCryptshareAttachmentSizeMin.ToString());

                // A changed logLevel on an editable entry takes effect at once.
                CheckIfLoggingWasActivatedInSomeAccounts();
            }
            catch (NullReferenceException e)
            {
                // Only NullReferenceException is handled, for example from a null binding object.
                // The finishing trace line below still runs after it.
                log.Error(e, "Failed to save settings bind object!");
            }

            log.Trace("Finished to save settings bind object.");
        }

        /// <summary>
        /// Set the value of an entry if its restriction makes it editable
        /// </summary>
        /// <param name="accountSmtp"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        private static void AddToDynamicModelSettingsList(string accountSmtp, string key, string value)
        {
            // The indexers assume the account and the key already exist. The restriction check
            // means a server-locked or hidden value keeps the server's value even when the view
            // holds another one.
            if (DynamicDataModelSettings.Instance.SettingsList[accountSmtp][key].Restriction == AddonOptionRestriction.Editable)
            {
                DynamicDataModelSettings.Instance.SettingsList[accountSmtp][key].Value = value;
            }
        }

        /// <summary>
        /// Derives the global log level from all accounts. The first account in SettingsList's
        /// enumeration order with a logLevel above zero decides it. If no account has one, it is
        /// set to 0. Either value goes through ControllerLoggingStatic.MapLogLevel and is applied
        /// with SetLogging. Example: accounts with logLevel 0 and 3 give a global level of 3. With
        /// levels 2 and 4, the account enumerated first wins.
        /// </summary>
        public static void CheckIfLoggingWasActivatedInSomeAccounts()
        {
            // The initial Off is replaced on both exit paths before SetLogging is called.
            CryptshareLogLevel tmpLevel = CryptshareLogLevel.Off;

            log.Trace("Started to check gloable log-level by each account...");

            // Every account entry is checked, including accounts that have no configured server.
            foreach (KeyValuePair<string, SerializableDictionary<string, ServerOptionValue>> loggingDictEntry in DynamicDataModelSettings.Instance.SettingsList)
            {
                // Each entry must contain logLevel. GenerateDefaultSettingsForEachMailAccount
                // guarantees this for every account it creates.
                var loggingVal = DynamicDataModelSettings.Instance.GetDictValue<int>(loggingDictEntry.Key, "logLevel");

                // Zero and negative levels count as logging switched off, and the scan goes on to
                // the next account.
                if (loggingVal > 0)
                {
                    log.Trace("Found loglevel {0} in account {1}", loggingVal, loggingDictEntry.Key);

                    DynamicDataModelSettings.Instance.GlobLogLevel = loggingVal;

                    // The integer stored in GlobLogLevel is turned into a CryptshareLogLevel
                    // before it is applied.
                    tmpLevel = ControllerLoggingStatic.MapLogLevel(DynamicDataModelSettings.Instance.GlobLogLevel);

                    ControllerLoggingStatic.SetLogging(tmpLevel);

                    log.Trace("Finish to check gloable log-level by each account.");

                    // The early return stops the scan at the first active account, so later
                    // accounts with other levels are never read.
                    return;
                }
            }

            // Reached with no account enabling logging, including an empty SettingsList. Logging
            // is then applied with the mapped value of 0.
            DynamicDataModelSettings.Instance.GlobLogLevel = 0;

            tmpLevel = ControllerLoggingStatic.MapLogLevel(DynamicDataModelSettings.Instance.GlobLogLevel);

            ControllerLoggingStatic.SetLogging(tmpLevel);

            log.Trace("Finished to check gloable log-level by each account. No log activation found after reveiving server settings");
        }

        /// <summary>
        /// Helper to generate an AOV structure
        /// </summary>
        /// <param name="restriction"></param>
        /// <param name="type"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static ServerOptionValue GenerateAOV(AddonOptionRestriction restriction, AddonOptionType type, string value)
        {
            // Builds a standalone ServerOptionValue from a restriction, a type and a non-empty
            // value string.
            log.Debug("Started to generate AOV...");

            try
            {
                // Both null and "" are rejected with ArgumentNullException, so every returned
                // option carries a non-empty value.
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("value");

                // A fresh object on each call, so callers can change the result without affecting
                // other entries.
                var aov = new ServerOptionValue();

                aov.Restriction = restriction;
                aov.Type = type;
                aov.Value = value;

                return aov;
            }
            catch (Exception)
            {
                // The catch rethrows with the original stack trace, so callers receive the
                // ArgumentNullException unchanged.
                throw;
            }
        }



        /// <summary>
        /// Variables
        /// </summary>
        private static Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Lock object used only by LoadServerSettingsAsync to order its busy check and worker
        /// start; it is created once when the class is loaded.
        /// </summary>
        private static object _loadServerSettingsAsyncLock = new object();
    }
}
