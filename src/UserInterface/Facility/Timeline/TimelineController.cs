using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Data.Json;
using Data.User;

namespace UserInterface.Facility.Timeline
{
    /// <summary>
    /// Drives the year, month, day and hour pickers for one facility and marks days and hours when
    /// aircraft move in or out of it.
    /// </summary>
    public sealed class TimelineController : MonoBehaviour
    {
        #region Private Fields

        [SerializeField]
        CanvasGroup m_TimelineCanvasGroup;

        [SerializeField]
        Color m_ButtonDefaultColor = new Color(224f / 255f, 224f / 255f, 224f / 255f, 1);
        [SerializeField]
        Color m_ButtonTodayColor = new Color(0, 192f / 255f, 0, 1);
        [SerializeField]
        Color m_ButtonChangedColor = new Color(192f / 255f, 0, 0, 1);

        [SerializeField]
        Button m_ResetButton;

        [SerializeField]
        List<TimelineButton> m_YearButtons = new List<TimelineButton>();
        [SerializeField]
        Transform m_MonthContainer;
        [SerializeField]
        Transform m_YearContainer;
        [SerializeField]
        ToggleGroup m_YearToggleGroup;
        [SerializeField]
        ToggleGroup m_DayToggleGroup;
        [SerializeField]
        Transform m_DayContainer;
        [SerializeField]
        GameObject m_DayPrefab;

        /// <summary>
        /// Indexed by year offset from the current year, so it needs an entry for every year
        /// button.
        /// </summary>
        [SerializeField]
        Color[] m_YearButtonColors;
        [SerializeField]
        List<TimelineButton> m_HourButtons = new List<TimelineButton>();

        List<TimelineButton> m_MonthButtons = new List<TimelineButton>();
        List<TimelineButton> m_DayButtons = new List<TimelineButton>();

        /// <summary>
        /// Facility whose aircraft moves are coloured; set through SetFacility.
        /// </summary>
        uint m_FacilityID;

        int m_ViewedMonth = 0;
        int m_ViewedYear = 0;
        int m_ViewedDay = 0;
        int m_ViewedHour = 0;
        DateTime m_SelectedDate;

        #endregion

        #region Public

        public DateTime selectedDate
        {
            get
            {
                return m_SelectedDate;
            }
            set
            {
                SetDate(value);
            }
        }
        public delegate void OnDateCallback(DateTime currentDate);
        public event OnDateCallback onDateChangedCB;
        public event OnDateCallback onResetClickedCB;
        #endregion

        /// <summary>
        /// Each time the timeline is shown it goes back to today and recolours months and days for
        /// the current year.
        /// </summary>
        private void OnEnable()
        {
            ResetTimeline();
            ColorMonthsAndDays();
        }

        /// <summary>
        /// Month buttons are taken from the container's children in order, so child i must be month
        /// i + 1.
        /// </summary>
        void Awake()
        {
            foreach (Transform monthPart in m_MonthContainer)
            {
                //store instance
                m_MonthButtons.Add(monthPart.GetComponent<TimelineButton>());
            }

            Initialize_Years();

            //get the Today
            m_ViewedHour = System.DateTime.Now.Hour;
            m_ViewedDay = System.DateTime.Today.Day;
            ResetTimeline();

            // The timeline starts hidden; OnEnable resets it when it is shown.
            gameObject.SetActive(false);
        }
        #region Public Methods

        public void SetFacility(uint facilityID)
        {
            m_FacilityID = facilityID;
            Refresh();
        }
        /// <summary>
        /// Resets all values to default
        /// and sets timeline values to todays date
        /// </summary>
        public void ResetTimeline()
        {
            RefreshToday();

            DateTime today = System.DateTime.Today;
            m_ViewedMonth = today.Month;
            m_ViewedYear = today.Year;
            m_ViewedDay = today.Day;
            m_ViewedHour = System.DateTime.Now.Hour;
            m_YearButtons[0].SetIsOnWithoutNotify(true);

            DateTime newdate = new DateTime(m_ViewedYear, m_ViewedMonth, m_ViewedDay, m_ViewedHour, 0, 0);
            this.SetDate(newdate);

            bool canView = UserProfile.currentUser.HasPermission(UserPermission.Hangar4caster);
            m_TimelineCanvasGroup.interactable = canView;
        }
        /// <summary>
        /// Refreshes the dates so that no dates are backwards in time
        /// </summary>
        public void RefreshDate()
        {
            SetDate(m_SelectedDate);
        }

