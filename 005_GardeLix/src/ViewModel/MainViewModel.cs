/*
 * Drives the installer wizard window on top of the bootstrapper engine. It keeps one view model
 * per page in a map keyed by PageType, switches CurrentPage between them and offers a cached
 * button set for each page. It also subscribes to the engine's detect, plan and apply events and
 * turns them into State changes, package selections, progress values and further Plan or Apply
 * calls. Control runs from detection, through either an automatic plan or the user's buttons
 * ending in ProceedCommand, then OnPlanBegin and OnPlanComplete calling Apply, then the progress
 * handlers, and finally OnApplyComplete. Model.Canceled is shared between the cancel button and
 * the engine callbacks, and both sides read or change it under lock(this).
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using GardeLix.Command;
using GardeLix.Model;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using GardeLix.Resources;

namespace GardeLix.ViewModel
{
    /// <summary>
    /// Properties that forward to ProcessingPage raise no change event in this class, so any UI
    /// update for them has to come from the page object itself. Only State and CurrentPage (with
    /// Buttons) notify from here.
    /// </summary>
    public class MainViewModel : PropertyNotifyBase
    {
        #region Properties
        /// <summary>
        /// Engine callbacks write the current step text here. It lands on the processing page even
        /// while another page is current, so the text is already in place when that page is shown.
        /// Like every page accessor, this needs CreatePages to have run, because _pageMap is null
        /// before that.
        /// </summary>
        public string ActionMessage
        {
            get
            {
                return ProcessingPage.CurActionMessage;
            }
            set
            {
                ProcessingPage.CurActionMessage = value;
            }
        }

        /// <summary>
        /// Passed to Engine.Apply in OnPlanComplete as the parent window for the engine. It stays
        /// IntPtr.Zero until the view assigns it.
        /// </summary>
        public IntPtr ViewWindowHandle
        {
            set
            {
                _windowHandle = value;
            }
            get
            {
                return this._windowHandle;
            }
        }

        /// <summary>
        /// Captured from VBA.Model in the constructor. Much of the code below still reads VBA.Model
        /// directly rather than this property.
        /// </summary>
        public BAModel Model
        {
            private set;
            get;
        }

        /// <summary>
        /// Each page accessor looks the page up in _pageMap on every call and casts it with 'as'. A
        /// map entry of the wrong type would therefore give null rather than an exception.
        /// </summary>
        private WelcomePageViewModel WelcomePage
        {
            get
            {
                return GetPageByType(PageType.Welcome) as WelcomePageViewModel;
            }
        }

        private OptionPageViewModel OptionPage
        {
            get
            {
                return GetPageByType(PageType.Options) as OptionPageViewModel;
            }
        }

        private SummaryPageViewModel SummaryPage
        {
            get
            {
                return GetPageByType(PageType.Summary) as SummaryPageViewModel;
            }
        }

        private ProgressingPageViewModel ProcessingPage
        {
            get
            {
                return GetPageByType(PageType.Processing) as ProgressingPageViewModel;
            }
        }

        private FinalPageViewModel FinalPage
        {
            get
            {
                return GetPageByType(PageType.Final) as FinalPageViewModel;
            }
        }

        /// <summary>
        /// Raises a change event only when the value really changes. The value is written both from
        /// engine callbacks and from the command handlers, and it decides which welcome buttons are
        /// built and whether ProceedCommand can run.
        /// </summary>
        public InstallationState State
        {
            get
            {
                return _state;
            }
            set
            {
                if (_state != value)
                {
                    _state = value;
                    RaisePropertyChangedEvent("State");
                }
            }
        }

        /// <summary>
        /// Snapshot of State taken in OnPlanComplete just before State becomes Applying. OnError
        /// copies it back when error code 1223 arrives during apply, so State returns to the
        /// detected value it had before apply instead of staying at Applying.
        /// </summary>
        public InstallationState PreApplyState
        {
            private set;
            get;
        }

        /// <summary>
        /// This property and the progress properties below are thin pass-throughs to the processing
        /// page. Progress itself is derived in the cache and execute handlers as (CacheProgress +
        /// ExecuteProgress) / progressPhases.
        /// </summary>
        public string CurProcessingPkgName
        {
            get
            {
                return ProcessingPage.CurProcessingPkgName;
            }
            set
            {
                ProcessingPage.CurProcessingPkgName = value;
            }
        }

        public int CurComponentProgressPercentage
        {
            get
            {
                return ProcessingPage.CurComponentProgressPercentage;
            }
            set
            {
                ProcessingPage.CurComponentProgressPercentage = value;
            }
        }

        public int OverallProgressPercentage
        {
            get
            {
                return ProcessingPage.OverallProgressPercentage;
            }
            set
            {
                ProcessingPage.OverallProgressPercentage = value;
            }
        }

        public int CacheProgress
        {
            get
            {
                return ProcessingPage.CacheProgress;
            }
            set
            {
                ProcessingPage.CacheProgress = value;
            }
        }

        public int ExecuteProgress
        {
            get
            {
                return ProcessingPage.ExecuteProgress;
            }
            set
            {
                ProcessingPage.ExecuteProgress = value;
            }
        }

        public int Progress
        {
            get
            {
                return ProcessingPage.Progress;
            }
            set
            {
                ProcessingPage.Progress = value;
            }
        }

        /// <summary>
        /// The welcome page is shown only for an Install or Modify launch in full display. Every
        /// other combination starts directly on the processing page, for example Repair, Uninstall
        /// or Layout launches, or any launch in passive or quiet display. For instance, an
        /// Uninstall launch in full display starts on Processing, and OnDetectComplete then asks
        /// for confirmation in a message box.
        /// </summary>
        public void SetInitPage()
        {
            if ((Model.LaunchInAction == LaunchAction.Install || Model.LaunchInAction == LaunchAction.Modify) && Model.Display == Display.Full)
            {
                CurrentPage = WelcomePage;
            }
            else
            {
                CurrentPage = ProcessingPage;
            }
        }

        /// <summary>
        /// The private setter is the only way to change pages, so all navigation goes through the
        /// Move* helpers in this class. Setting the same page again does nothing and raises no
        /// events. Otherwise the old page gets OnLeavingPage before the new page gets
        /// OnEnteringPage.
        /// </summary>
        public ViewModelBase CurrentPage
        {
            get
            {
                return _currentPage;
            }
            private set
            {
                if (value == _currentPage)
                {
                    return;
                }

                if (_currentPage != null)
                {
                    _currentPage.OnLeavingPage();
                }

                _currentPage = value;

                if (_currentPage != null)
                {
                    _currentPage.OnEnteringPage();
                    VBA.LogStandard("[main] current page is " + _currentPage.PageType.ToString());
                }

                // Buttons is computed from CurrentPage.PageType, so it must be re-read whenever
                // the page changes.
                RaisePropertyChangedEvent("CurrentPage");
                RaisePropertyChangedEvent("Buttons");
            }
        }

        /// <summary>
        /// Picks the cached button list that matches the page type of CurrentPage. SetInitPage in
        /// the constructor guarantees CurrentPage is non-null before the view can bind to this. A
        /// page type outside the five handled here throws.
        /// </summary>
        public ReadOnlyCollection<CommandWrapper> Buttons
        {
            get
            {
                ReadOnlyCollection<CommandWrapper> rt = null;
                switch (CurrentPage.PageType)
                {
                case PageType.Welcome:
                    rt = WelcomePageButtons;
                    break;
                case PageType.Summary:
                    rt = SummaryPageButtons;
                    break;
                case PageType.Processing:
                    rt = ProgressPageButtons;
                    break;
                case PageType.Options:
                    rt = OptionPageButtons;
                    break;
                case PageType.Final:
                    rt = FinalPageButtons;
                    break;
                default:
                    throw new Exception(string.Format(Strings.CodingError, "page", "type"));
                }

                return rt;
            }
        }
        #endregion

        #region construct destruct
        /// <summary>
        /// Order matters here. The pages must exist before SetInitPage reads them.
        /// SetupBAEventHandler comes last, so any engine callback finds both the pages and State
        /// already set to Initializing. IsDetectComplete starts false and only the end of
        /// OnDetectComplete or its early-exit branches set it true.
        /// </summary>
        public MainViewModel()
            : base("Main Window")
        {
            IsDetectComplete = false;
            VBA.Model.OrderedClose = false;
            this.Model = VBA.Model;

            CreatePages();
            SetInitPage();

            SetupBAEventHandler();
        }
        #endregion

        #region create pages
        /// <summary>
        /// A new map is created on each call, with exactly one instance per page type. Only the
        /// welcome page gets a reference back to this view model.
        /// </summary>
        private void CreatePages()
        {
            _pageMap = new Dictionary<PageType, ViewModelBase>();
            _pageMap.Add(PageType.Welcome, new WelcomePageViewModel(this));
            _pageMap.Add(PageType.Options, new OptionPageViewModel());
            _pageMap.Add(PageType.Summary, new SummaryPageViewModel());
            _pageMap.Add(PageType.Processing, new ProgressingPageViewModel());
            _pageMap.Add(PageType.Final, new FinalPageViewModel());
        }
        #endregion
        #region helpers
        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a type that is not in the map.
        /// All five types used by the page accessors are added in CreatePages.
        /// </summary>
        private ViewModelBase GetPageByType(PageType type)
        {
            return _pageMap[type];
        }
        #endregion

        #region parse command line
        /// <summary>
        /// Scans every argument, so when InstallFolder= appears more than once, the last one wins.
        /// The prefix match ignores case, and the split stops at the first '=', so the folder value
        /// may itself contain '='. Path.Combine resolves a relative value against the current
        /// directory, while an absolute value replaces it. For example, with current directory
        /// C:\Temp, "installfolder=Apps\Tool" gives C:\Temp\Apps\Tool, "InstallFolder=D:\X" gives
        /// D:\X, and "InstallFolder=" gives C:\Temp.
        /// </summary>
        private void ParseCommandLine()
        {
            //parse command line, like InstallFolder=
            string[] args = VBA.Model.Command.GetCommandLineArgs();
            for (int i = 0; i < args.Length; ++i)
            {
                if (args[i].StartsWith("InstallFolder=", StringComparison.InvariantCultureIgnoreCase))
                {
                    string[] v = args[i].Split(new char[] { '=' }, 2);
                    this.Model.InstallDirectory = Path.Combine(Environment.CurrentDirectory, v[1]);
                }
            }
        }
        #endregion

        #region IsDetectComplete
        /// <summary>
        /// This flag raises no change notification. Anything that depends on it has to poll it or
        /// read it after another event.
        /// </summary>
        public bool IsDetectComplete
        {
            get
            {
                return _isDetectComplete;
            }
            private set
            {
                if (_isDetectComplete != value)
                {
                    _isDetectComplete = value;
                }
            }
        }
        #endregion
        #region clicks

        /// <summary>
        /// Shows a Yes/No box owned by VBA.View and stores the answer in Model.Canceled. Yes jumps
        /// to the final page and returns true, and No returns false. From then on the engine
        /// progress and message handlers see Canceled and answer Result.Cancel, which is how a
        /// cancel reaches the running engine. The caller holds lock(this), so engine callbacks that
        /// take the same lock wait until the box is answered.
        /// </summary>
        public bool ConfirmCancel()
        {
            Model.Canceled = MessageBoxResult.Yes == MessageBox.Show(
                        VBA.View,
                        Strings.CancelConfirmation,
                        Strings.MessageBoxTitle,
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Hand);

            if (Model.Canceled)
            {
                return MoveToLastPage();
            }
            return Model.Canceled;
        }
        #endregion
        #region buttons
        /// <summary>
        /// Built on the first read and then reused, so the buttons reflect State at that moment
        /// only. DetectedAbsent gives Install and Cancel. DetectedPresent gives Modify, Repair,
        /// Remove and Cancel. Any other state gives an empty list, which then stays cached.
        /// </summary>
        private ReadOnlyCollection<CommandWrapper> WelcomePageButtons
        {
            get
            {
                if (_welcomeButtons == null)
                {
                    List<CommandWrapper> buttons = new List<CommandWrapper>();
                    if (State == InstallationState.DetectedAbsent)
                    {
                        buttons.Add(new CommandWrapper(){
                                Command = InstallCommand,
                                DisplayName = Strings.Button_Install});

                        buttons.Add(new CommandWrapper(){
                                Command = CancelCommand,
                                DisplayName = Strings.Button_Cancel});
                    }
                    else if (State == InstallationState.DetectedPresent)
                    {
                        buttons.Add(new CommandWrapper(){
                                Command = ModifyCommand,
                                DisplayName = Strings.Button_Modify});

                        buttons.Add(new CommandWrapper(){
                                Command = RepairCommand,
                                DisplayName = Strings.Button_Repair});

                        buttons.Add(new CommandWrapper(){
                                Command = RemoveCommand,
                                DisplayName = Strings.Button_Remove});
                        buttons.Add(new CommandWrapper(){
                                Command = CancelCommand,
                                DisplayName = Strings.Button_Cancel});
                    }
                    _welcomeButtons = new ReadOnlyCollection<CommandWrapper>(buttons);
                }
                return _welcomeButtons;
            }
        }

        /// <summary>
        /// The options page always has Previous, Next and Cancel. Each of these commands has its
        /// own enable rule, defined below.
        /// </summary>
        private ReadOnlyCollection<CommandWrapper> OptionPageButtons
        {
            get
            {
                if (_optionButtons == null)
                {
                    List<CommandWrapper> buttons = new List<CommandWrapper>();
                    buttons.Add(new CommandWrapper(){
                            Command = OptionMovePreviousCommand,
                            DisplayName = Strings.Button_MovePrevious});
                    buttons.Add(new CommandWrapper(){
                            Command = OptionMoveNextCommand,
                            DisplayName = Strings.Button_MoveNext});
                    buttons.Add(new CommandWrapper(){
                            Command = CancelCommand,
                            DisplayName = Strings.Button_Cancel});
                    _optionButtons = new ReadOnlyCollection<CommandWrapper>(buttons);
                }

                return _optionButtons;
            }
        }

        /// <summary>
        /// The summary page offers Previous, Proceed and Cancel. Proceed is the one that actually
        /// starts engine planning.
        /// </summary>
        private ReadOnlyCollection<CommandWrapper> SummaryPageButtons
        {
            get
            {
                if (_summaryButtons == null)
                {
                    List<CommandWrapper> buttons = new List<CommandWrapper>();
                    buttons.Add(new CommandWrapper() { 
                        Command = SummaryMovePreviousCommand, 
                        DisplayName = Strings.Button_MovePrevious });
                    buttons.Add(new CommandWrapper() { 
                        Command = ProceedCommand, 
                        DisplayName = Strings.Button_Proceed });
                    buttons.Add(new CommandWrapper() { 
                        Command = CancelCommand,
                        DisplayName = Strings.Button_Cancel });
                    _summaryButtons = new ReadOnlyCollection<CommandWrapper>(buttons);
                }

                return _summaryButtons;
            }
        }

        /// <summary>
        /// During processing the only choice is Cancel, which leads through ConfirmCancel to the
        /// final page.
        /// </summary>
        private ReadOnlyCollection<CommandWrapper> ProgressPageButtons
        {
            get
            {
                if (_progressButtons == null)
                {
                    List<CommandWrapper> buttons = new List<CommandWrapper>();
                    buttons.Add(new CommandWrapper() { 
                        Command = CancelCommand, 
                        DisplayName = Strings.Button_Cancel });
                    _progressButtons = new ReadOnlyCollection<CommandWrapper>(buttons);
                }
             
                return _progressButtons;
            }
        }

        /// <summary>
        /// The final page offers just Close, which shuts the view down through the dispatcher.
        /// </summary>
        private ReadOnlyCollection<CommandWrapper> FinalPageButtons
        {
            get
            {
                if (_finalButtons == null)
                {
                    List<CommandWrapper> buttons = new List<CommandWrapper>();
                    buttons.Add(new CommandWrapper() { 
                        Command = CloseCommand, 
                        DisplayName = Strings.Button_Close });
                    _finalButtons = new ReadOnlyCollection<CommandWrapper>(buttons);
                }

                return _finalButtons;
            }
        }

        /// <summary>
        /// The close action runs synchronously on VBA.Dispatcher through Invoke, so VBA.Close
        /// executes on the dispatcher thread even when the command is triggered elsewhere. It
        /// always reports true.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new RelayCommand("CloseBtn",
                        () =>
                        {
                            VBA.Dispatcher.Invoke(new Action(() =>
                            {
                                VBA.Close();
                            }));

                            return true;
                        });
                }

                return _closeCommand;
            }
        }


        /// <summary>
        /// The lock makes setting Model.Canceled inside ConfirmCancel and the engine handlers'
        /// checks of that flag happen one at a time rather than interleaved.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new RelayCommand("CancelBtn",
                        () =>
                        {
                            lock (this)
                            {
                                return ConfirmCancel();
                            }
                        });
                }

                return _cancelCommand;
            }
        }

        /// <summary>
        /// Install, Modify, Repair and Remove all go through OnPlanActionBtn with their own
        /// LaunchAction. They stay enabled on every page except Final.
        /// </summary>
        public ICommand InstallCommand
        {
            get
            {
                if (_installCommand == null)
                {
                    _installCommand = new RelayCommand("InstallBtn",
                        () =>
                        {
                            return OnPlanActionBtn(LaunchAction.Install);
                        },
                        () =>
                        {
                            return CanMoveToNextPage;
                        });
                }
                return _installCommand;
            }
        }

        public ICommand ModifyCommand
        {
            get
            {
                if (_modifyCommand == null)
                {
                    _modifyCommand = new RelayCommand("ModifyBtn",
                        () =>
                        {
                            return OnPlanActionBtn(LaunchAction.Modify);
                        },
                        () =>
                        {
                            return CanMoveToNextPage;
                        });

                }
                return _modifyCommand;
            }
        }

        public ICommand RepairCommand
        {
            get
            {
                if (_repairCommand == null)
                {
                    _repairCommand = new RelayCommand("RepairBtn",
                        () =>
                        {
                            return OnPlanActionBtn(LaunchAction.Repair);
                        },
                        () =>
                        {
                            return CanMoveToNextPage;
                        });

                }
                return _repairCommand;
            }
        }

        public ICommand RemoveCommand
        {
            get
            {
                if (_removeCommand == null)
                {
                    _removeCommand = new RelayCommand("RemoveBtn",
                        () =>
                        {
                            // The Remove button plans a LaunchAction.Uninstall.
                            return OnPlanActionBtn(LaunchAction.Uninstall);
                        },
                        () =>
                        {
                            return CanMoveToNextPage;
                        });

                }
                return _removeCommand;
            }
        }

        /// <summary>
        /// Enabled only while the current page is Options or Summary, because CanMoveToPreviousPage
        /// rules out the others.
        /// </summary>
        public ICommand SummaryMovePreviousCommand
        {
            get
            {
                if (_summaryMovePreviousCommand == null)
                {
                    _summaryMovePreviousCommand = new RelayCommand("PrevBtn",
                        () =>
                        {
                            return MoveToPreviousPage();
                        },
                        () =>
                        {
                            return CanMoveToPreviousPage;
                        });
                }
                return _summaryMovePreviousCommand;
            }
        }

        /// <summary>
        /// Going back from the options page also requires a non-empty install directory, in
        /// addition to the page rule.
        /// </summary>
        public ICommand OptionMovePreviousCommand
        {
            get
            {
                if (_optionMovePreviousCommand == null)
                {
                    _optionMovePreviousCommand = new RelayCommand("PrevBtn",
                        () =>
                        {
                            return MoveToPreviousPage();
                        },
                        () =>
                        {
                            return CanMoveToPreviousPage && VBA.Model.InstallDirectory != string.Empty;
                        });
                }
                return _optionMovePreviousCommand;
            }
        }

        /// <summary>
        /// Moving on from the options page needs three things: the current page is not Final, the
        /// install directory is non-empty, and at least one package is selected. For example, if
        /// the user clears every package, Next becomes disabled.
        /// </summary>
        public ICommand OptionMoveNextCommand
        {
            get
            {
                if (_optionMoveNextCommand == null)
                {
                    _optionMoveNextCommand = new RelayCommand("NextBtn",
                        () =>
                        {
                            return MoveToNextPage();
                        },
                        () =>
                        {
                            return CanMoveToNextPage && VBA.Model.InstallDirectory != string.Empty 
                            && VBA.Model.PackageSelection.SelectedPackages.Count > 0;
                        });

                }
                return _optionMoveNextCommand;
            }
        }

        /// <summary>
        /// The page moves from Summary to Processing before VBA.Plan is called, so planning and
        /// apply events update a page that is already visible. The enable rule ties the action to
        /// the detected state: Install needs DetectedAbsent, and any other planned action needs
        /// DetectedPresent. For example, Repair with DetectedAbsent is disabled. Once
        /// OnPlanComplete sets State to Applying, neither condition holds and the command cannot
        /// run again.
        /// </summary>
        public ICommand ProceedCommand
        {
            get
            {
                if (_proceedCommand == null)
                {
                    _proceedCommand = new RelayCommand("ProcBtn",
                        () =>
                        {
                            MoveToNextPage();
                            VBA.LogVerbose(string.Format("[cmd] Proceed button pressed, going to perform {0} action.", Model.PlannedAction));
                            VBA.Plan(Model.PlannedAction);
                            return true;
                        },
                        () =>
                        {
                            return (Model.PlannedAction != LaunchAction.Install) ? State == InstallationState.DetectedPresent : State == InstallationState.DetectedAbsent;
                        });
                }
                return _proceedCommand;
            }
        }

        /// <summary>
        /// Jumps straight to the final page from any page, and always reports success.
        /// </summary>
        private bool MoveToLastPage()
        {
            CurrentPage = FinalPage;
            return true;
        }

        /// <summary>
        /// Evaluates to true only when the current page is Options or Summary.
        /// </summary>
        private bool CanMoveToPreviousPage
        {
            get
            {
                return CurrentPage != WelcomePage
                        && CurrentPage != ProcessingPage
                        && CurrentPage != FinalPage;
            }
        }

        /// <summary>
        /// Options always goes back to Welcome. Summary goes back to Welcome for Repair and
        /// Uninstall, because those actions skip the options page going forward, and to Options for
        /// every other action. The method returns false and stays put on any page where going back
        /// is not allowed.
        /// </summary>
        private bool MoveToPreviousPage()
        {
            bool rt = false;
            if (CanMoveToPreviousPage)
            {
                switch (CurrentPage.PageType)
                {
                    case PageType.Options:
                        CurrentPage = WelcomePage;
                        rt = true;
                        break;

                    case PageType.Summary:
                        if (Model.PlannedAction == LaunchAction.Repair
                        || Model.PlannedAction == LaunchAction.Uninstall)
                        {
                            CurrentPage = WelcomePage;
                        }
                        else
                        {
                            CurrentPage = OptionPage;
                        }
                        rt = true;
                        break;
                }
            }
            return rt;
        }

        /// <summary>
        /// Every page except Final has a next page.
        /// </summary>
        private bool CanMoveToNextPage
        {
            get
            {
                return CurrentPage != FinalPage;
            }
        }

        /// <summary>
        /// Walks the wizard forward. Welcome goes to Summary for Repair and Uninstall, and to
        /// Options otherwise. Options goes to Summary, Summary to Processing, and Processing to
        /// Final. For example, Remove on the welcome page sets PlannedAction to Uninstall and lands
        /// on Summary. On Final nothing moves and the result is false.
        /// </summary>
        private bool MoveToNextPage()
        {
            bool rt = false;
            if (CanMoveToNextPage)
            {
                 switch (CurrentPage.PageType)
                 {
                    case PageType.Welcome:
                        if (Model.PlannedAction == LaunchAction.Repair
                        || Model.PlannedAction == LaunchAction.Uninstall)
                        {
                            CurrentPage = SummaryPage;
                        }
                        else
                        {
                            CurrentPage = OptionPage;
                        }
                        rt = true;
                        break;

                    case PageType.Options:
                         CurrentPage = SummaryPage;
                         rt = true;
                         break;

                     case PageType.Summary:
                         CurrentPage = ProcessingPage;
                         rt = true;
                         break;

                     case PageType.Processing:
                         CurrentPage = FinalPage;
                         rt = true;
                         break;
                 }
            }
            return rt;
        }

        /// <summary>
        /// Records the previous PlannedAction and then sets the new one. Package selection is reset
        /// and the options page is re-initialised only when the action changes. So going back and
        /// picking the same action keeps the user's choices, while switching from Modify to Repair
        /// discards them. OnDetectBegin sets PlannedAction to Unknown, so the first action button
        /// pressed always counts as a change.
        /// </summary>
        private bool OnPlanActionBtn(LaunchAction action)
        {
            this._lastPlanedActon = Model.PlannedAction;
            Model.PlannedAction = action;
            if (this._lastPlanedActon != VBA.Model.PlannedAction)
            {
                this.Model.ResetPackageSelection();
                OptionPage.InitWithPackageSelection();
            }

            return MoveToNextPage();
        }
        #endregion

        #region bootstrapper events callback
        /// <summary>
        /// State is set to Initializing before any handler is attached. The subscriptions are
        /// grouped by engine phase: detection, then planning, then caching, execution and
        /// completion during apply.
        /// </summary>
        private void SetupBAEventHandler()
        {
            State = InstallationState.Initializing;

            VBA.Model.Bootstrapper.DetectBegin += OnDetectBegin;
            VBA.Model.Bootstrapper.DetectRelatedBundle += OnDetectedRelatedBundle;
            VBA.Model.Bootstrapper.DetectRelatedMsiPackage += OnDetectRelatedMsiPackage;
            VBA.Model.Bootstrapper.DetectPackageComplete += OnDetectPackageComplete;
            VBA.Model.Bootstrapper.DetectComplete += OnDetectComplete;

            VBA.Model.Bootstrapper.PlanBegin += OnPlanBegin;
            VBA.Model.Bootstrapper.PlanRelatedBundle += OnPlanRelatedBundle;
            VBA.Model.Bootstrapper.PlanPackageBegin += OnPlanPackageBegin;
            VBA.Model.Bootstrapper.PlanPackageComplete += OnPlanPackageComplete;
            VBA.Model.Bootstrapper.PlanComplete += OnPlanComplete;

            VBA.Model.Bootstrapper.ApplyBegin += OnApplyBegin;
            VBA.Model.Bootstrapper.ApplyPhaseCount += OnApplyPhaseCount;
            VBA.Model.Bootstrapper.CacheAcquireBegin += OnCacheAcquireBegin;
            VBA.Model.Bootstrapper.CacheAcquireProgress += OnCacheAcquireProgress;
            VBA.Model.Bootstrapper.CacheAcquireComplete += OnCacheAcquireComplete;
            VBA.Model.Bootstrapper.CacheComplete += OnCacheComplete;
            VBA.Model.Bootstrapper.Progress += OnProgress;
            VBA.Model.Bootstrapper.ExecuteFilesInUse += OnExecuteFilesInUse;
            VBA.Model.Bootstrapper.ExecutePackageBegin += OnExecutePackageBegin;
            VBA.Model.Bootstrapper.ExecuteMsiMessage += OnExecuteMsiMessage;
            VBA.Model.Bootstrapper.ExecuteProgress += OnApplyExecuteProgress;
            VBA.Model.Bootstrapper.ExecutePackageComplete += OnExecutePackageComplete;
            VBA.Model.Bootstrapper.Error += OnError;
            VBA.Model.Bootstrapper.ApplyComplete += OnApplyComplete;
        }

        /// <summary>
        /// The engine reports whether the bundle is installed, and that alone sets the detected
        /// State. Resetting PlannedAction here makes the first action chosen later count as a
        /// change in OnPlanActionBtn.
        /// </summary>
        private void OnDetectBegin(object sender, DetectBeginEventArgs e)
        {
            State = e.Installed ? InstallationState.DetectedPresent : InstallationState.DetectedAbsent;
            VBA.LogVerbose("[event] OnDetectBegin: e.Installed = " + e.Installed + " and this.State = " + this.State);

            VBA.Model.PlannedAction = LaunchAction.Unknown;
            ActionMessage = "Start Detection";
        }

        /// <summary>
        /// Each related bundle is stored in Model.Data so that OnPlanRelatedBundle can find it
        /// again by id.
        /// </summary>
        private void OnDetectedRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            Bundle bundle = new Bundle(e.ProductCode, e.Version, e.RelationType, e.Operation);
            VBA.LogVerbose(string.Format("[event] OnDetectedRelatedBundle: code {0}, version {1}, relationtype {2}, operation {3}",
                                         bundle.ProductCode,
                                         bundle.Version,
                                         bundle.RelationType,
                                         bundle.RelatedOperation));
            Model.Data.AddRelatedBundles(bundle);
        }

        /// <summary>
        /// The engine's result for this event is copied into the model.
        /// </summary>
        private void OnDetectRelatedMsiPackage(object sender, DetectRelatedMsiPackageEventArgs e)
        {
            VBA.LogVerbose(string.Format("[event] OnDetectRelatedMsiPackage: Operation {0}, PackageId {1}, PerMachine {2}, ProductCode {3}, Result {4}, Version {5}",
                e.Operation, e.PackageId, e.PerMachine, e.ProductCode, e.Result, e.Version));
            VBA.Model.SetResult(e.Result);

            BundlePackage package = this.Model.Data.GetPackageFromID(e.PackageId);
            // For a major upgrade or minor update of a known package, that package's type is
            // preselected so it is upgraded by default. An id that Model.Data does not know leaves
            // both the selection and the package record untouched.
            if (e.Operation == RelatedOperation.MajorUpgrade || e.Operation == RelatedOperation.MinorUpdate)
            {
                if (package != null)
                {
                    this.Model.PackageSelection.SetPackageSelection(package.Type, true);
                    VBA.LogVerbose(string.Format("Package {0} will be upgraded by default.", package.DisplayName));
                }
            }

            // The related operation is recorded for every operation type, not only for upgrades.
            if (package != null)
			{
                package.RelatedPkgOperation = e.Operation;
			}
        }

        /// <summary>
        /// Stores the detected state on the package. Any state other than Absent selects the
        /// package's type, so components that are already installed start out selected on the
        /// options page.
        /// </summary>
        private void OnDetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            BundlePackage package = this.Model.Data.GetPackageFromID(e.PackageId);
            package.CurrentState = e.State;
            if (e.State != PackageState.Absent)
            {
                this.Model.PackageSelection.SetPackageSelection(package.Type, true);
            }

            VBA.LogVerbose(string.Format("[event] OnDetectPackageComplete. DisplayName {0}, Type {1}, Bitness {2}, CurrentState {3}, DesiredState {4}, IsPresent {5}, Opreation {6}, ProductCode {7}",
                                         package.DisplayName,
                                         package.Type,
                                         package.Bitness,
                                         package.CurrentState,
                                         package.DesiredState,
                                         package.IsPresent,
                                         package.Opreation,
                                         package.ProductCode));

        }

        /// <summary>
        /// Install directory precedence here is the model's existing value, then
        /// LastInstallDirectory if it is non-empty, then any InstallFolder= command-line argument.
        /// The rest of the method picks one path according to the launch action and the detection
        /// status.
        /// </summary>
        private void OnDetectComplete(object sender, DetectCompleteEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.Model.LastInstallDirectory))
            {
                this.Model.InstallDirectory = this.Model.LastInstallDirectory;
            }

            ParseCommandLine();            
            VBA.LogStandard(string.Format("[event] OnDetectComplete: LaunchAction {0} for InstallFolder {1}.",
                this.Model.LaunchInAction, this.Model.InstallDirectory));

            // An Uninstall launch is handled before the detection status is looked at. In full
            // display the user confirms first, and answering No closes the view and skips
            // planning.
            if (LaunchAction.Uninstall == this.Model.LaunchInAction)
            {
                IsDetectComplete = true;

                bool doUninstall = true;
                if (Display.Full == VBA.Model.Display)
                {
                    // Invoke blocks this callback until the box is closed, so doUninstall is
                    // already final when it is tested below.
                    VBA.Dispatcher.Invoke(new Action(() =>
                    {
						MessageBoxResult result = MessageBox.Show(Strings.UninstallConfirmation, 
						                                          Strings.MessageBoxTitle, 
						                                          MessageBoxButton.YesNo, 
						                                          MessageBoxImage.Exclamation);
						if (result == MessageBoxResult.No)
						{
							doUninstall = false;
							VBA.Close();
						}
                    }));
                }

                ActionMessage = "Detection Completed";
                if (doUninstall)
                {
                    VBA.LogVerbose("[event] OnDetectComplete: Invoking plan for uninstall");
                    VBA.Plan(LaunchAction.Uninstall);
                }
            }
            else if (VBA.Succeeded(e.Status))
            {
                VBA.LogVerbose("[event] OnDetectComplete, so far so good");

                // Both precondition checks always run. Each one that holds marks State as Failed,
                // stores the message and closes or shuts down the UI through CheckCondition.
                string message = GardeLix.Resources.Strings.NETFrameworkRequired;
                CheckCondition(VBA.Model.Engine.EvaluateCondition("NETFRAMEWORK35_SP_LEVEL < 1"), message);

                message = GardeLix.Resources.Strings.NewVersionFound;
                CheckCondition(this.Model.Data.IsDowngrade, message);


                VBA.LogVerbose("[event] OnDetectComplete, checking precondition done.");
                // A failed precondition stops here, so neither SaveInitPackageSelection nor the
                // IsDetectComplete update at the end of the method runs on this path.
                if (State == InstallationState.Failed)
                {
                    return;
                }

                // A layout launch always plans with every package selected.
                if (LaunchAction.Layout == this.Model.LaunchInAction)
                {
                    VBA.LogVerbose("[event] OnDetectComplete Invoking plan layout");
                    this.Model.PackageSelection.SelectAllPackage();
                    VBA.PlanLayout( );
                }
                else if (LaunchAction.Repair == this.Model.LaunchInAction)
                {
                    // A repair with nothing installed selects every package, so the plan has
                    // something to repair. When something is installed, the selection made during
                    // detection is used instead.
                    if (State == InstallationState.DetectedAbsent)
                    {
                        this.Model.PackageSelection.SelectAllPackage();
                    }

                    VBA.Plan(LaunchAction.Repair);
                }
                else if (this.Model.LaunchInAction == LaunchAction.Unknown 
                    || this.Model.LaunchInAction == LaunchAction.UpdateReplace
                    || this.Model.LaunchInAction == LaunchAction.UpdateReplaceEmbedded
                    || this.Model.LaunchInAction == LaunchAction.Help)
                {
                    // These launch actions are rejected. The error message goes into the model's
                    // result, and the UI closes after a box in full or passive display, or the
                    // dispatcher shuts down in the other display modes.
                    this.State = InstallationState.Failed;
                    IsDetectComplete = true;
                    message = GardeLix.Resources.Strings.UnsurportedAction;

                    VBA.Model.SetResult(Result.Error, message);
                    VBA.LogStandard("[main] Unsupported Launch Action " + this.Model.LaunchInAction);

                    if (Display.Full == VBA.Model.Display || Display.Passive == VBA.Model.Display)
                    {
                        VBA.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show(VBA.Model.Message, "Melnolia Client", MessageBoxButton.OK, MessageBoxImage.Hand);
                            VBA.Close();
                        }));
                    }
                    else
                    {
                        VBA.Dispatcher.InvokeShutdown();
                    }
                }
                else 
                {
                    // Without the full UI there is no wizard, so planning starts immediately with
                    // the launch action.
                    if (this.Model.Display != Display.Full)
                    {
                        VBA.LogVerbose("[event] OnDetectComplete Invoking automatic plan for non-interactive mode, and action " + this.Model.LaunchInAction);

                        // Only a non-upgrade install selects everything. An upgrade keeps the
                        // selection that detection derived from the installed packages.
                        if (this.Model.LaunchInAction == LaunchAction.Install && !this.Model.Data.IsUpgrade)
                        {
                            VBA.LogVerbose("[event] OnDetectComplete. Not full GUI install. select all features");
                            this.Model.PackageSelection.SelectAllPackage();
                        }

                        VBA.Plan(this.Model.LaunchInAction);
                    }
                    else
                    {
                        // In full display nothing is planned here, because the user continues from
                        // the welcome page. A fresh install that is not an upgrade simply starts
                        // with every package selected.
                        if (State == InstallationState.DetectedAbsent
                         && !this.Model.Data.IsUpgrade)
                        {
                            VBA.LogVerbose("[event] OnDetectComplete. Fresh install of bootstrapper, so select all features");
                            this.Model.PackageSelection.SelectAllPackage();
                        }
                    }
                }
            }
            else
            {
                // Detection failed. The step name and engine status are formatted into the result
                // message.
                VBA.LogStandard("[event] OnDetectComplete, Not so good");
                this.State = InstallationState.Failed;
                VBA.Model.SetResult(Result.Error, string.Format(GardeLix.Resources.Strings.InstallStepFailed, "Detection", e.Status));
            }
            // Snapshot taken after all the automatic selection above, so it reflects the selection
            // the user starts from.
            this.Model.SaveInitPackageSelection();
            IsDetectComplete = true;
        }

        /// <summary>
        /// Turns the package selection into per-package request states. Install and Modify ask for
        /// selected packages Present and unselected ones Absent. Repair repairs the selected
        /// packages, and Uninstall removes them. Repair, Uninstall and the two update actions leave
        /// unselected packages at None. Any other planned action, such as Layout, sets no states
        /// here.
        /// </summary>
        private void OnPlanBegin(object sender, PlanBeginEventArgs e)
        {
            VBA.LogStandard("[event] OnPlanBegin: PlanedAction=" + this.Model.PlannedAction);

            ActionMessage = "Start Planning";

            if (this.Model.PlannedAction == LaunchAction.Install || this.Model.PlannedAction == LaunchAction.Modify)
            {
                this.Model.Data.SetPackagesState(this.Model.PackageSelection.SelectedPackages, RequestState.Present);
                this.Model.Data.SetPackagesState(this.Model.PackageSelection.UnSelectedPackages, RequestState.Absent);
            }
            else if (this.Model.PlannedAction == LaunchAction.Repair)
            {
                this.Model.Data.SetPackagesState(this.Model.PackageSelection.SelectedPackages, RequestState.Repair);
                this.Model.Data.SetPackagesState(this.Model.PackageSelection.UnSelectedPackages, RequestState.None);
            }
            else if (this.Model.PlannedAction == LaunchAction.Uninstall)
            {
                this.Model.Data.SetPackagesState(this.Model.PackageSelection.SelectedPackages, RequestState.Absent);
                this.Model.Data.SetPackagesState(this.Model.PackageSelection.UnSelectedPackages, RequestState.None);
            }
            else if (this.Model.PlannedAction == LaunchAction.UpdateReplace || this.Model.PlannedAction == LaunchAction.UpdateReplaceEmbedded)
            {
                this.Model.Data.SetPackagesState(this.Model.PackageSelection.SelectedPackages, RequestState.Present);
                this.Model.Data.SetPackagesState(this.Model.PackageSelection.UnSelectedPackages, RequestState.None);
            }
        }

        /// <summary>
        /// During an install, a related bundle that detection recorded with an Upgrade relation is
        /// forced absent, so the plan removes it. Every other bundle keeps the state the engine
        /// proposed.
        /// </summary>
        private void OnPlanRelatedBundle(object sender, PlanRelatedBundleEventArgs e)
        {
            VBA.LogVerbose(string.Format("[event] OnPlanRelatedBundle: sender {0}, e.BundleId {1}, e.State {2}, e.Result {3}.", sender, e.BundleId, e.State, e.Result));

            Bundle bundle = VBA.Model.Data.GetRelatedBundleByID(e.BundleId);
            if( bundle != null 
             && VBA.Model.PlannedAction == LaunchAction.Install 
             && bundle.RelationType == RelationType.Upgrade )
            {
                e.State = RequestState.ForceAbsent;
            }
        }

        /// <summary>
        /// The package whose id exactly matches the MbaNetfxPackageId string variable (the
        /// comparison is ordinal and case-sensitive) is never planned. Every other package gets the
        /// DesiredState held for it in Model.Data.
        /// </summary>
        private void OnPlanPackageBegin(object sender, PlanPackageBeginEventArgs e)
        {
            if (this.Model.Engine.StringVariables.Contains("MbaNetfxPackageId")
                && e.PackageId.Equals(this.Model.Engine.StringVariables["MbaNetfxPackageId"], StringComparison.Ordinal))
            {
                e.State = RequestState.None;
                return;
            }

            BundlePackage package = this.Model.Data.GetPackageFromID(e.PackageId);
            e.State = package.DesiredState;
            VBA.LogVerbose(string.Format("[event] OnPlanPackageBegin: package {0} desired state is {1}", package.DisplayName, e.State.ToString()));
        }

        private void OnPlanPackageComplete(object sender, PlanPackageCompleteEventArgs e)
        {
        }

        /// <summary>
        /// On success, State is saved into PreApplyState and becomes Applying before Apply is
        /// called, so OnError can restore it later. On failure, State becomes Failed and an error
        /// result is stored, but the page does not change here.
        /// </summary>
        private void OnPlanComplete(object sender, PlanCompleteEventArgs e)
        {
            ActionMessage = "Completed Planning";

            if (VBA.Succeeded(e.Status))
            {
                PreApplyState = State;
                State = InstallationState.Applying;
                VBA.LogVerbose(string.Format("[event] OnPlanComplete: succeeded, applying with prestate {0} and state {1}", PreApplyState, this.State));
                this.Model.Engine.Apply(ViewWindowHandle);
            }
            else
            {
                VBA.LogStandard("[event] OnPlanComplete: failed");
                this.State = InstallationState.Failed;
                VBA.Model.SetResult(Result.Error, string.Format(GardeLix.Resources.Strings.InstallStepFailed, "Plan action", e.Status));
            }
        }

        private void OnApplyBegin(object sender, ApplyBeginEventArgs e)
        {
            ActionMessage = "Start Applying";
        }

        /// <summary>
        /// Number of apply phases reported by the engine, used as the divisor for the combined
        /// Progress. It is 0 until OnApplyPhaseCount runs. For example, with 2 phases, cache 100
        /// and execute 50, Progress is (100 + 50) / 2 = 75.
        /// </summary>
        private int progressPhases = 0;

        private void OnApplyPhaseCount(object sender, ApplyPhaseCountArgs e)
        {
            this.progressPhases = e.PhaseCount;
        }

        private void OnCacheAcquireBegin(object sender, CacheAcquireBeginEventArgs e)
        {
            //We ignore this, because no useful information is provided to the end user, and
            //all the heavy lifting is in OnCacheAcquireProgress
        }


        private void OnCacheAcquireComplete(object sender, CacheAcquireCompleteEventArgs e)
        {
            //We ignore this, because no useful information is provided to the end user, and
            //all the heavy lifting is in OnCacheAcquireProgress
        }

        /// <summary>
        /// An id that Model.Data does not know blanks the package name shown on the progress page
        /// instead of leaving the previous name there.
        /// </summary>
        private void OnExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
            String packageId = e.PackageId;
            BundlePackage package = this.Model.Data.GetPackageFromID(packageId);
            if (package == null)
            {
                CurProcessingPkgName = string.Empty;
                VBA.LogVerbose("[event] OnExecutePackageBegin, cannot find current processing package");
                return;
            }
            CurProcessingPkgName = package.DisplayName;
            VBA.LogVerbose("[event] OnExecutePackageBegin, currently processing " + package.DisplayName);
        }

        private void OnExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs e)
        {
            //We ignore this, technically - because it may have succeeded, but the bundle still failed
            //as a whole. We let the OnApplyComplete event deal with the error messaging
        }

        /// <summary>
        /// The lock(this) block orders this handler against the cancel button and the progress
        /// handlers that also read Model.Canceled. If the user has not cancelled, error code 1223
        /// during Applying only restores PreApplyState, and any other error is shown to the user in
        /// full display. A user cancel instead answers Result.Cancel with the user-cancel message.
        /// </summary>
        private void OnError(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs e)
        {
            VBA.LogStandard(string.Format("OnError entering with: sender {0}, ErrorMessage {1}, ErrorCode {2}, PackageId {3}, Result {4}, UIHint {5}, ErrorType {6}",
                sender, e.ErrorMessage, e.ErrorCode, e.PackageId, e.Result, e.UIHint, e.ErrorType));
            lock (this)
            {
                if (!VBA.Model.Canceled)
                {
                    VBA.LogStandard("[event] OnError It is not Canceled");
                    if (InstallationState.Applying == State && 1223 == e.ErrorCode)
                    {
                        VBA.LogStandard("[event] OnError It is canceled during applying, so restart to state " + PreApplyState);
                        State = PreApplyState;
                    }
                    else
                    {
                        VBA.LogStandard("[event] OnError Dealing with error with message " + e.ErrorMessage);

                        // This check reads the display mode from Model.Command, while the rest of
                        // the class reads VBA.Model.Display.
                        if (Display.Full == VBA.Model.Command.Display)
                        {
                            var msgbox = MessageBoxButton.OK;
                            // The low four bits of UIHint choose the buttons: 0 gives OK, 1 gives
                            // OKCancel, 3 gives YesNoCancel and 4 gives YesNo. Any other value,
                            // such as 2, keeps OK. For example, a UIHint of 0x31 masks to 1 and
                            // shows OKCancel.
                            switch (e.UIHint & 0xF)
                            {
                                case 0:
                                    msgbox = MessageBoxButton.OK;
                                    break;

                                case 1:
                                    msgbox = MessageBoxButton.OKCancel;
                                    break;

                                case 3:
                                    msgbox = MessageBoxButton.YesNoCancel;
                                    break;

                                case 4:
                                    msgbox = MessageBoxButton.YesNo;
                                    break;
                            }

                            MessageBoxResult result = MessageBoxResult.None;

                            // The dialog is shown through the view's dispatcher because engine
                            // callbacks do not run on the UI thread. Invoke blocks this engine
                            // callback until the user closes the box. The lock is released while
                            // the box is shown, so the UI thread can still take it.
                            Monitor.Exit(this);
                            try
                            {
                                VBA.View.Dispatcher.Invoke(
                                       new Action(() =>
                                       {
                                           result = MessageBox.Show(VBA.View, e.ErrorMessage, "Melnolia Client", msgbox, MessageBoxImage.Hand);
                                       }));
                            }
                            finally
                            {
                                // The lock is taken again in finally, even if Invoke throws,
                                // because the enclosing lock block exits the monitor once more
                                // when it ends and must hold it at that point.
                                Monitor.Enter(this);
                            }
                        }
                    }

                    // When the user has not cancelled, the engine is answered with Error whichever
                    // dialog button was pressed.
                    e.Result = Result.Error;
                    this.Model.SetResult(e.Result, e.ErrorMessage);
                }
                else
                {
                    VBA.LogStandard("[event] OnError It is canceled");
                    e.Result = Result.Cancel;
                    this.Model.SetResult(e.Result, Strings.UserCancel);
                }
            }
        }

        /// <summary>
        /// Only ActionStart messages change the displayed step text. Every message gets an answer,
        /// and that answer becomes Cancel once Model.Canceled is set, which stops execution from
        /// inside the package.
        /// </summary>
        private void OnExecuteMsiMessage(object sender, ExecuteMsiMessageEventArgs e)
        {
            lock (this)
            {
                if ((int)InstallMessage.ActionStart == (int)e.MessageType)
                {
                    ActionMessage = e.Message;
                }
                if (this.Model.Canceled)
                {
                    VBA.LogStandard(String.Format("OnExecuteMsiMessage: installation cancelled"));
                }
                e.Result = this.Model.Canceled ? Result.Cancel : Result.Ok;
            }
        }

        /// <summary>
        /// The percentages are written before the lock is taken. Only the cancel check and the
        /// answer to the engine happen inside it.
        /// </summary>
        private void OnProgress(object sender, ProgressEventArgs e)
        {
            CurComponentProgressPercentage = e.ProgressPercentage;
            OverallProgressPercentage = e.OverallPercentage;

            lock (this)
            {
                if (this.Model.Canceled)
                {
                    VBA.LogStandard(String.Format("OnProgress: installation cancelled"));
                }
                e.Result = this.Model.Canceled ? Result.Cancel : Result.Ok;
            }
        }

        /// <summary>
        /// Lists each file in use on its own line and shows the box directly from this callback,
        /// with no owner window. OK leaves the engine's result untouched, while Cancel or closing
        /// the box sets the result to Cancel.
        /// </summary>
        private void OnExecuteFilesInUse(object sender, ExecuteFilesInUseEventArgs executeFilesInUseEventArgs)
        {
            VBA.LogStandard("[event] OnExecuteFilesInUse entering");
            StringBuilder fileList = new StringBuilder("The following files are in use. Please close the applications that are using them.\n");
            foreach (string filePath in executeFilesInUseEventArgs.Files)
            {
                fileList.AppendLine(" - " + filePath);
            }

            MessageBoxResult result = MessageBox.Show(fileList.ToString(), "Files In Use", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
            if (result != MessageBoxResult.OK)
            {
                executeFilesInUseEventArgs.Result = Result.Cancel;
            }

        }


        /// <summary>
        /// Updates the cache part of the progress and the combined value. A container id that
        /// matches no package shows a blank name. The answer to the engine is Cancel once the user
        /// has cancelled.
        /// </summary>
        private void OnCacheAcquireProgress(object sender, CacheAcquireProgressEventArgs e)
        {
            lock (this)
            {
                BundlePackage package = this.Model.Data.GetPackageFromID(e.PackageOrContainerId);

                CacheProgress = e.OverallPercentage;
                Progress = (CacheProgress + ExecuteProgress) / this.progressPhases;

                CurProcessingPkgName = (package != null) ? package.DisplayName : string.Empty;

                if (this.Model.Canceled)
                {
                    VBA.LogStandard(String.Format("OnCacheAcquireProgress: installation cancelled"));
                }

                e.Result = this.Model.Canceled ? Result.Cancel : Result.Ok;
            }
        }

        /// <summary>
        /// Forces the cache share to 100, so the combined Progress is correct even if the last
        /// acquire progress event reported less.
        /// </summary>
        private void OnCacheComplete(object sender, CacheCompleteEventArgs e)
        {
            lock (this)
            {
                CacheProgress = 100;
                Progress = (CacheProgress + ExecuteProgress) / this.progressPhases;
            }
        }

        /// <summary>
        /// Updates the execute share and the combined Progress. In embedded display both the
        /// package percentage and the combined value are also sent to the parent process through
        /// SendEmbeddedProgress. The Ok or Cancel answer is stored in the model on every event.
        /// </summary>
        private void OnApplyExecuteProgress(object sender, ExecuteProgressEventArgs e)
        {
            lock (this)
            {
                ExecuteProgress = e.OverallPercentage;
                Progress = (CacheProgress + ExecuteProgress) / this.progressPhases;

                if (VBA.Model.Display == Display.Embedded)
                {
                    VBA.Model.Engine.SendEmbeddedProgress(e.ProgressPercentage, Progress);
                }

                if (this.Model.Canceled)
                {
                    VBA.LogStandard(String.Format("OnApplyExecuteProgress: installation cancelled"));
                }
                e.Result = this.Model.Canceled ? Result.Cancel : Result.Ok;
                this.Model.SetResult(e.Result);
            }
        }

        /// <summary>
        /// State becomes Applied or Failed from the final status. A failure that was not a cancel
        /// gets a generic message, while a cancel keeps the user-cancel message set in OnError.
        /// </summary>
        private void OnApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            ActionMessage = "Completed Applying";

            VBA.LogStandard(string.Format("[event] OnApplyComplete entering with  e.Restart {0}, e.Result {1}, e.Status {2}",
                e.Restart, e.Result, e.Status));
            this.State = VBA.Succeeded(e.Status) ? InstallationState.Applied : InstallationState.Failed;
            if (this.State == InstallationState.Failed && this.Model.Result != Result.Cancel)
            {
                this.Model.SetResult(Result.Error, string.Format("Installation failed."));
            }


            // Without the full UI the run ends here. Passive display closes the view
            // asynchronously, and quiet or embedded display shuts the dispatcher down.
            if (VBA.Model.Display != Display.Full)
            {
                VBA.LogStandard("[event] OnApplyComplete: Not in full display mode, so shutdown now.");

                if (Display.Passive == VBA.Model.Display)
                {
                    VBA.LogVerbose("[event] Passive Display for non-interactive install. close the view automatically");
                    VBA.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        VBA.Close();
                    }));
                }
                else
                {
                    VBA.Dispatcher.InvokeShutdown();
                }
            }
            else
            {
                // A successful UpdateReplace queues the window to close. BeginInvoke returns at
                // once, so MoveToLastPage below still runs first.
                if ( VBA.Succeeded(e.Status) && LaunchAction.UpdateReplace == VBA.Model.PlannedAction)
                {
                    VBA.LogStandard("[event] OnApplyComplete: Automatically closing the window since update successful.");
                    VBA.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        VBA.Close();
                    }));
                }

                MoveToLastPage();
            }

            VBA.LogStandard("[event] OnApplyComplete: Completed? " + this.State);
        }

        /// <summary>
        /// Does nothing when the condition is false. When it is true, it marks State as Failed,
        /// stores errorMsg as the error result, and then closes the view synchronously in full or
        /// passive display or shuts the dispatcher down otherwise. OnDetectComplete reads State
        /// afterwards to stop planning.
        /// </summary>
        private void CheckCondition( bool condition, string errorMsg )
        {
            if (condition)
            {
                this.State = InstallationState.Failed;
                this.Model.SetResult(Result.Error, errorMsg);
                VBA.LogStandard(errorMsg);

                if (Display.Full == VBA.Model.Display || Display.Passive == VBA.Model.Display)
                {
                    VBA.Dispatcher.Invoke(new Action(() =>
                    {
                        VBA.Close();
                    }));
                }
                else
                {
                    VBA.LogStandard("[event] trying to shutdown due to pre-condition failed");
                    VBA.Dispatcher.InvokeShutdown();
                }
                this.State = InstallationState.Failed;
            }
        }
        #endregion

        /// <summary>
        /// Stays zero until the view sets ViewWindowHandle.
        /// </summary>
        private IntPtr _windowHandle = IntPtr.Zero ;
        #region private fields
        #region buttons
        /// <summary>
        /// Each command is created on the first read of its property and reused after that, so the
        /// buttons and the view share the same instances.
        /// </summary>
        private RelayCommand _cancelCommand;
        private RelayCommand _optionMoveNextCommand;
        private RelayCommand _optionMovePreviousCommand;
        private RelayCommand _summaryMovePreviousCommand;
        private RelayCommand _closeCommand;

        private RelayCommand _installCommand;
        private RelayCommand _modifyCommand;
        private RelayCommand _repairCommand;
        private RelayCommand _removeCommand;

        private RelayCommand _proceedCommand;

        /// <summary>
        /// Button lists are cached per page. Only the welcome list depends on State, and it is
        /// fixed at its first read.
        /// </summary>
        private ReadOnlyCollection<CommandWrapper> _welcomeButtons;
        private ReadOnlyCollection<CommandWrapper> _optionButtons;
        private ReadOnlyCollection<CommandWrapper> _summaryButtons;
        private ReadOnlyCollection<CommandWrapper> _progressButtons;
        private ReadOnlyCollection<CommandWrapper> _finalButtons;
        #endregion

        /// <summary>
        /// One view model per PageType, filled by CreatePages. Every page accessor depends on it.
        /// </summary>
        private Dictionary<PageType, ViewModelBase> _pageMap;
        private bool _isDetectComplete;
        private ViewModelBase _currentPage;
        private InstallationState _state;
        /// <summary>
        /// Only meaningful inside OnPlanActionBtn, where it holds the action in place before the
        /// latest button press.
        /// </summary>
        private LaunchAction _lastPlanedActon;
        #endregion
    }
}
