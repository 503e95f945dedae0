/*
 * Shows point figures for a chosen center. On the first appearance it loads the center list and
 * preselects the center whose id is "000", then loads that center's points. After that,
 * CenterItemChangedCommand records the picked index and SubmitCommand loads points for it.
 * LoadPoints copies each figure from the loaded Point into its own bindable property and formats
 * the two week-ending labels. IsBusy keeps loads from overlapping, and IsVisible turns true only
 * after a successful points load.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Services;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels
{
    public class PointCountViewModel : BaseViewModel
    {
        /// <summary>
        /// Makes OnViewAppearing load centers only once, on the first appearance.
        /// </summary>
        private bool _firstTime = true;

        /// <summary>
        /// -1 means no center is selected; CenterItemChanged and Submit both ignore it.
        /// </summary>
        private int _selectedCenterIndex = -1;

        private ICenterService _centerService;
        private ObservableCollection<Core.Center> _centers;

        private IPointsService _pointsService;
        private Core.Point _points;

        private bool _isVisible;

        private Command _centerItemChangedCommand;
        private Command _submitCommand;

        private double _headCountLeft;
        private double _headCountRight;
        private double _prevPointsLeft;
        private double _prevPointsRight;
        private double _carryOverPointsLeft;
        private double _carryOverPointsRight;
        private double _currentPointsLeft;
        private double _currentPointsRight;
        private string _week1;
        private string _week2;

        public PointCountViewModel() : base()
        {
            _centerService = IOC.Get<ICenterService>();
            _pointsService = IOC.Get<IPointsService>();
        }

        public ObservableCollection<Core.Center> Centers
        {
            get
            {
                return _centers;
            }
            set
            {
                SetProperty(ref _centers, value);
            }
        }

        public Core.Point Points
        {
            get
            {
                return _points;
            }
            set
            {
                SetProperty(ref _points, value);
            }
        }

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                SetProperty(ref _isVisible, value);
            }
        }
        public int SelectedCenterIndex
        {
            get
            {
                return _selectedCenterIndex;
            }
            set
            {
                SetProperty(ref _selectedCenterIndex, value);
            }
        }
        
        public ICommand CenterItemChangedCommand
        {
             get
            {
                if(_centerItemChangedCommand == null)
                {
                    // The command takes the picker index as an int parameter.
                    _centerItemChangedCommand = new Command<int>((value)=>
                    {
                        CenterItemChanged(value);
                    });
                }

                return _centerItemChangedCommand;
            }
        }
        /// <summary>
        /// Ignores -1 so that clearing a selection leaves the last chosen index in place.
        /// </summary>
        public void CenterItemChanged(int selectedCenterIndex)
        {
            if (selectedCenterIndex == -1)
                return;

            SelectedCenterIndex = selectedCenterIndex;
        }
        public ICommand SubmitCommand
        {
             get
            {
                if(_submitCommand == null)
                {
                    _submitCommand = new Command((obj)=>
                    {
                        Submit();
                    });
                }

                return _submitCommand;
            }
        }

        /// <summary>
        /// Loads points only when a center has been selected.
        /// </summary>
        private void Submit()
        {
            if (SelectedCenterIndex == -1)
                return;

            LoadPoints(SelectedCenterIndex);
        }

        public double HeadCountLeft
        {
            get { return _headCountLeft; }
            set { SetProperty(ref _headCountLeft, value); }
        }

        public double HeadCountRight
        {
            get { return _headCountRight; }
            set { SetProperty(ref _headCountRight, value); }
        }

        public double PrevPointsLeft
        {
            get { return _prevPointsLeft; }
            set { SetProperty(ref _prevPointsLeft, value); }
        }

        public double PrevPointsRight
        {
            get { return _prevPointsRight; }
            set { SetProperty(ref _prevPointsRight, value); }
        }

        public double CarryOverPointsLeft
        {
            get { return _carryOverPointsLeft; }
            set { SetProperty(ref _carryOverPointsLeft, value); }
        }

        public double CarryOverPointsRight
        {
            get { return _carryOverPointsRight; }
            set { SetProperty(ref _carryOverPointsRight, value); }
        }

        public double CurrentPointsLeft
        {
            get { return _currentPointsLeft; }
            set { SetProperty(ref _currentPointsLeft, value); }
        }

        public double CurrentPointsRight
        {
            get { return _currentPointsRight; }
            set { SetProperty(ref _currentPointsRight, value); }
        }

        public string Week1
        {
            get { return _week1; }
            set
            {
                // Stores the wrapped text, so a value X is read back as "NEW POINTS FOR WEEK
                // ENDING X:". Assigning that read-back value again would wrap it a second time.
                string newValue = "NEW POINTS FOR WEEK ENDING " + value + ":";
                SetProperty(ref _week1, newValue);
            }
        }

        public string Week2
        {
            get { return _week2; }
            set
            {
                string newValue = "NEW POINTS FOR WEEK ENDING " + value + ":";
                SetProperty(ref _week2, newValue);
            }
        }


        /// <summary>
        /// Runs as async void and returns at once if another load is busy. It fetches points for
        /// the center at the given index and copies each figure into its bindable property. It then
        /// shows the result. Any failure, including an index past the end of Centers, resets
        /// Points, hides the section and reports the exception. The copied numbers keep their old
        /// values.
        /// </summary>
        private async void LoadPoints(int selectedCenterIndex)
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                IsVisible = false;

                if (Centers.Count > selectedCenterIndex)
                {
                    var centerId = Centers[selectedCenterIndex].CenterId;

                    Points = await _pointsService.LoadPoints(centerId);

                    HeadCountLeft = Points.HeadCountLeft;
                    HeadCountRight = Points.HeadCountRight;
                    PrevPointsLeft = Points.PrevPointsLeft;
                    PrevPointsRight = Points.PrevPointsRight;
                    CarryOverPointsLeft = Points.CarryOverPointsLeft;
                    CarryOverPointsRight = Points.CarryOverPointsRight;
                    CurrentPointsLeft = Points.CurrentPointsLeft;
                    CurrentPointsRight = Points.CurrentPointsRight;
                    // Converts the week-ending values and formats them with the "d" short-date
                    // pattern of the current culture before they are wrapped by the Week setters.
                    Week1 = System.Convert.ToDateTime(Points.PrevWeekEnding).ToString("d");
                    Week2 = System.Convert.ToDateTime(Points.CurrentWeekEnding).ToString("d");

                    IsVisible = true;

                    IsBusy = false;
                }
                else
                {
                    throw new System.Exception("Selected Center doesn't exist");
                }
            }
            catch (System.Exception ex)
            {
                Points = new Core.Point();
                IsBusy = false;
                IsVisible = false;
                ExceptionsManager.Manage(this, ex);
            }
        }
        /// <summary>
        /// Fetches the centers and replaces Centers only when the result has at least one entry. It
        /// then looks for the center with id "000" and selects and loads it. If no such center
        /// exists, nothing is selected and no points are loaded. On failure, Centers becomes an
        /// empty collection.
        /// </summary>
        public async void LoadCenters()
        {
            if (IsBusy)
                return;
            
            try
            {
                IsBusy = true;
                var result = await _centerService.LoadCenters();
                // Cleared before the loop; otherwise the LoadPoints call below would return
                // straight away at its IsBusy check.
                IsBusy = false;

                if (result != null && result.Count > 0)
                {
                    Centers = new ObservableCollection<Core.Center>(result);

                    foreach (var center in Centers)
                    {
                        if (center.CenterId == "000")
                        {
                            var index = Centers.IndexOf(center);
                            SelectedCenterIndex = index;
                            // Raises the notification explicitly after SetProperty, so bound views
                            // are told of the index whether or not SetProperty raised one.
                            NotifyPropertyChanged(nameof(SelectedCenterIndex));
                            LoadPoints(index);

                            // Stops after the first match, so only one "000" center can be
                            // selected.
                            return;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Centers = new System.Collections.ObjectModel.ObservableCollection<Core.Center>();
                IsBusy = false;
                ExceptionsManager.Manage(this, ex);
            }
        }


        public override void OnViewAppearing()
        {
            base.OnViewAppearing();

            if (_firstTime)
            {
                IsVisible = false;
                LoadCenters();
                _firstTime = false;
            }
        }
    }
}