        #endregion

        void RefreshToday()
        {
            DateTime today = System.DateTime.Today;
        }

        #region Year

        /// <summary>
        /// Initializes the existing year buttons with their labels and toggle group,
        /// selects the present year and colors the labels
        /// </summary>
        void Initialize_Years()
        {
            int thisYear = System.DateTime.Today.Year;
            m_ViewedYear = thisYear;

            //use existing components we already have in a list
            for (int i = m_YearContainer.childCount - 1; i >= 0; i--)
            {
                //initialize the label
                m_YearButtons[i].Initialize(m_YearToggleGroup, (thisYear + i).ToString());

                if (System.DateTime.Now.Year == (thisYear + i))
                {
                    m_YearButtons[i].SetIsOnWithoutNotify(true);
                }
            }

            ColorYears();
            ColorMonthsAndDays();
        }
        /// <summary>
        /// If the selected year is different from what is currently selected
        /// 
        /// If this is a year DIFFERENT than the present year, set the date to the first
        /// day of the first month and update visuals (not going to pick today's date when it's impossible to verify aircraft in past dates)
        /// 
        /// Otherwise, if we are going back to the present year, set the date to TODAY
        /// and update visuals
        /// 
        /// Refresh the current date
        /// </summary>
        /// <param name="yearIndex"></param>
        public void onSelect_Year(int yearIndex)
        {
            var selectedYear = System.DateTime.Now.Year + yearIndex;

            if (selectedYear != m_ViewedYear)
            {
                if (yearIndex == 0)
                {
                    //Going back to present year - we can pick today
                    DateTime date = System.DateTime.Now;
                    m_ViewedYear = selectedYear;
                    m_ViewedMonth = date.Month;
                    m_ViewedDay = date.Day;

                    SetDate(date);
                }
                else
                {
                    //This is a different year - set date to Jan 1, this year
                    m_ViewedYear = selectedYear;
                    m_ViewedMonth = 1;
                    m_ViewedDay = 1;

                    DateTime date = new DateTime(selectedYear, 1, 1, 0, 0, 0);
                    SetDate(date);
                }
            }

            ColorMonthsAndDays();
            Refresh();
        }

        #endregion

        #region Month
        /// <summary>
        /// If new month is different from what is currently shown
        /// If new month is today month,
        ///     if year is today year, set the date to today
        ///     otherwise set the date to first day of month
        /// otherwise, set the date to the first day of month
        /// </summary>
        /// <param name="month"></param>

        public void OnSelect_Month(int month)
        {
            if (month != m_ViewedMonth)
            {
                m_ViewedMonth = month;

                if (month == System.DateTime.Today.Month)
                {
                    if (m_ViewedYear == System.DateTime.Today.Year)
                    {
                        // The day buttons are still the old month's until SetDate rebuilds them.
                        m_ViewedDay = System.DateTime.Today.Day;
                        SetHour(System.DateTime.Now.Hour);
                    }
                    else
                    {
                        SetDay(1);
                        SetHour(0);
                    }
                }
                else
                {
                    SetDay(1);
                    SetHour(0);
                }
            }

            SetDate(new DateTime(m_ViewedYear, m_ViewedMonth, m_ViewedDay, m_ViewedHour, 0, 0));
            ColorDays();
        }
        #endregion

