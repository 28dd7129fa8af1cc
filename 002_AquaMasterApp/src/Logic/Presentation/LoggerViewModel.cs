/*
 * Drives the logger screen: it takes the time window from values the connected device reports,
 * lets the user pick a logger option and a from/to range, and asks for a readout by publishing a
 * retrieval request over the messenger. Results come back as a LoggerDataReceivedEvent, which
 * fills LoggerData and turns on the landscape chart, share and more controls. OnViewAppearing
 * subscribes to NFC, progress, data and orientation events and OnViewDisappearing disposes those
 * tokens, so the two must run in pairs. The more menu switches between chart and table, clears
 * data, or presets the range to extend the current data before or after it. Sharing turns
 * LoggerData into a semicolon-separated file that is stored and mailed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Xamarin.Forms;
using AquaMaster.Core;
using AquaMaster.Core.Infrastructure;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Core.ViewModels;
using AquaMaster.Core.Logger;
using AquaMaster.Core.Services.LoggerService;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Events.NFC;
using AquaMaster.Core.Services.CurrentDevice;

using AquaMaster.Core.Extensions;
using AquaMaster.App.Logic.Parts;
using AquaMaster.Core.Services;
using System.Globalization;
using AquaMaster.Core.Services.OrientationService;
using AquaMaster.Core.Helpers;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;

namespace AquaMaster.App.Logic.Presentation
{
	internal class LoggerViewModel : AmViewModel
	{
		#region Fields

		/// <summary>
		/// Subsystem index of the totalizer logger; it selects the device values used for the
		/// maximum span and start date, and it lifts the lower date limit in CheckLoggerLimits.
		/// </summary>
		public const int TotalizerServiceId = 10;

		#region Service injections

		private readonly MvxSubscriptionToken _currentDeviceChangeEventToken;
		private readonly ICurrentDevice _device;
		private readonly ILoggerService _logger;
        private readonly IMailService _mailService;
        private readonly IMvxMessenger _messenger;
		private readonly IOrientationService _orientationService;
		
		#endregion

		public const string Timestamp = "Timestamp";
		private readonly string _appendAfterLabel;
		private readonly string _appendBeforeLabel;
		private readonly string _clearLabel;

        /// <summary>
        /// Earliest and latest times the device reports for its log; the pickers' bounds are built
        /// from these, while _fromHolder and _toHolder hold the range that is actually requested.
        /// </summary>
        private DateTime _loggerFromRange;
        private DateTime _loggerToRange;
		
		private DateTime _fromDate;
	    private TimeSpan _fromTime;
		private bool _landscape;
        private LoggerData _loggerData;
        private MvxSubscriptionToken _loggerDataRecieved;

        private List<LoggerOption> _loggerOptions;

        private DateTime _maximumFromDate;
        private DateTime _maximumToDate;
        private DateTime _minimumFromDate;
        private DateTime _minimumToDate;

        private bool _nfcActive;
        private MvxSubscriptionToken _nfcConnectionStateToken;
        private MvxSubscriptionToken _orientationChanged;
        private double _progress;
        private MvxSubscriptionToken _progressBarForPacketsChangedToken;
        private string _progressPercent;
		private LoggerOption _selectedOption;
		private readonly string _showChartLabel;
		private bool _showingChart;
		private readonly string _showTableLabel;
        private bool _noDataReceived;
        
		private DateTime _toDate;
	    private TimeSpan _toTime;

        /// <summary>
        /// Longest range preselected at construction, derived by GetMaximumTimespan; it is zero
        /// when the device lacks either source value.
        /// </summary>
        private TimeSpan _maxTimeSpan;
        private string _maximumTimeRangeLabel;

        #endregion

        #region Constructors and initializing

        /// <summary>
        /// Reads the device bounds first, because the starting range and the picker limits below
        /// are all derived from them.
        /// </summary>
        public LoggerViewModel(HeaderPartViewModel hpvm,
            ToastPartViewModel tpvm,
            IMvxMessenger messenger,
            ILoggerService logger,
            ICurrentDevice currentDevice,
			IOrientationService orientationService, 
			IMailService mailService) {

            _messenger = messenger;
            _logger = logger;
            _device = currentDevice;
			_orientationService = orientationService;
            _mailService = mailService;

            Hpvm = hpvm;
            Hpvm.Title = "Label.Common.Logger".Translate();
            Hpvm.TitleImage = "ic_chart.png";
            Hpvm.ShareCommand = ShareCommand;
            Hpvm.MoreControlVisible = true;
            Hpvm.MoreCommand = MoreCommand;

            Tpvm = tpvm;

            _loggerFromRange = GetLoggerMinimumDate();
            _loggerToRange = GetLoggerMaximumDate();

            _maxTimeSpan = GetMaximumTimespan();

            // in some loggers the minimum date has seconds, we need it starting at 0 seconds
            if (_loggerFromRange.Second > 0)
                _loggerFromRange = _loggerFromRange.AddSeconds(-_loggerFromRange.Second);

            // The end of the request starts at the device's latest time, seconds included; the
            // ToTime getter hides the seconds but GetData sends _toHolder as it is.
            _toHolder = _loggerToRange;

            // If the log is longer than the maximum span, the start is set that span before the
            // end, truncated to the minute; e.g. end 10:37:20 with a two-day span gives a start
            // two days earlier at 10:37:00. With a zero span and an earlier log start, the start
            // becomes the end's minute.
            if (_loggerFromRange < _loggerToRange.Add(-_maxTimeSpan))
            {
                _fromHolder = new DateTime(_loggerToRange.Year, _loggerToRange.Month, _loggerToRange.Day, _loggerToRange.Hour, _loggerToRange.Minute, 0).Add(-_maxTimeSpan);
            }
            else
            {
                _fromHolder = _loggerFromRange;
            }

            MaximumFromDate = new DateTime(_loggerToRange.Year, _loggerToRange.Month, _loggerToRange.Day);
            MinimumFromDate = new DateTime(_loggerFromRange.Year, _loggerFromRange.Month, _loggerFromRange.Day);

            MaximumToDate = new DateTime(_loggerToRange.Year, _loggerToRange.Month, _loggerToRange.Day);
            // FromDate reads _fromHolder, so this must follow its assignment above; it keeps the
            // to picker from going before the from day.
            MinimumToDate = FromDate;

            ShowingChart = true;
            _showTableLabel = StringTranslationExtensions.Translate("Label.ShowTable");
            _showChartLabel = StringTranslationExtensions.Translate("Label.ShowChart");
            _clearLabel = StringTranslationExtensions.Translate("Label.Clear");
            _appendAfterLabel = StringTranslationExtensions.Translate("Label.AppendAfter");
            _appendBeforeLabel =StringTranslationExtensions.Translate("Label.AppendBefore");

            // The "dd\.hh\:mm" format prints days, hours and minutes, so a span of 16 days 16
            // hours shows as "16.16:00".
            _maximumTimeRangeLabel = "Label.LabelMaxiumTimespan".Translate() + _maxTimeSpan.ToString(@"dd\.hh\:mm");

        }

        /// <summary>
        /// Multiplies the two 16-bit totalizer values and 1.6, truncates the product to a whole
        /// number and treats it as minutes; e.g. 15 and 1000 give 24000 minutes, which is 16 days
        /// 16 hours.
        /// </summary>
        private TimeSpan GetMaximumTimespan()
        {
            var logTimeValue = _device.AmDevice.CurrentValues.FirstOrDefault(x => x.DataObjectIndex == 1 && x.SubSysIndex == TotalizerServiceId);
            var numberOfLogsValue = _device.AmDevice.CurrentValues.FirstOrDefault(x => x.DataObjectIndex == 2 && x.SubSysIndex == TotalizerServiceId);

            if (numberOfLogsValue == null || logTimeValue == null)
                return TimeSpan.Zero;

            short logTime = BitConverter.ToInt16(logTimeValue.Value, 0);
            int numberOfLogs = BitConverter.ToInt16(numberOfLogsValue.Value, 0);

            float space = 1.6f;

            return new TimeSpan((int)(logTime * numberOfLogs * space) * TimeSpan.TicksPerMinute);
        }

        /// <summary>
        /// Uses the value at subsystem 17, object 1 as the log's end; when the device lacks it, the
        /// current local time is used.
        /// </summary>
        private DateTime GetLoggerMaximumDate()
        {
            var endDateValue = _device.AmDevice.CurrentValues.FirstOrDefault(x => x.DataObjectIndex == 1 && x.SubSysIndex == 17);

            if (endDateValue == null)
            {
                return DateTime.Now;
            }

            return LoggerViewModel.GetDateTime(endDateValue);
        }

        /// <summary>
        /// Reads the first four bytes of the value as an unsigned count of seconds since the Unix
        /// epoch, in the machine's byte order, and returns a UTC time.
        /// </summary>
        private static DateTime GetDateTime(AquaMaster.Core.AmDevice.DeviceValue dateValue)
        {
            uint unixTimeStamp = BitConverter.ToUInt32(dateValue.Value, 0);

            DateTime minDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            minDate = minDate.AddSeconds(unixTimeStamp);

            return minDate;
        }

        /// <summary>
        /// Without a start value, a fixed date at the current time of day is used, so the lower
        /// bound stays far in the past.
        /// </summary>
        private DateTime GetLoggerMinimumDate()
        {
            var startDateValue = _device.AmDevice.CurrentValues.FirstOrDefault(x => x.DataObjectIndex == 5 && x.SubSysIndex == TotalizerServiceId);

            if (startDateValue != null)
            {
                return LoggerViewModel.GetDateTime(startDateValue);
            }

            return new DateTime(2000, 1, 1,
                DateTime.Now.Hour,
                DateTime.Now.Minute,
                DateTime.Now.Second);
        }

        #endregion

        #region Properties

        public ToastPartViewModel Tpvm { get; set; }

        public HeaderPartViewModel Hpvm { get; set; }

        public bool InLandscape {
			get {
				return _landscape;
			}
			set {
				SetProperty (ref _landscape, value); 
			}
		}

        /// <summary>
        /// Each get returns a new command; the header keeps the instance it was given in the
        /// constructor.
        /// </summary>
        public ICommand ShareCommand {
			get { 
				return new MvxCommand(ShareData); 
			} 
		}

        public ICommand MoreCommand
        {
            get
            {
                return new MvxCommand(MoreAction);
            }
        }

        public ICommand FocusCommand
        {
            get
            {
                // Focuses whatever element the view passes as the parameter; a null parameter
                // throws.
                return new MvxCommand<VisualElement>((obj) => { obj.Focus(); });
            }
        }

		public float Opacity
		{
			get
			{
				// Android at major version 6 or later gets full opacity; every other case gets
				// 0.75.
				if (CrossDeviceInfo.Current.Platform == Platform.Android)
				{
					return (CrossDeviceInfo.Current.VersionNumber.Major >= 6) ? 1f : .75f;
				}
				return .75f;
			}
		}

		public bool NfcActive
		{
			get
			{
				return _nfcActive;
			}
			set
			{
				SetProperty(ref _nfcActive, value);
			}
		}

        public string MaximumTimeSpan
        {
            get
            {
                return _maximumTimeRangeLabel;
            }
        }

		/// <summary>
		/// Setting an option also re-runs CheckLoggerLimits, so the lower bound of the from picker
		/// follows the chosen logger.
		/// </summary>
		public LoggerOption SelectedOption
		{
			get
			{
				return _selectedOption;
			}
			set
			{
				SetProperty(ref _selectedOption, value);
                CheckLoggerLimits();
            }
		}

        bool _applyLimits;
        public bool ApplyLimits
        {
            get
            {
                return _applyLimits;
            }
            set
            {
                SetProperty(ref _applyLimits, value);
                
            }
        }

        /// <summary>
        /// The totalizer option drops the from limit to DateTime.MinValue and clears ApplyLimits.
        /// Any other option, including null, restores the from limit to the day the device log
        /// starts.
        /// </summary>
        private void CheckLoggerLimits()
        {
            // TotalizerServiceId (10)
            if (this.SelectedOption?.ServiceId == TotalizerServiceId)
            {
                this.ApplyLimits = false;
                this.MinimumFromDate = DateTime.MinValue;
            }
            else
            {
                this.ApplyLimits = true;
                MinimumFromDate = new DateTime(_loggerFromRange.Year, _loggerFromRange.Month, _loggerFromRange.Day);
            }

        }

        public MvxCommand RetriveData => new MvxCommand(GetData);

        /// <summary>
        /// The two times that are sent in the request; the date and time properties below only read
        /// or rewrite parts of these.
        /// </summary>
        DateTime _toHolder;
        DateTime _fromHolder;

        public TimeSpan ToTime
	    {
	        get
	        {
	            return new TimeSpan(_toHolder.Hour, _toHolder.Minute,0);
	        }
	        set
	        {
	            // _toTime only raises the change; the value that counts is written to _toHolder on
	            // the next line.
	            this.SetProperty(ref _toTime, value);
	            _toHolder = new DateTime(_toHolder.Year, _toHolder.Month, _toHolder.Day, value.Hours, value.Minutes, 0);
            }
	    }

	    public double Progress
	    {
	        get { return _progress; }
	        set { SetProperty(ref _progress, value); }
	    }

	    public string ProgressPercent
	    {
	        get { return _progressPercent; }
	        set { SetProperty(ref _progressPercent, value); }
	    }

	    public TimeSpan FromTime
	    {
	        get
	        {
                return new TimeSpan(_fromHolder.Hour, _fromHolder.Minute, 0);
            }
	        set
	        {
	            SetProperty(ref _fromTime, value);
	            // Only hours and minutes are kept; the seconds are reset to zero, so a time of
	            // 10:14:30 is stored as 10:14:00.
	            _fromHolder = new DateTime(_fromHolder.Year, _fromHolder.Month, _fromHolder.Day, value.Hours, value.Minutes, 0);
            }
	    }


        public DateTime FromDate
        {
            get
            {
                return new DateTime(_fromHolder.Year, _fromHolder.Month, _fromHolder.Day);
            }
            set
            {
                // Replaces only the date and keeps the held time of day, then moves MinimumToDate
                // to that day so the end cannot be picked before the start.
                this._fromHolder = new DateTime(value.Year, value.Month, value.Day, _fromHolder.Hour, _fromHolder.Minute, _fromHolder.Second);
                RaisePropertyChanged("FromDate");
                MinimumToDate = new DateTime(value.Year, value.Month, value.Day);
            }
        }

        public DateTime ToDate
        {
            get
            {
                return new DateTime(_toHolder.Year, _toHolder.Month, _toHolder.Day);
            } 
			set
			{
                // Unlike FromDate, this leaves the picker limits untouched.
                this._toHolder = new DateTime(value.Year, value.Month, value.Day, _toHolder.Hour, _toHolder.Minute, _toHolder.Second);
				RaisePropertyChanged ("ToDate");
			}
        }

        public DateTime MinimumToDate
        {
            get
            {
                return _minimumToDate;
            }
            set
            {
                SetProperty(ref _minimumToDate, value);
            }
        }

        public DateTime MaximumToDate
        {
            get
            {
                return _maximumToDate;
            }
            set
            {
                SetProperty(ref _maximumToDate, value);
            }
        }

        public DateTime MinimumFromDate
        {
            get
            {
                return _minimumFromDate;
            }
            set
            {
                SetProperty(ref _minimumFromDate, value);
            }
        }

        public DateTime MaximumFromDate
        {
            get
            {
                return _maximumFromDate;
            }
            set
            {
                SetProperty(ref _maximumFromDate, value);
            }
        }

        public List<LoggerOption> LoggerOptions
	    {
	        get
	        {
	            return _loggerOptions;
	        }
	        set
	        {
	            SetProperty(ref _loggerOptions, value);
	        }
	    }

        public LoggerData LoggerData
        {
            get
            {
                return _loggerData;
            }
            set
            {
                SetProperty(ref _loggerData, value);
            }
        }

	    public bool ShowingChart
	    {
	        get { return _showingChart; }
            set
            {
                SetProperty(ref _showingChart, value);
            }
	    }

        /// <summary>
        /// Empties both the screen and the logger service's copy, so OnViewAppearing will not
        /// restore the old data; portrait is forced and the share and more buttons are hidden.
        /// </summary>
        public void ClearLoggerData()
        {
            LoggerData = null;
            _logger.ClearLoggerData();
			_orientationService.SetPossibleOrientations(Orientation.Portrait);
            Hpvm.ShareControlVisible = false;
            Hpvm.MoreControlVisible = false;
            NoDataReceived = false;
        }


        /// <summary>
        /// The first entry switches with the current view; the answer is matched by its translated
        /// text, so a cancelled sheet matches none of the labels and changes nothing.
        /// </summary>
        private async void MoreAction()
        {
            List<string> mActions = new List<string>();

            if (ShowingChart)
            {
                mActions.Add(_showTableLabel);
            }
            else
            {
                mActions.Add(_showChartLabel);
            }

            mActions.Add(_clearLabel);
            mActions.Add(_appendBeforeLabel);
            mActions.Add(_appendAfterLabel);

			var actionResult = await base.DisplayActionSheet(new ActionSheetArgs(null, null, null, mActions.ToArray()));

            if (actionResult == _showTableLabel)
            {
				// The table is shown upright and the chart sideways, so the allowed orientation
				// follows the view.
				ShowingChart = false;
                _orientationService.SetPossibleOrientations(Orientation.Portrait);
            }
            else if(actionResult == _showChartLabel)
            {
                ShowingChart = true;
                _orientationService.SetPossibleOrientations(Orientation.Landscape);
            }
            else if (actionResult == _clearLabel)
            {
                ClearLoggerData();
            }
            else if( actionResult == _appendBeforeLabel)
            {
                PrepareForContinueDownloadBefore();
            }
            else if (actionResult == _appendAfterLabel)
            {
                PrepareForContinueDownloadAfter();
            }

        }
        /// <summary>
        /// Starts the next request where the loaded data ends. FromDate keeps the held seconds but
        /// FromTime then resets them, so a last record at 10:14:30 gives a start of 10:14:00.
        /// </summary>
        private async void PrepareForContinueDownloadAfter()
        {
			if (LoggerData == null || !LoggerData.Series.Any() || !LoggerData.Series[0].Records.Any())
			{
				return;
			}
			DateTime originalDate = LoggerData.Series[0].Records.Last().Time;
            FromDate = new DateTime(originalDate.Year, originalDate.Month, originalDate.Day);
            FromTime = new TimeSpan(originalDate.Hour, originalDate.Minute, originalDate.Second);

            // The FromTime setter raises its change only when the backing field differs, so both
            // are raised here to make the pickers re-read _fromHolder.
            RaisePropertyChanged("FromDate");
            RaisePropertyChanged("FromTime");

            // Reuses the option of the loaded request, which also re-runs CheckLoggerLimits.
            SelectedOption = LoggerData.Request.Request;

			await base.DisplayAlertDialog(new DisplaySingleChoiceAlertArgs("Label.Common.Logger".Translate(),
				"Label.AppendNewDataMessage".Translate(),
				"Label.Ok".Translate()));
        }

        /// <summary>
        /// Presets the end of the next request from the first loaded record; it returns with no
        /// effect when there is no data or the first series is empty.
        /// </summary>
        private async void PrepareForContinueDownloadBefore()
        {
			if (LoggerData == null || !LoggerData.Series.Any() || !LoggerData.Series[0].Records.Any())
			{
				return;
			}
			DateTime originalDate = LoggerData.Series[0].Records.First().Time;
            var dif = LoggerData.Series[0].Records.Count > 1 ? LoggerData.Series[0].Records[1].Time : originalDate;

            // When the first record has seconds, the sum equals the second record's time; e.g.
            // records at 10:14:30 and 10:29:30 give an end of 10:29:30. With one record it stays
            // at the first.
            if(originalDate.Second > 0)
            {
                originalDate = originalDate + (dif - originalDate);
            }

            // Writes the holder directly, seconds included, bypassing the setters, so ToDate and
            // ToTime must be raised here by hand.
            _toHolder = new DateTime(originalDate.Year, originalDate.Month, originalDate.Day, originalDate.Hour, originalDate.Minute, originalDate.Second);
            RaisePropertyChanged("ToDate");
            RaisePropertyChanged("ToTime");
            SelectedOption = LoggerData.Request.Request;

			await base.DisplayAlertDialog(new DisplaySingleChoiceAlertArgs("Label.Common.Logger".Translate(),
				"Label.AppendNewDataMessage".Translate(),
				"Label.Ok".Translate()));

        }
		/// <summary>
		/// Options must be built before the match; if none matches, SelectedOption becomes null and
		/// limits apply. A null option throws as soon as any option exists.
		/// </summary>
		public void Init(LoggerOption option) {
			BuildLoggerOptions();

			SelectedOption = LoggerOptions.FirstOrDefault(x => x.LoggerRequest == option.LoggerRequest && x.ServiceId == option.ServiceId);
		}

        
		public override void OnViewAppearing() {
			base.OnViewAppearing ();

			// Each token is kept in a field because disposing it ends that subscription;
			// OnViewDisappearing relies on all four being set here.
			_nfcConnectionStateToken = _messenger.Subscribe <NfcConnectionStateEvent>((evt) => NfcActive = evt.ConnectionState);
			_progressBarForPacketsChangedToken = _messenger.Subscribe<ProgressBarForPacketsChangedEvent>(ProgressChanged);
			_loggerDataRecieved = _messenger.Subscribe<LoggerDataReceivedEvent>(LoggerDataRecieved);
			_orientationChanged = _messenger.Subscribe<OrientationChangedEvent>(OrientationChanged);

			// Data loaded before the view left is restored from the service, with the landscape
			// chart and share button.
			if (_logger.LatestLoggerData != null)
			{
				LoggerData = _logger.LatestLoggerData;
				_orientationService.SetPossibleOrientations(Orientation.Landscape);
				Hpvm.ShareControlVisible = true;
			}
			else
			{
				Hpvm.ShareControlVisible = false;
                Hpvm.MoreControlVisible = false;
				_orientationService.SetPossibleOrientations(Orientation.Portrait);
			}

		}

        
		public bool NoDataReceived
		{
			get
			{
				return _noDataReceived;
			}
			set
			{
				SetProperty(ref _noDataReceived, value);
			}
		}

        /// <summary>
        /// Builds the CSV with ";" as separator: a header of the timestamp title, then each series'
        /// name and units, or a generic label when its records mix units. Each row is the time of
        /// record i of the first series followed by value;units for every series, so every series
        /// needs at least as many records as the first.
        /// </summary>
        private async void ShareData()
        {
            string row = string.Empty;
            StringBuilder generatedData = new StringBuilder();
            
            // The file date falls back to today and is replaced by the first record's date when
            // there is a series.
            DateTime today = DateTime.Now;
            string todayStr = today.ToString("yyyy-MM-dd");
            
            if(LoggerData != null)
            {
                generatedData.Append(LoggerData.TranslatedTitles[LoggerViewModel.Timestamp]);
                foreach (var series in LoggerData.Series)
                {
                    generatedData.Append(";");
                    generatedData.Append(series.Name);
                    generatedData.Append(";");

                    if (series.Records.TrueForAll(x => (x.Units == series.Units)))
                    {
                        generatedData.Append(series.Units);
                    }
                    else
                    {
                        generatedData.Append("Label.Units".Translate());
                    }
                }

                generatedData.Append(Environment.NewLine);

                if (LoggerData.Series.Count > 0)
                {
                    for (int i = 0; i < LoggerData.Series[0].Records.Count; i++)
                    {
                        today = LoggerData.Series[0].Records[i].Time;
                        row = today.ToString("dd/MM/yyyy HH:mm:ss");
                        foreach (var series in LoggerData.Series)
                        {
                            // Values must be boxed float or double; any other boxed type fails the
                            // cast. They are written in the current UI culture, so the decimal
                            // mark follows the device.
                            if(series.Records[i].Value is Single)
                                row += ";" + ((Single)series.Records[i].Value).ToString(CultureInfo.CurrentUICulture);
                            else
                                row += ";" + ((double)series.Records[i].Value).ToString(CultureInfo.CurrentUICulture);
                            
                            row += ";" + series.Records[i].Units;
                        }

                        row += Environment.NewLine;

                        generatedData.Append(row);
                    }

                    // The first series must have a record here, or this index throws.
                    today = LoggerData.Series[0].Records[0].Time;
                    todayStr = today.ToString("yyyy-MM-dd");
                }
                
                // A copy stays in the store, where the logger files screen lists it for a later mail.
                MvvmCross.Platform.Mvx.Resolve<IPersistentStore>().WriteToFile($"{"Logger data"} - <{_device.AmDevice.CurrentDeviceInfo.DeviceTag}_{todayStr}>.csv", Encoding.UTF8.GetBytes(generatedData.ToString()));
                // The mail carries the same text as the stored file, under the same name, with no
                // addresses filled in.
                await _mailService.ComposeEmail(string.Empty,
                    string.Empty, 
                    $"{"Share.LoggerTitle".Translate()} - <{_device.AmDevice.CurrentDeviceInfo.DeviceTag}_{todayStr}>",
                    "Share.LoggerMessage".Translate(),
                    false,
                    new List<EmailAttachment>()
                    {
                        new EmailAttachment(){ContentType = "text/csv", FileName = $"{"Logger data"} - <{_device.AmDevice.CurrentDeviceInfo.DeviceTag}_{todayStr}>.csv", Content = new string[]{generatedData.ToString()}}
                    },
                    null);
            }
        }

        private void OrientationChanged(OrientationChangedEvent obj)
        {
            // An undefined orientation while data exists is treated as landscape, which hides the
            // more button; every other case shows it.
            if (obj.Current == Orientation.Undefined
                && _logger.LatestLoggerData != null)
            {
                InLandscape = true;
                Hpvm.MoreControlVisible = false;
            }
            else
            {
                InLandscape = false;
                Hpvm.MoreControlVisible = true;
            }
        }

        public override void OnViewDisappearing() {
			base.OnViewDisappearing ();

			// Throws if OnViewAppearing has not run first, since the tokens are only set there.
			_nfcConnectionStateToken.Dispose();
			_progressBarForPacketsChangedToken.Dispose();
			_loggerDataRecieved.Dispose();
			_orientationChanged.Dispose();

			Hpvm.ShareControlVisible = false;
			_orientationService.SetPossibleOrientations(Orientation.Portrait);
		}

		private void LoggerDataRecieved(LoggerDataReceivedEvent obj) {
			// Only data with a non-empty first series is shown; otherwise NoDataReceived is set
			// and LoggerData stays as GetData left it, null.
			if (obj.Data != null && obj.Data.Series.Any() && obj.Data.Series[0].Records.Any()) {
				LoggerData = obj.Data;
				_orientationService.SetPossibleOrientations(Orientation.Landscape);
				Hpvm.ShareControlVisible = true;
                Hpvm.MoreControlVisible = true;
                NoDataReceived = false;
                // Refreshes every binding at once, so the chart, table and header pick up the new
                // data together.
                RaiseAllPropertiesChanged();
			}
            else
            {
                NoDataReceived = true;
            }
		}

		/// <summary>
		/// Only functionalities that name a dependency whose security bit is unlocked are offered;
		/// those with no dependency are left out, so the list can be shorter than its capacity.
		/// </summary>
		private void BuildLoggerOptions() {
			var security = _device.AmDevice.GetSecurityFeature();

			LoggerOptions = new List<LoggerOption>(_device.AmDevice.DeviceDef.ApplicationLoggerFunctionalities.Count);

			foreach (var x in _device.AmDevice.DeviceDef.ApplicationLoggerFunctionalities) {
				if (x.Logger.Dependency != null && SecurityHelper.IsUnlocked(security, _device.AmDevice.DeviceDef.GetSecurityBit(x.Logger.Dependency)))
					LoggerOptions.Add(new LoggerOption {
						LoggerRequest = x.Logger.Retrival.DataObjectIndex,
						ServiceId = x.Logger.Retrival.SubsysIndex,
						Title = x.Logger.Title.Translate(),
						Name = x.Logger.Name.Translate(),
						BlockSize = AbstractLoggerService.CalculateSize(x.Logger.RecordFormat.Records)
					});
			}
		}

		private void ProgressChanged(ProgressBarForPacketsChangedEvent s) {
			// Messenger events can arrive off the UI thread, so the bound values are set on the
			// main thread.
			Device.BeginInvokeOnMainThread(() => {
				// The ratio is clamped at 1, e.g. 37 of 100 packets gives 0.37 shown as about "37
				// %". A zero total gives infinity, clamped to 1, or NaN when the current packet is
				// also zero.
				Progress = (double)s.CurrentPacket / s.TotalPackets;
				Progress = Math.Min(Progress, 1);
				ProgressPercent = string.Format("{0:P0}", Progress);
			});
		}

		private void ResetLogger() {
			_logger.ResetLogger();
		}

		/// <summary>
		/// Clears the old result first so the screen waits for the new one, then publishes the
		/// chosen option and both full holder times with no interval.
		/// </summary>
		public async void GetData() {
            NoDataReceived = false;
            LoggerData = null;
            _logger.RequestLoggerReadOut ();
			_messenger.Publish(new LoggerRetrivalParamsEvent(this, new LoggerRetrivalRequest(SelectedOption, _fromHolder, _toHolder, null)));
			_messenger.Publish(new ToastMessageEvent(this, "App.Message.NfcActionSet".Translate()));
		}

		public async void GenerateData() {
			// Fills LoggerData with 100 records 15 minutes apart; the seeded Random makes the
			// values the same each run, a fixed base below 10 plus a part below 1 per record.
			int recordCount = 100;

			var data = new LoggerData
			{
				Request = new LoggerRetrivalRequest(new LoggerOption() { BlockSize =1, LoggerRequest = 1, ServiceId = 1, Title="Test", TranslatedTitle = "Test"}, DateTime.MinValue, DateTime.MaxValue, new IntervalOptions() {Interval = 15, Name="Interval" })
			};

			var series = new Series(recordCount);
			series.Name = "Test series";
			series.Units = "some units";
			series.Offset = 0;
			series.UnitsDictionary = new Dictionary<string, string>() { { "some units", "some units" }, };

			var date = new DateTime(2017, 2, 2, 17, 00, 00, DateTimeKind.Utc);

			Random rand = new Random(10);
			double random = rand.NextDouble() * 10;

			for (int i = 0; i < recordCount; i++) {
				series.Records.Add(new Record {
					Time = date.AddMinutes(15 * i),
					Value = random + rand.NextDouble()
				});
			}

			data.Series = new List<Series>(1);
			data.Series.Add(series);

			LoggerData = data;
		}

		#endregion
    }
}
