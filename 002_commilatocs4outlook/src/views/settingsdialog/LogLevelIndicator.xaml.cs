/*
 * Shows the add-in's remote logging level as a coloured badge with an upper-case label. The
 * control is its own DataContext, so XAML binds to BackGround, Foreground and DebugLevelLabel.
 * Setting LogLevel runs ReflectLogLevel, which assigns the label and brushes through setters that
 * each raise PropertyChanged. The constructor sets the initial level from the RemoteLogging object
 * of the current add-in instance.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CryptshareForOutlook.Logging;
using com.milato.cs4outlook.controllers;

namespace com.milato.cs4outlook.views.settingsdialog
{
    /// <summary>
    /// Interaction logic for LogLevelIndicator.xaml
    /// </summary>
    public partial class LogLevelIndicator : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Read once per control when it is created; if it is null the constructor never sets
        /// LogLevel, so label and background keep their defaults.
        /// </summary>
        private readonly RemoteLogging _remoteLogging = AddinModule.CurrentInstance.RemoteLogging;

        private SolidColorBrush _backGround;
        /// <summary>
        /// Foreground starts light gray and only the Info case assigns another brush; no other case
        /// sets it back.
        /// </summary>
        private SolidColorBrush _foreground = new SolidColorBrush(Colors.LightGray);
        private string _debugLevelLabel;

        private CryptshareLogLevel _logLevel;

        public LogLevelIndicator()
        {
            InitializeComponent();
            // Binding to itself lets the XAML read the properties below without a separate view
            // model.
            DataContext = this;
            if (_remoteLogging is null) return;
            // When remote logging is disabled, Off is shown whatever level is configured.
            LogLevel = _remoteLogging.IsRemoteLoggingEnabled ? _remoteLogging.LogLevel : CryptshareLogLevel.Off;
        }

        private void ReflectLogLevel()
        {
            // Uses the enum name, for example Warn becomes "WARN".
            DebugLevelLabel = _logLevel.ToString().ToUpper();
            switch (_logLevel)
            {
                case CryptshareLogLevel.Trace:
                    // dark blue
                    BackGround = (SolidColorBrush)new BrushConverter().ConvertFrom("#0700e0");
                    break;
                case CryptshareLogLevel.Info:
                    // green
                    Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#212121");
                    BackGround = (SolidColorBrush)new BrushConverter().ConvertFrom("#0fe000");
                    break;
                case CryptshareLogLevel.Debug:
                    // purple
                    BackGround = (SolidColorBrush)new BrushConverter().ConvertFrom("#e000d9");
                    break;
                case CryptshareLogLevel.Warn:
                    // orange
                    BackGround = (SolidColorBrush)new BrushConverter().ConvertFrom("#e05200");
                    break;
                case CryptshareLogLevel.Error:
                    // red
                    BackGround = (SolidColorBrush)new BrushConverter().ConvertFrom("#e0000b");
                    break;
                case CryptshareLogLevel.Off:
                    // gray
                    BackGround = (SolidColorBrush)new BrushConverter().ConvertFrom("#707070");
                    break;
                default:
                    // Any level without a case throws here, out of the LogLevel setter and thus
                    // out of the constructor.
                    throw new NotImplementedException();
            }
        }

        public SolidColorBrush BackGround
        {
            get => _backGround;
            private set
            {
                _backGround = value;
                OnPropertyChanged();
            }
        }

        public SolidColorBrush Foreground
        {
            get => _foreground;
            private set
            {
                _foreground = value;
                OnPropertyChanged();
            }
        }

        public string DebugLevelLabel
        {
            get => _debugLevelLabel;
            private set
            {
                _debugLevelLabel = value;
                OnPropertyChanged();
            }
        }

        internal CryptshareLogLevel LogLevel
        {
            // The getter is private, so other code can set the level but not read it back through
            // this property.
            private get => _logLevel;
            set
            {
                _logLevel = value;
                ReflectLogLevel();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the caller's name, so the BackGround setter raises
        /// PropertyChanged for "BackGround".
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