        #region Day
        /// <summary>
        /// Called by every day toggle, including when one switches off; only the switch-on call
        /// acts, and it finds the day from the button that is on.
        /// </summary>
        private void OnSelect_Day(bool isOn)
        {
            if (isOn == true)
            {
                for (var i = 0; i < m_DayButtons.Count; i++)
                {
                    //if this day is toggled
                    if (m_DayButtons[i].isOn == true)
                    {
                        //Set the date to the selected day
                        DateTime dateTime = new DateTime(GetYear(m_ViewedMonth, i + 1), m_ViewedMonth, i + 1);
                        m_ViewedDay = i + 1;
                        // Today is selected at the current hour, as UpdateHour shows it.
                        this.SetDate(CompareWithToday(dateTime) ? dateTime.AddHours(System.DateTime.Now.Hour) : dateTime);
                    }
                }

                UpdateHour();
            }
        }

        #endregion

        #region Hour
        /// <summary>
        /// hourIndex doubles as the index into m_HourButtons, so it must be in 0 to 23.
        /// </summary>
        public void onSelect_Hour(int hourIndex)
        {
            m_ViewedHour = hourIndex;
            this.SetHour(m_ViewedHour);

            DateTime date = new DateTime(m_ViewedYear, m_ViewedMonth, m_ViewedDay, m_ViewedHour, 0, 0);

            SetDate(date);
        }

        #endregion

        //colors the year button labels
        private void ColorYears()
        {
            for (var i = 0; i < m_YearButtons.Count; i++)
            {
                // Assign Text color
                m_YearButtons[i].GetComponentInChildren<Text>().color = m_YearButtonColors[i];
            }
        }
        private void ColorDays()
        {
            //colors the day text based on what year you are displaying
            Text[] dayTexts = m_DayContainer.GetComponentsInChildren<Text>();
            int yearOffset = m_ViewedYear - System.DateTime.Now.Year;
            for (int i = 0; i < dayTexts.Length; i++)
            {
                // A year with no entry in m_YearButtonColors breaks this lookup, for example a
                // year before the current one.
                dayTexts[i].color = m_YearButtonColors[yearOffset];
            }
        }
        private void ColorMonthsAndDays()
        {
            int yearOffset = m_ViewedYear - System.DateTime.Now.Year;

            //colors the month text based on what year you are displaying
            Text[] monthTexts = m_MonthContainer.GetComponentsInChildren<Text>();
            for (int i = 0; i < monthTexts.Length; i++)
            {
                monthTexts[i].color = m_YearButtonColors[yearOffset];
            }
            ColorDays();
        }

        /// <summary>
        /// Months before the current one can be picked only when a different year is viewed.
        /// </summary>
        public void DisablePastMonths()
        {
            DateTime date = System.DateTime.Today;
            int todayMonth = date.Month;

            for (int i = 0; i < m_MonthButtons.Count; i++)
            {
                if (i + 1 < todayMonth && m_ViewedYear == date.Year)
                {
                    m_MonthButtons[i].interactable = false;
                }
                else
                {
                    m_MonthButtons[i].interactable = true;
                }
            }
        }

        /// <summary>
        /// Sets the date/time on the calendar
        /// </summary>
        /// <param name="date"></param>
        void SetDate(DateTime date)
        {
            //pick month
            this.SetMonth(date.Month);

            //pick day
            this.SetDay(date.Day);
            ColorDays();

            //pick hour
            this.SetHour(date.Hour);

            m_SelectedDate = new DateTime(m_ViewedYear, m_ViewedMonth, m_ViewedDay, m_ViewedHour, 0, 0);

            Refresh();

            onDateChangedCB?.Invoke(m_SelectedDate);
        }

