using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using com.milato.cs4outlook.Annotations;
using com.milato.cs4outlook.commands.transfermanager;
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.models.main;
using NLog;

namespace com.milato.cs4outlook.viewmodels
{
    public class WPFSubpaneHostExplorerViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// This pattern matches every address, including an empty one.
        /// </summary>
        private const string Wildcard = ".*";
        private static Logger _log = LogManager.GetCurrentClassLogger();
        private Visibility _showCircularProgressBarOnDownloadView;
        private bool _showDownloadButtonChecked;
        private bool _showUploadButtonChecked;
        private Visibility _showDownloadManagerView;
        private Visibility _showUploadManagerView;
        private Visibility _showAllDownloadsButtonVisible;
        private Visibility _showAllUploadsButtonVisible;
        private int _selectedAccountIndex;
        private ObservableCollection<TransferUploadInfoObj> _listOfUploadsBound;
        private ObservableCollection<TransferDownloadInfoObj> _listOfDownloadsBound;
        private Regex filterRegex;

        public bool HideCompletedDownloads { get; private set; }

        public int? MaxListSize { get; private set; }

        public string CircularProgressBarInfoText
        {
            get => _circularProgressBarInfoText;
            set
            {
                _circularProgressBarInfoText = value;
                OnPropertyChanged("CircularProgressBarInfoText");
            }
        }

        public Visibility ShowCircularProgressBarOnDownloadView
        {
            get
            {
                return _showCircularProgressBarOnDownloadView;
            }
            set
            {
                _showCircularProgressBarOnDownloadView = value;
                OnPropertyChanged("ShowCircularProgressBarOnDownloadView");
            }
        }

        /// <summary>
        /// Determines that the read only property <see cref="ShowDownloadManagerView"/> will change.
        /// On "true" it will automatically set <see cref="ShowUploadButtonChecked"/> to false if <see cref="ShowUploadButtonChecked"/> is true.
        /// Note only one can be true!
        /// </summary>
        public bool ShowDownloadButtonChecked {
            get => _showDownloadButtonChecked;
            set {
                _showDownloadButtonChecked = value;
                if (value)
                {
                    // Checking one button unchecks the other. Unchecking does not check the other,
                    // so both can be false.
                    ShowUploadButtonChecked = false;
                }

                OnPropertyChanged("ShowDownloadButtonChecked");
            }
        }

        /// <summary>
        /// Determines that the read only property <see cref="ShowUploadManagerView"/> will change.
        /// On "true" it will automatically set <see cref="ShowDownloadButtonChecked"/> to false if <see cref="ShowDownloadButtonChecked"/> is true.
        /// Note only one can be true!
        /// </summary>
        public bool ShowUploadButtonChecked {
            get => _showUploadButtonChecked;
            set {
                _showUploadButtonChecked = value;
                if (value)
                {
                    ShowDownloadButtonChecked = false;
                }

                OnPropertyChanged("ShowUploadButtonChecked");
            }
        }

        /// <summary>
        /// The visibility of the download manager, determines which manager will be visible (download or upload)
        /// </summary>
        public Visibility ShowDownloadManagerView {
            get => _showDownloadManagerView;
            set {
                // Only Visible triggers the switch. Collapsing the other view does not recurse,
                // because only a Visible value does.
                if (value == Visibility.Visible) {
                    ShowUploadManagerView = Visibility.Collapsed;
                    ShowDownloadButtonChecked = true;
                    // The choice is stored as 0 for downloads, the page number ShowTransManager
                    // takes, so the last view can be restored later.
                    if (PersistentDataModelUserSettings.Instance != null) {
                        PersistentDataModelUserSettings.Instance.LastTransferManagerView = 0; // 0 == show the download view
                    }
                }
                _showDownloadManagerView = value;
                OnPropertyChanged("ShowDownloadManagerView");
            }
        }

