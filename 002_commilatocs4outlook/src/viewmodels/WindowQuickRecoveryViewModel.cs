/*
 * Drives a multi-page WPF dialog for recovering a QUICK state. The constructor validates its
 * inputs, reads which recovery routes the supplied recovery information allows, and exposes them
 * as bindable properties that raise PropertyChanged. Pages are held as NavigationState entries in
 * a view chain that always starts with the options page and ends with one detail page for the
 * chosen route: administrator, other client, or start from scratch. NextPage and PreviousPage move
 * an index through that chain, and ExecuteNavigation swaps the page and rebinds both window
 * buttons. CloseRecoveryDialogWithResult reads the last chain entry to decide whether to reset the
 * state on the server or to take the result from the token input view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using com.milato.cs4outlook.Annotations;
using com.milato.cs4outlook.commands.quick;
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.models.emailclassification;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.views.quickrecovery;
using com.milato.cs4outlook.windows;
using NLog;
using Tomers.WPF.Localization;

namespace com.milato.cs4outlook.viewmodels 
{
    /// <summary>
    /// Needs the window passed to the constructor, because navigation writes straight to its
    /// PageTransitionControl and its two buttons.
    /// </summary>
    internal class WindowQuickRecoveryViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Used only by ExecuteNavigation, to log navigation failures as warnings.
        /// </summary>
        private Logger log = LogManager.GetCurrentClassLogger();

        #region public properties

        /// <summary>
        /// A flag to declare whether the user reset the QUICK state (physically deleting files).
        /// </summary>
        public bool QuickWasReset { get; private set; }

        /// <summary>
        /// A flag to declare whether the option "Start from Scratch" is shown.
        /// </summary>
        public Visibility ShowStartFromScratch { get; private set; }

        /// <summary>
        /// The specific <see cref="AccountSettingsObj"/>.
        /// </summary>
        public AccountSettingsObj AccountSettingsObj { get; set; }


        /// <summary>
        /// SetViewChain writes this backing field directly, so changes made there raise no
        /// PropertyChanged; the same holds for the client and admin flags below.
        /// </summary>
        private bool _scratchRecoveryChecked;
        /// <summary>
        /// A flag, whether the recovery via scratch is checked.
        /// </summary>
        public bool ScratchRecoveryChecked
        {
            get => _scratchRecoveryChecked;
            private set
            {
                _scratchRecoveryChecked = value;
                OnPropertyChanged(nameof(ScratchRecoveryChecked));
            }
        }

        private bool _clientRecoveryChecked;
        /// <summary>
        /// A flag, whether the recovery via another client is checked.
        /// </summary>
        public bool ClientRecoveryChecked
        {
            get => _clientRecoveryChecked;
            private set
            {
                _clientRecoveryChecked = value;
                OnPropertyChanged(nameof(ClientRecoveryChecked));
            }
        }

        private bool _adminRecoveryChecked;
        /// <summary>
        /// A flag, whether the recovery via contacting the administrator is checked.
        /// </summary>
        public bool AdminRecoveryChecked
        {
            get => _adminRecoveryChecked;
            private set
            {
                _adminRecoveryChecked = value;
                OnPropertyChanged(nameof(AdminRecoveryChecked));
            }
        }

        private string _adminInformation;
        /// <summary>
        /// The information about the administrative recovery contact details.
        /// </summary>
        public string AdminInformation
        {
            get => _adminInformation;
            private set
            {
                _adminInformation = value;
                OnPropertyChanged(nameof(AdminInformation));
            }
        }

        private ObservableCollection<QuickRecoveryClientInformation>
            _clientInformation;
        /// <summary>
        /// The information to the other quick enabled clients..
        /// </summary>
        public ObservableCollection<QuickRecoveryClientInformation>
            ClientInformation 
        {
            get => _clientInformation;
            private set
            {
                _clientInformation = value;
                OnPropertyChanged(nameof(ClientInformation));
            }
        }

        /// <summary>
        /// The constructor rejects values of zero or less, so after a successful construction this
        /// is positive.
        /// </summary>
        private int _recoveryCodeLength;

        /// <summary>
        /// The expected length of the recovery code.
        /// </summary>
        public int RecoveryCodeLength
        {
            get => _recoveryCodeLength;
            private set
            {
                _recoveryCodeLength = value;
                OnPropertyChanged(nameof(RecoveryCodeLength));
            }
        }

        /// <summary>
        /// Filled in the constructor with only the account's upper-case e-mail address, so it holds
        /// a single entry.
        /// </summary>
        private ObservableCollection<string> _accountEmailList;

        /// <summary>
        /// All associate account datasets.
        /// </summary>
        public ObservableCollection<string> AccountEmailList
        {
            get => _accountEmailList;
            private set
            {
                _accountEmailList = value;
                OnPropertyChanged(nameof(AccountEmailList));
            }
        }

        /// <summary>
        /// Index 0 selects that single entry; the value is not checked against the list.
        /// </summary>
        public int AccountEmailListSelectedIndex { get; set; } = 0;

        /// <summary>
        /// Set true only when the recovery information carries non-empty admin contact details;
        /// otherwise it stays false.
        /// </summary>
        private bool _adminRecoveryAvailable;

        /// <summary>
        /// Supported recovery option (by administrator).
        /// </summary>
        public bool AdminRecoveryAvailable
        {
            get => _adminRecoveryAvailable;
            private set
            {
                _adminRecoveryAvailable = value;
                OnPropertyChanged(nameof(AdminRecoveryAvailable));
            }
        }

        /// <summary>
        /// Set true only when at least one QUICK-enabled client is listed.
        /// </summary>
        private bool _clientRecoveryAvailable;

        /// <summary>
        /// Supported recovery option (by client).
        /// </summary>
        public bool ClientRecoveryAvailable
        {
            get => _clientRecoveryAvailable;
            private set
            {
                _clientRecoveryAvailable = value;
                OnPropertyChanged(nameof(ClientRecoveryAvailable));
            }
        }

        /// <summary>
        /// Always set true in the constructor, whatever showStartFromScratch is; that argument only
        /// drives ShowStartFromScratch's visibility.
        /// </summary>
        private bool _fromScratchRecoveryAvailable;

        /// <summary>
        /// Supported recovery option (by scratch).
        /// </summary>
        public bool FromScratchRecoveryAvailable
        {
            get => _fromScratchRecoveryAvailable;
            private set
            {
                _fromScratchRecoveryAvailable = value;
                OnPropertyChanged(nameof(FromScratchRecoveryAvailable));
            }
        }

        #endregion

        #region user control view

        /// <summary>
        /// Ordered pages the dialog walks through; SetViewChain rebuilds it, and element 0 is
        /// always _options.
        /// </summary>
        private List<NavigationState> _viewChain;

        private WindowQuickRecovery _windowQuickRecovery;
        /// <summary>
        /// Index into _viewChain of the page on screen: 0 is the options page, 1 the detail page of
        /// the chosen route.
        /// </summary>
        private int _currentPage;

        /// <summary>
        /// The four pages are built once per InitiateNavigationStates call and reused whenever
        /// SetViewChain rebuilds the chain.
        /// </summary>
        private NavigationState _options;
        private NavigationState _admin;
        private NavigationState _client;
        private NavigationState _scratch;

        /// <summary>
        /// Builds the page states with translated button captions, defaults the chain to the
        /// administrator route and shows the page at currentPage (0 from the constructor, the
        /// options page). This runs before the availability flags are known; SetRecoverySelection
        /// later swaps the chain's detail page without changing the page shown.
        /// </summary>
        private void InitiateNavigationStates(WindowQuickRecovery windowQuickRecovery, 
            int currentPage = 0)
        {
            _windowQuickRecovery = windowQuickRecovery;
            _currentPage = currentPage;

            // Keeps an existing list on a repeat call; SetViewChain clears it in any case.
            if (_viewChain == null)
                _viewChain = new List<NavigationState>();

            _options = new NavigationState(
                new ViewRecoveryOptions(),
                LanguageDictionary.Current.Translate<string>("QuickCancelBtn", "Content"),
                CustomCommandsQuick.CancelCommand,
                LanguageDictionary.Current.Translate<string>("QuickNextBtn", "Content"),
                CustomCommandsQuick.NextCommand
            );

            _admin = new NavigationState(
                new ViewAdministratorRecovery(),
                LanguageDictionary.Current.Translate<string>("QuickBackBtn", "Content"),
                CustomCommandsQuick.PreviousCommand,
                LanguageDictionary.Current.Translate<string>("QuickCloseBtn", "Content"),
                CustomCommandsQuick.OkCommand
            );

            _client = new NavigationState(
                new ViewClientRecovery(),
                LanguageDictionary.Current.Translate<string>("QuickBackBtn", "Content"),
                CustomCommandsQuick.PreviousCommand,
                LanguageDictionary.Current.Translate<string>("QuickCloseBtn", "Content"),
                CustomCommandsQuick.OkCommand
            );

            // On the scratch page the left button, captioned No, steps back to the options, and
            // the right one, captioned Yes, confirms through the Ok command.
            _scratch = new NavigationState(
                new ViewScratchRecovery(),
                LanguageDictionary.Current.Translate<string>("QuickNoBtn", "Content"),
                CustomCommandsQuick.PreviousCommand,
                LanguageDictionary.Current.Translate<string>("QuickYesBtn", "Content"),
                CustomCommandsQuick.OkCommand
            );

            // Must come before ExecuteNavigation, which indexes into the chain.
            SetViewChain(ViewChainStates.Administrator);

            ExecuteNavigation(_currentPage);
        }

        /// <summary>
        /// Chooses its branch by the chain's last entry, that is by the selected route, not by the
        /// page currently shown.
        /// </summary>
        public void CloseRecoveryDialogWithResult(WindowQuickRecovery windowQuickRecovery)
        {
            if (_viewChain[_viewChain.Count - 1].Control is ViewScratchRecovery)
            {
                try
                {
                    // Builds a client token for the account and resets the server-side state with
                    // it; any failure is rethrown wrapped in a generic message, leaving
                    // QuickWasReset false and the window open.
                    var token = ControllerServerIOStatic.GenerateClient(AccountSettingsObj);
                    ControllerServerIOStatic.ResetQuickState(token);
                    QuickWasReset = true;
                }
                catch (Exception e)
                {
                    throw new Exception("QUICK state reset failed.", e);
                }

                // A null result marks a reset rather than a recovery; the window is then closed
                // explicitly.
                if (windowQuickRecovery != null) 
                    windowQuickRecovery.DialogResult = null;
                windowQuickRecovery?.Close();
            }
            else
            {
                try
                {
                    // For the client and administrator routes the outcome comes from the token
                    // input view's view model; if no such view is found, the dialog result is left
                    // unchanged. Failures, including a DataContext of another type, are rethrown
                    // wrapped.
                    var control =
                        windowQuickRecovery
                            .FindChild<ViewRecoveryTokenInput>();
                    if (control != null)
                        if (windowQuickRecovery != null)
                            windowQuickRecovery.DialogResult = 
                                ((RecoveryTokenInputViewModel) control.DataContext)
                                .RecoverWasSuccessful;
                }
                catch (Exception e)
                {
                    throw new Exception(
                        "QUICK activation failed. " +
                        "Please reopen the Transfer-Dialog." , e);
                }
            }
        }

        /// <summary>
        /// Sets the initial recovery selection
        /// </summary>
        private void SetRecoverySelection()
        {
            // Priority is client, then administrator, then scratch. For example, with clients
            // listed and admin details present, the client route wins. The property assignment
            // raises PropertyChanged; SetViewChain then rewrites the backing fields quietly to the
            // same outcome.
            if (_clientRecoveryAvailable)
            {
                ClientRecoveryChecked = true;
                SetViewChain(ViewChainStates.Client);
            }
            else if (_adminRecoveryAvailable)
            {
                AdminRecoveryChecked = true;
                SetViewChain(ViewChainStates.Administrator);
            }
            else
            {
                ScratchRecoveryChecked = true;
                SetViewChain(ViewChainStates.Scratch);
            }
        }

        /// <summary>
        /// Rebuilds the chain as options plus the page for the given route, clears all three
        /// checked fields without notification and sets the matching one. Any state other than
        /// Scratch or Client falls back to Administrator. It does not touch _currentPage or the
        /// page on screen.
        /// </summary>
        public void SetViewChain(ViewChainStates viewChainState)
        {
            _viewChain.Clear();
            _viewChain.Add(_options);

            _scratchRecoveryChecked = false;
            _clientRecoveryChecked = false;
            _adminRecoveryChecked = false;
            
            if (viewChainState == ViewChainStates.Scratch)
            {
                _scratchRecoveryChecked = true;
                _viewChain.Add(_scratch);
            }
            else if (viewChainState == ViewChainStates.Client)
            {
                _clientRecoveryChecked = true;
                _viewChain.Add(_client);
            }
            else
            {
                _adminRecoveryChecked = true;
                _viewChain.Add(_admin);
            }
        }

        /// <summary>
        /// With the two-entry chain, page 0 moves to page 1, and on page 1 the call does nothing.
        /// </summary>
        public void NextPage()
        {
            // Check if there is another page available, if not, do nothing.
            if (_currentPage < _viewChain.Count-1)
            {
                _currentPage = _currentPage + 1;
                ExecuteNavigation(_currentPage);
            }
        }

        /// <summary>
        /// Mirrors NextPage: page 1 goes back to page 0, and on page 0 the call does nothing.
        /// </summary>
        public void PreviousPage()
        {
            // Check if there is another page available, if not, do nothing.
            if (_currentPage > 0)
            {
                _currentPage = _currentPage - 1;
                ExecuteNavigation(_currentPage);
            }
        }

        /// <summary>
        /// Method that shows the page at the given index and sets up its buttons.
        /// </summary>
        private void ExecuteNavigation(int index)
        {
            // Exceptions from indexing the chain, showing the page or setting the buttons are
            // caught and logged as a warning, so a navigation failure never reaches the caller.
            try
            {
                if (index >= 0 && !(index > _viewChain.Count))
                {
                    var navigationState = _viewChain[index];

                    // Setting the new content of the dialog pagecontrol
                    _windowQuickRecovery.PageTransitionControl.ShowPage(navigationState.Control);

                    // Set up the buttons above
                    _windowQuickRecovery.ButtonRight.Content = navigationState.ButtonRight;
                    // Caption and command come from the same state, so each button's text and
                    // action change together.
                    _windowQuickRecovery.ButtonRight.Command = navigationState.CommandRight;

                    _windowQuickRecovery.ButtonLeft.Content = navigationState.ButtonLeft;
                    _windowQuickRecovery.ButtonLeft.Command = navigationState.CommandLeft;
                }
            }
            catch (Exception e)
            {
                log.Warn(e, "Could not execute navigation!");
            }
        }

        #endregion

        /// <summary>
        /// Any failure here, including the argument checks, is handed to
        /// ControllerExceptionsStatic.ProcessException and not rethrown, so the caller still
        /// receives an instance.
        /// </summary>
        public WindowQuickRecoveryViewModel(
            WindowQuickRecovery  windowQuickRecovery,
            AccountSettingsObj accountSettingsObj,
            QuickRecoveryInformation quickRecoveryInformation,
            bool showStartFromScratch = true)
        {
            try
            {
                if (windowQuickRecovery == null) throw new NullReferenceException(nameof(windowQuickRecovery));
                if (accountSettingsObj == null) throw new NullReferenceException(nameof(accountSettingsObj));
                if (quickRecoveryInformation == null) throw new NullReferenceException(nameof(quickRecoveryInformation));
                // A zero or negative code length is rejected before any state is set.
                if (quickRecoveryInformation.RecoveryCodeLength <= 0) 
                    throw new ArgumentException("The expected length of the activation code can not be zero.");

                ShowStartFromScratch = showStartFromScratch
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                AccountSettingsObj = accountSettingsObj;


                // Follows the null checks because it needs the window; it shows the options page
                // right away.
                InitiateNavigationStates(windowQuickRecovery);

                if (AccountEmailList == null)
                    AccountEmailList =
                        new ObservableCollection<string>();
                AccountEmailList.Add(accountSettingsObj.EMailAddressUpperCase);

                // A null or empty client list leaves client recovery unavailable and
                // ClientInformation null.
                if (quickRecoveryInformation?.QuickEnabledClients?.Count > 0)
                {
                    ClientRecoveryAvailable = true;
                    ClientInformation = quickRecoveryInformation.QuickEnabledClients;
                }

                if (!string.IsNullOrEmpty(quickRecoveryInformation?.AdminContactDetails))
                {
                    AdminRecoveryAvailable = true;
                    AdminInformation = quickRecoveryInformation.AdminContactDetails;
                }

                FromScratchRecoveryAvailable = true;

                if (quickRecoveryInformation != null)
                    RecoveryCodeLength = quickRecoveryInformation.RecoveryCodeLength;

                // Runs last because it depends on the availability flags set above.
                SetRecoverySelection();
            }
            catch (Exception e)
            {
                ControllerExceptionsStatic.ProcessException(e);
            }
        }

        #region NotifyProperty
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        
    }
}