        /// <summary>
        /// Always returns the viewed year; the month and day arguments are not used.
        /// </summary>
        int GetYear(int month, int day)
        {
            return m_ViewedYear;
        }
        /// <summary>
        /// Sets the month of the day temporarily
        /// Also handles updating the days of those months
        /// Color the current month text, day text and the hour text
        /// </summary>
        /// <param name="month"></param>
        void SetMonth(int month)
        {
            RefreshToday();

            int currentYear = GetYear(month, System.DateTime.Today.Day);
            //amount of days
            int dates = DateTime.DaysInMonth(currentYear, month);


            //handles the day buttons
            foreach (Transform child in m_DayContainer)
            {
                // Destroy takes effect at the end of the frame, so the old buttons remain among
                // the container's children until then.
                GameObject.Destroy(child.gameObject);
            }

            m_DayButtons.Clear();

            for (int i = 0; i < dates; i++)
            {
                //instantiate day instance
                var dayButtonObject = GameObject.Instantiate(m_DayPrefab, m_DayContainer);
                //Add listener for when its toggled
                dayButtonObject.GetComponent<Toggle>().onValueChanged.AddListener(OnSelect_Day);
                TimelineButton thisTimelineButton = dayButtonObject.GetComponent<TimelineButton>();
                //Initialize to set toggle group and text
                thisTimelineButton.Initialize(m_DayToggleGroup, (i + 1).ToString());
                //add it to the list
                m_DayButtons.Add(thisTimelineButton);
            }

            m_MonthButtons[month - 1].SetIsOnWithoutNotify(true);

            m_ViewedMonth = month;

            //handles the hour button
            if (month == System.DateTime.Today.Month)
            {
                if (m_ViewedYear == DateTime.Today.Year)
                {
                    SetDay(System.DateTime.Today.Day);
                    SetHour(System.DateTime.Now.Hour);
                }
                else
                {
                    SetDay(1);
                    SetHour(0);
                }
            }
            else
            {
                SetDay(1);
                SetHour(0);
            }

            Refresh();
        }
        /// <summary>
        /// day is 1-based and must not exceed the number of day buttons built for the month.
        /// </summary>
        void SetDay(int day)
        {
            m_DayButtons[day - 1].SetIsOnWithoutNotify(true);

            m_ViewedDay = day;
        }
        /// <summary>
        /// Checks whether the date is today (dd/mm/yyyy)
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        bool CompareWithToday(DateTime date)
        {
            DateTime todayDate = System.DateTime.Today;

            if (date.Year == todayDate.Year && date.Month == todayDate.Month && date.Day == todayDate.Day)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        void UpdateHour()
        {
            if (CompareWithToday(m_SelectedDate) == true)
            {
                this.SetHour(System.DateTime.Now.Hour);
            }
            else
            {
                this.SetHour(0);
            }
        }

        /// <summary>
        /// hour indexes m_HourButtons directly, so it must be in 0 to 23.
        /// </summary>
        void SetHour(int hour)
        {
            m_HourButtons[hour].SetIsOnWithoutNotify(true);
            m_ViewedHour = hour;
        }
        //This updates the color of the UI and is called on SetDate
        public void Refresh()
        {
            RefreshColors();
        }
        /// <summary>
        /// A day is marked when an aircraft's facility differs from the day before and one of the
        /// two is this facility; days before today keep the default colour.
        /// </summary>
        void RefreshColors()
        {
            //get information
            DateTime today = System.DateTime.Today;
            // Obtain info for UserAircraft
            UserAircraft[] userAircrafts = UserProfile.currentUser.GetAircraftInFacilityOnAnyDate(m_FacilityID);


            for (int i = 0; i < m_MonthButtons.Count; i++)
            {
                //colors the buttons with default color
                m_MonthButtons[i].backgroundColor = m_ButtonDefaultColor;
                m_MonthButtons[i].fontStyle = FontStyle.Normal;

                int currentYear = GetYear(i + 1, today.Day);

                //amount of days
                int dates = DateTime.DaysInMonth(currentYear, i + 1);

                bool showMonthAsChanged = false;
                //colors days and months if they are different
                for (int j = 0; j < dates; j++)
                {
                    DateTime checkDateTime = new DateTime(currentYear, i + 1, j + 1);
                    DateTime yesterDateTime = checkDateTime.AddDays(-1);

                    // m_DayButtons holds only the viewed month's days, so only that month's day
                    // buttons are reset and coloured.
                    if (m_ViewedMonth == checkDateTime.Month)
                    {
                        m_DayButtons[j].backgroundColor = m_ButtonDefaultColor;
                        m_DayButtons[j].fontStyle = FontStyle.Normal;
                    }

                    //if the date took place before today, we don't modify its color
                    if (checkDateTime < today)
                    {
                        continue;
                    }


                    bool datesAreDifferent = false;
                    foreach (UserAircraft aircraft in userAircrafts)
                    {
                        uint previousDateFacilityID = aircraft.GetFacilityID(yesterDateTime);
                        uint currentDateFacilityID = aircraft.GetFacilityID(checkDateTime);

                        if (previousDateFacilityID == currentDateFacilityID)
                        {
                            continue;
                        }

                        if (previousDateFacilityID == m_FacilityID || currentDateFacilityID == m_FacilityID)
                        {
                            showMonthAsChanged = true;
                            datesAreDifferent = true;
                            break;
                        }
                    }

                    if (datesAreDifferent)
                    {
                        // A move found outside the viewed month still marks its month button;
                        // there is no day button for it, so the scan of that month stops.
                        if (checkDateTime.Month != m_ViewedMonth)
                            break;

                        m_DayButtons[j].backgroundColor = m_ButtonChangedColor;
                    }
                }

                if (showMonthAsChanged)
                {
                    m_MonthButtons[i].backgroundColor = m_ButtonChangedColor;
                }
            }

            //set the current month button to bold
            m_MonthButtons[today.Month - 1].fontStyle = FontStyle.Bold;
            if (m_ViewedMonth == today.Month)
            {
                //set bold to the today date button
                m_DayButtons[today.Day - 1].fontStyle = FontStyle.Bold;
            }

            //handles hours.
            DateTime targetDate = new DateTime(m_ViewedYear, m_ViewedMonth, m_ViewedDay, 0, 0, 0);

            //reset back to default
            for (int i = 0; i < m_HourButtons.Count; i++)
            {
                m_HourButtons[i].backgroundColor = m_ButtonDefaultColor;
            }
            //color the hours
            foreach (UserAircraft aircraft in userAircrafts)
            {
                // Hours are coloured from each aircraft's snapshot on the viewed day; only times
                // in and out on that day are shown.
                UserEntitySnapshot es = aircraft.GetSnapshot(targetDate);

                if (es.TimeIn != null)
                {

                    //clamp the day
                    if (es.TimeIn.Value.Date == targetDate.Date)
                    {
                        //if it fits, we put it in the matching hour button.
                        int timeIn = es.TimeIn.Value.Hour;
                        m_HourButtons[timeIn].backgroundColor = m_ButtonChangedColor;
                    }
                }
                if (es.TimeOut != null)
                {
                    //clamp the day
                    if (es.TimeOut.Value.Date == targetDate.Date)
                    {
                        int timeOut = es.TimeOut.Value.Hour;
                        //skip to the next hour to avoid confusion.
                        if (timeOut < 23)
                        {
                            m_HourButtons[timeOut + 1].backgroundColor = m_ButtonChangedColor;
                        }
                    }
                }
            }

            // Reset is enabled only when the selection is not today at the current hour, where reset goes.
            m_ResetButton.interactable = (m_SelectedDate != today.AddHours(System.DateTime.Now.Hour));

            this.DisablePastMonths();

        }

        /// <summary>
        /// Only raises onResetClickedCB with the current selection; the handler decides what reset
        /// does.
        /// </summary>
        public void OnClick_Reset()
        {
            //this prevent auto-refreshing if the user press the button without touching anything else.
            if (m_SelectedDate == System.DateTime.Today.AddHours(System.DateTime.Now.Hour))
                return;

            onResetClickedCB?.Invoke(m_SelectedDate);


        }
    }
}