        /// <summary>
        /// The visibility of the upload manager, determines which manager will be visible (download or upload)
        /// </summary>
        public Visibility ShowUploadManagerView {
            get => _showUploadManagerView;
            set {
                // This mirrors the download view and stores 1 for uploads.
                if (value == Visibility.Visible) {
                    ShowDownloadManagerView = Visibility.Collapsed;
                    ShowUploadButtonChecked = true;
                    if (PersistentDataModelUserSettings.Instance != null) {
                        PersistentDataModelUserSettings.Instance.LastTransferManagerView = 1; // 1 == show the upload view
                    }
                }
                _showUploadManagerView = value;

                OnPropertyChanged("ShowUploadManagerView");
            }
        }

        /// <summary>
        /// Indicates wether the "show all download button" should be visible or not
        /// </summary>
        public Visibility ShowAllDownloadsButtonVisible
        {
            get => _showAllDownloadsButtonVisible;
            set
            {
                _showAllDownloadsButtonVisible = value;

                OnPropertyChanged("ShowAllDownloadsButtonVisible");
            }
        }

        /// <summary>
        /// Indicates wether the "show all uploads button" should be visible or not
        /// </summary>
        public Visibility ShowAllUploadsButtonVisible
        {
            get => _showAllUploadsButtonVisible;
            set
            {
                _showAllUploadsButtonVisible = value;

                OnPropertyChanged("ShowAllUploadsButtonVisible");
            }
        }

        /// <summary>
        /// A list of all registered accounts (emails).
        /// </summary>
        public ObservableCollection<string> AvailableAccounts { get; private set; }

        /// <summary>
        /// Index 0 always means "all accounts" and yields the match-everything pattern, whatever
        /// string AvailableAccounts holds at 0. Any higher index returns the account string, which
        /// MatchRegex matches as literal text, unanchored and case-insensitive. So an address only
        /// has to contain that text to match.
        /// </summary>
        public string GetSelectedAccountValue => SelectedAccountIndex > 0 ? AvailableAccounts[SelectedAccountIndex] : Wildcard;

        /// <summary>
        /// The complete resource list for downloads containing all download listings
        /// </summary>
        public ObservableCollection<TransferDownloadInfoObj> ListDownloadsResource { get; private set; }

        /// <summary>
        /// The complete resource list for uploads containing all upload listings
        /// </summary>
        public ObservableCollection<TransferUploadInfoObj> ListUploadsResource { get; private set; }

        /// <summary>
        /// A filtered list for downloads containing all download listings depending on a filter
        /// </summary>
        public ObservableCollection<TransferDownloadInfoObj> ListDownloadsFiltered { get; private set; }

        /// <summary>
        /// A filtered list for uploads containing all upload listings depending on a filter
        /// </summary>
        public ObservableCollection<TransferUploadInfoObj> ListUploadsFiltered { get; private set; }

        /// <summary>
        /// Determines wether the account selection combo box should be visible or not.
        /// Calculates it internally only if the account count is greater than 1.
        /// </summary>
        public Visibility ShowAccountSelectionCombobox {
            get {
                // The account selection is shown only when there are at least two entries.
                if (AvailableAccounts.Count > 1)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public int SelectedAccountIndex {
            get => _selectedAccountIndex;
            set {
                _selectedAccountIndex = value;
                OnPropertyChanged("SelectedAccountIndex");
            }
        }

        /// <summary>
        /// Contains a subset of the upload list, is feeded with items of <see cref="ListUploadsResource"/>.
        /// </summary>
        public ObservableCollection<TransferUploadInfoObj> ListOfUploadsBound {
            get => _listOfUploadsBound;
            set {
                _listOfUploadsBound = value;
                OnPropertyChanged("ListOfUploadsBound");
            }
        }

        /// <summary>
        /// Contains a subset of the download list, is feeded with items of <see cref="ListDownloadsResource"/>.
        /// </summary>
        public ObservableCollection<TransferDownloadInfoObj> ListOfDownloadsBound {
            get => _listOfDownloadsBound;
            set {
                _listOfDownloadsBound = value;
                OnPropertyChanged("ListOfDownloadsBound");
            }
        }

        private string _circularProgressBarInfoText = "";
        /// <summary>
        /// This starts at the wildcard, so selecting index 0 before any filter pass causes no
        /// refilter.
        /// </summary>
        private string _selectedValueTmp = Wildcard;

        public WPFSubpaneHostExplorerViewModel(ObservableCollection<TransferDownloadInfoObj> listDownloadsResource, ObservableCollection<TransferUploadInfoObj> listUploadsResource, ObservableCollection<string> availableAccounts, int? maxListSize, bool hideCompletedDownloads, int viewState) {
            // These are assigned before the null checks, so a failing constructor has already
            // stored the arguments.
            MaxListSize = maxListSize;
            ListDownloadsResource = listDownloadsResource;
            ListUploadsResource = listUploadsResource;
            SelectedAccountIndex = 0;

            try
            {
                // Any exception here is reported through ControllerExceptionsStatic and then
                // rethrown, so construction fails.
                if (listUploadsResource == null) throw new System.NullReferenceException(nameof(listUploadsResource));
                if (listDownloadsResource == null) throw new System.NullReferenceException(nameof(listDownloadsResource));
                if (availableAccounts == null) throw new System.NullReferenceException(nameof(availableAccounts));

                ListUploadsResource = listUploadsResource;
                ListDownloadsResource = listDownloadsResource;
                // The bound lists start as capped views of the full lists, with no account filter,
                // which matches index 0.
                ListOfUploadsBound = GetListOfElementsConsiderMaxItemView(ListUploadsResource);
                ListOfDownloadsBound = GetListOfElementsConsiderMaxItemView(ListDownloadsResource);
                AvailableAccounts = availableAccounts;
                HideCompletedDownloads = hideCompletedDownloads;

                AccountSelectionChangedCommand = new AccountSelectionChangedCommand(this);
                ShowAllDownloadsCommand = new ShowAllDownloadsCommand(this);
                ShowAllUploadsCommand = new ShowAllUploadsCommand(this);
                DeleteUploadListCommand = new DeleteUploadListCommand(this);
                HideCompletedDownloadsCommand = new HideCompletedDownloadsCommand(this);
                ShowDownloadManagerCommand = new ShowDownloadManagerCommand(this);
                ShowUploadManagerCommand = new ShowUploadManagerCommand(this);
                // Both singleton lists feed the same handler, which tells uploads and downloads
                // apart by the item type.
                DynamicDataModelTransferManagerList.Instance.ListOfDownloads.CollectionChanged += NewResourceListElementAdded;
                DynamicDataModelTransferManagerList.Instance.ListOfUploads.CollectionChanged += NewResourceListElementAdded;

                ShowCircularProgressBarOnDownloadView = Visibility.Collapsed;

                // 0 selects the download view and any other value the upload view. These are the
                // same numbers the view setters store in LastTransferManagerView.
                if (viewState == 0) 
                {
                    ShowDownloadManagerView = Visibility.Visible;
                } else {
                    ShowUploadManagerView = Visibility.Visible;
                }                

                // This runs after the bound lists exist, because it only touches items in
                // ListOfDownloadsBound.
                HideCompletedDownloadsFromDownloadList(HideCompletedDownloads);
                CheckShowAllButtonVisibility();
            }
            catch (System.Exception e)
            {
                ControllerExceptionsStatic.ProcessException(e, null);
                throw;
            }
        }

        /// <summary>
        /// The command which determines what happens when the selected account is changed.
        /// </summary>
        public ICommand AccountSelectionChangedCommand { get; }

        /// <summary>
        /// The command which determines what happens when the "show all downloads" is triggered.
        /// </summary>
        public ICommand ShowAllDownloadsCommand { get; }

        /// <summary>
        /// The command which determines what happens when the "show all uploads" is triggered.
        /// </summary>
        public ICommand ShowAllUploadsCommand { get; }

        /// <summary>
        /// The command which determines what happens when the "clear upload list" is clicked.
        /// </summary>
        public ICommand DeleteUploadListCommand { get; }

        /// <summary>
        /// The command which determines what happens when the "hide completed downloads" is clicked.
        /// </summary>
        public ICommand HideCompletedDownloadsCommand { get; }

        /// <summary>
        /// The command which determines what happens when the "show download manager" is clicked.
        /// </summary>
        public ICommand ShowDownloadManagerCommand { get; }

        /// <summary>
        /// The command which determines what happens when the "show upload manager" is clicked.
        /// </summary>
        public ICommand ShowUploadManagerCommand { get; }

        /// <summary>
        /// Will clear the complete^ list AND the bound list of all downloaded files. <br/>
        /// 
        /// ^Independent of account filter (complete list).
        /// </summary>
        internal void ClearResourceListDownload()
        {
            ListDownloadsResource.Clear();
            // When no cap applies, the bound list is the resource list, and this second Clear
            // finds it already empty.
            ListOfDownloadsBound.Clear();
            CheckShowAllButtonVisibility();
        }

        /// <summary>
        /// Will clear the complete^ list AND the bound list of all uploaded files. <br/>
        /// Used internally by <see cref="DeleteUploadListCommand"/>.
        /// 
        /// ^Independent of account filter (complete list).
        /// </summary>
        internal void ClearResourceListUpload()
        {
            ListUploadsResource.Clear();
            ListOfUploadsBound.Clear();
            CheckShowAllButtonVisibility();
            
            var localAppDataFolder = ControllerSystemIOStatic.GetAppDataFolder();
            var pendingEmailsPath = Path.Combine(localAppDataFolder, "pending-emails");
            // Clearing the upload history also removes the pending-emails folder under app data,
            // with all its contents.
            if (Directory.Exists(pendingEmailsPath)) Directory.Delete(pendingEmailsPath, true);
        }

        /// <summary>
        /// Hides or shows the completed or expired downloads of the bound download list and stores the state. <br/>
        /// Used internally by <see cref="HideCompletedDownloadsCommand"/>.
        /// </summary>
        public void HideCompletedDownloadsFromDownloadList(bool state) {
            try
            {
                // Only items in the bound list are changed, so completed downloads outside the cap
                // keep their flag. ToList is needed because ForEach is a List method.
                ListOfDownloadsBound.Where(item => item.DataDownloaded || item.DownloadExpired).ToList().ForEach(item => item.IsInvisibleInSideBar = state);
                // If saving throws, the exception is only logged and the user setting below is not
                // stored.
                ControllerSystemIOStatic.SaveTransferHistory();
                if (PersistentDataModelUserSettings.Instance != null) PersistentDataModelUserSettings.Instance.HideCompletedDownloads = state;
            }
            catch (System.Exception e)
            {
                _log.Error(e, "Hide Completed Transfer Exception");
            }
        }

        /// <summary>
        /// Sets the new resource list - when factory was initialized before.<br/>
        /// Seldom used, is mainly feeded on constructor usage.
        /// </summary>
        /// <param name="collection">The new resource list to be bound</param>
        internal void SetNewDownloadResourceList(ObservableCollection<TransferDownloadInfoObj> collection)
        {
            if (collection == null)
            {
                _log.Warn("The list of downloads is null. The download transfer manager view will not be feeded.");
                return;
            }

            ListDownloadsResource = collection;
            Filter();
        }

        /// <summary>
        /// Will select the complete download list and update the <see cref="ShowAllDownloadsButtonVisible"/>
        /// </summary>
        internal void ShowAllDownloads()
        {
            // With an account selected, this relies on Filter having filled ListDownloadsFiltered.
            // Otherwise the bound list becomes the resource list itself.
            ListOfDownloadsBound = SelectedAccountIndex > 0 ? ListDownloadsFiltered : ListDownloadsResource;
            CheckShowAllButtonVisibility();
        }
        
        /// <summary>
        /// Will select the complete upload list and update the <see cref="ShowAllUploadsButtonVisible"/>
        /// </summary>
        internal void ShowAllUploads()
        {
            // Same rule as for downloads: the filtered list needs Filter to have run, and with no
            // account selected the resource instance is bound.
            ListOfUploadsBound = SelectedAccountIndex > 0 ? ListUploadsFiltered : ListUploadsResource;
            CheckShowAllButtonVisibility();
        }

        private void CheckShowAllButtonVisibility()
        {
            if (SelectedAccountIndex > 0)
            {
                // The "show all" button is hidden when the bound list already holds as many items
                // as its source. If both are null, the counts compare equal and the button is
                // hidden.
                ShowAllUploadsButtonVisible = ListOfUploadsBound?.Count == ListUploadsFiltered?.Count ? Visibility.Collapsed : Visibility.Visible;
                ShowAllDownloadsButtonVisible = ListOfDownloadsBound?.Count == ListDownloadsFiltered?.Count ? Visibility.Collapsed : Visibility.Visible;
            }
            else
            {
                ShowAllUploadsButtonVisible = ListOfUploadsBound?.Count == ListUploadsResource?.Count ? Visibility.Collapsed : Visibility.Visible;
                ShowAllDownloadsButtonVisible = ListOfDownloadsBound?.Count == ListDownloadsResource?.Count ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Callback method from the <see cref="DynamicDataModelTransferManagerList"/> for new list items to be used by the transfer manager.
        /// This is calling internally <see cref="AddElementToResourceList"/> when the <see cref="NotifyCollectionChangedEventArgs"/> has the state "Add"
        /// and <see cref="RemoveElementToResourceList"/> when it has the state "Remove".
        /// </summary>
        /// <param name="sender">Contains all items of either the download or the upload list</param>
        /// <param name="e">The change event of the list</param>
        internal void NewResourceListElementAdded(object sender, System.EventArgs e)
        {
            // Only Add and Remove actions are handled. Replace, Move and Reset are ignored.
            if (e is NotifyCollectionChangedEventArgs eventArgs)
            {
                if (eventArgs.Action == NotifyCollectionChangedAction.Add)
                {

                    // A null or empty sender is logged and ignored, because there is no item to
                    // take.
                    if (sender == null || !((System.Collections.Generic.IEnumerable<ITransferInfoObject>) sender).Any())
                    {
                        _log.Warn("Up- or download list does not contain a transfer object.");
                        return;
                    }

                    // The first element of the sender is taken as the newly added item, so
                    // additions are expected at index 0 of the source collection. The sender must
                    // be castable to IEnumerable<ITransferInfoObject>, or the cast throws.
                    var actualTransferInfoObject = ((System.Collections.Generic.IEnumerable<ITransferInfoObject>) sender).First();
                    AddElementToResourceList(actualTransferInfoObject);           
                } else if (eventArgs.Action == NotifyCollectionChangedAction.Remove) 
                {
                    RemoveElementToResourceList(sender);
                }
            }
        }

        /// <summary>
        /// Adds a new item to the resource list, can be either a up- or downloadinfoobject. 
        /// </summary>
        /// <param name="item">The new actual item to be added, can be either a up- or downloadinfoobject.</param>
        internal void AddElementToResourceList(object item)
        {
            // The item goes on top of the bound list without the account filter or MaxListSize
            // being applied. Contains keeps it from appearing twice. Showing the matching manager
            // view switches the pane to the view of the new transfer.
            if (item is TransferUploadInfoObj newUploadObject && !ListOfUploadsBound.Contains(newUploadObject))
            {
                ShowUploadManagerView = Visibility.Visible;
                ListOfUploadsBound.Insert(0, newUploadObject);
            }
            else if (item is TransferDownloadInfoObj newDownloadObject && !ListOfDownloadsBound.Contains(newDownloadObject))
            {
                ShowDownloadManagerView = Visibility.Visible;
                ListOfDownloadsBound.Insert(0, newDownloadObject);
            }
        }

        internal void RemoveElementToResourceList(object sender)
        {
            // A removal takes the sender as the new resource list and rebuilds all filtered and
            // bound lists. A remove raised by either list refreshes both views.
            if (sender is ObservableCollection<TransferDownloadInfoObj> downloadCollection) ListDownloadsResource = downloadCollection;
            else if (sender is ObservableCollection<TransferUploadInfoObj> uploadCollection) ListUploadsResource = uploadCollection;

            Filter();
        }

        /// <summary>
        /// Use this if list bound list creations before setting it to <see cref="ListDownloadsResource"/> and <see cref="ListUploadsResource"/><br/>
        /// Return new observable collection with the subset of the value set in <see cref="MaxListSize"/>.
        /// Thereby the two lists will contain the subset of possible entries in view only.
        /// </summary>
        /// <typeparam name="T">Must be Either <see cref="TransferDownloadInfoObj"/> or <see cref="TransferUploadInfoObj"/>, because of BindingLists.</typeparam>
        /// <param name="listOfElements">The actual list of elments to be binded</param>
        /// <returns>The bindable observable collection of the appropriate type</returns>
        internal ObservableCollection<T> GetListOfElementsConsiderMaxItemView<T>(ObservableCollection<T> listOfElements)
        {
            // MaxListSize null or not positive returns the same instance, so the bound list and
            // its source are one collection. A positive cap returns a new collection of the first
            // items by position: 10 items with MaxListSize 3 give those at index 0, 1 and 2.
            if (MaxListSize != null && MaxListSize > 0) return new ObservableCollection<T>(listOfElements.Where(x => listOfElements.IndexOf(x) < MaxListSize));
            return listOfElements;
        }

        internal void StartFilterProcess() {
            // Refiltering happens only when the selected account value changed, compared without
            // case.
            if (!_selectedValueTmp.Equals(GetSelectedAccountValue, System.StringComparison.OrdinalIgnoreCase)) Filter();
        }

        private void Filter() {
            // This is recorded before filtering, so StartFilterProcess can skip a repeat of the
            // same selection.
            _selectedValueTmp = GetSelectedAccountValue;
            ListDownloadsFiltered = FilterResourceList(ListDownloadsResource, GetSelectedAccountValue);
            ListUploadsFiltered = FilterResourceList(ListUploadsResource, GetSelectedAccountValue);
            // The bound lists are rebuilt from the filtered lists and capped again, which drops
            // any earlier "show all" expansion. That is why button visibility is recomputed
            // afterwards.
            ListOfUploadsBound = GetListOfElementsConsiderMaxItemView(ListUploadsFiltered);
            ListOfDownloadsBound = GetListOfElementsConsiderMaxItemView(ListDownloadsFiltered);
            CheckShowAllButtonVisibility();
        }

        /// <summary>
        /// Filters the actual resource list by value of <see cref="GetSelectedAccountValue"/> (or regex pattern).
        /// </summary>
        /// <param name="observableCollection">The complete resource list for downloads or uploads</param>
        /// <param name="pattern"><see cref="GetSelectedAccountValue"/> or regeix pattern</param>
        /// <typeparam name="T">Must be Either <see cref="TransferDownloadInfoObj"/> or <see cref="TransferUploadInfoObj"/>, because of BindingLists.</typeparam>
        /// <returns>A filtered bindable observable collection of the appropriate type</returns>
        private ObservableCollection<T> FilterResourceList<T>(ObservableCollection<T> observableCollection, string pattern) where T : ITransferInfoObject {
            var filteredList = new ObservableCollection<T>(observableCollection.Where(x => MatchRegex(pattern, x.FilterAddress)));
            return filteredList;
        }

        private bool MatchRegex(string pattern, string value) {
            // The compiled regex is cached and rebuilt only when the pattern text differs from the
            // cached one. A filter pass therefore compiles at most once.
            var regexPattern = pattern == Wildcard ? pattern : Regex.Escape(pattern);
            if (filterRegex == null || !filterRegex.ToString().Equals(regexPattern)) filterRegex = new Regex(regexPattern, RegexOptions.IgnoreCase);
            return filterRegex.Match(value).Success;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
