/*
 * Computes how long an issue has been open, counting only configured working hours in a configured
 * time zone. It produces two totals: TotalOpen excludes non-working weekdays and holidays, and
 * AdjustedOpen also excludes paused substatus periods. Init must complete first and takes effect
 * only once per instance; it loads the workday bounds, non-working weekdays and holidays, and
 * splits a workday that crosses midnight into two same-day segments. GetElapsedHours floors both
 * ends to the minute and measures working time. It then subtracts excluded ranges that are clipped
 * to the issue span, merging them so overlaps count once. Durations go through UTC conversion, so
 * daylight-saving shifts count as real elapsed minutes.
 */
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Business.Issues.TimeOpen;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Repository.HoursOfOperation;
using Obverel.Domain.Models.Substatuses;

namespace Obverel.Domain.Business.Issues
{
    public class WorkingHoursInteractor : IWorkingHoursInteractor
    {
        private static readonly TimeSpan _startOfDay = TimeSpan.Zero;
        /// <summary>
        /// 23:59 marks the end of a day. The minute up to midnight is added back elsewhere through
        /// OneMinutePerDay or explicit one-minute additions.
        /// </summary>
        private static readonly TimeSpan _endOfDay = new(23, 59, 0);

        private readonly IHoursOfOperationRepository _hoursOfOperationRepository;
        private readonly IDateInteractor _dateInteractor;

        private bool _hasInit;
        /// <summary>
        /// Stays true only when the workday is exactly 00:00 to 23:59, in which case plain elapsed
        /// time is used.
        /// </summary>
        private bool _is24HourWorkday = true; 
        /// <summary>
        /// Holds one segment for a normal workday, or two for one spanning midnight. Example:
        /// begins 22:00, ends 06:00 gives (22:00, 23:59) and (00:00, 06:00).
        /// </summary>
        private readonly List<(TimeSpan Start, TimeSpan End)> _workdays = [];

        private TimeZoneInfo _configuredTimeZone;

        private IList<DateTime> _holidays = [];
        private IList<DayOfWeek> _nonWorkingDays = [];

        public WorkingHoursInteractor(
            IHoursOfOperationRepository hoursOfOperationRepository,
            IDateInteractor dateInteractor
        )
        {
            _hoursOfOperationRepository = hoursOfOperationRepository;
            _dateInteractor = dateInteractor;
        }

        public async Task Init(string timeZoneId)
        {
            try
            {
                // An unknown zone id is rethrown as an ArgumentException.
                var timeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
                await Init(timeZone);
            }
            catch (TimeZoneNotFoundException)
            {
                throw new ArgumentException();
            }
        }

        public async Task Init(TimeZoneInfo currentTimeZone)
        {
            // Later calls, even with a different zone, change nothing, so the first call's
            // settings stay in effect.
            if (_hasInit)
            {
                return;
            }

            _configuredTimeZone = currentTimeZone;
            var hoursOfOperationsResponse = await _hoursOfOperationRepository.GetHoursOfOperation();

            // Only the time-of-day part of each parsed value is used.
            var startOfWorkday = DateTime.Parse(hoursOfOperationsResponse.WorkdayBegins).TimeOfDay;
            var endOfWorkday = DateTime.Parse(hoursOfOperationsResponse.WorkdayEnds).TimeOfDay;

            _nonWorkingDays = hoursOfOperationsResponse.NonWorkingDays.ToList();

            if (startOfWorkday != _startOfDay || endOfWorkday != _endOfDay)
            {
                _is24HourWorkday = false;
            }

            if (startOfWorkday > endOfWorkday)
            {
                _workdays.Add((startOfWorkday, _endOfDay));
                _workdays.Add((_startOfDay, endOfWorkday));
            }
            else
            {
                _workdays.Add((startOfWorkday, endOfWorkday));
            }

            _holidays = await _hoursOfOperationRepository.GetHolidays();

            _hasInit = true;
        }

        public IssueTimeOpen GetElapsedHours(
            DateTime start,
            DateTime? finish,
            IEnumerable<SubstatusPauseRule> pauseRules
        )
        {
            // Calling before Init has finished throws.
            if (!_hasInit)
            {
                throw new ArgumentException();
            }

            // An issue that is still open (finish is null) is measured up to the current time from
            // the date interactor.
            return ElapsedHours(Round(start), Round(finish ?? _dateInteractor.GetNow()), pauseRules);
        }

        private IssueTimeOpen ElapsedHours(
            DateTime start,
            DateTime finish,
            IEnumerable<SubstatusPauseRule> pauseRules
        )
        {
            // An empty or reversed span gives zero for both totals.
            if (finish <= start)
            {
                return new IssueTimeOpen
                {
                    AdjustedOpen = TimeSpan.Zero,
                    TotalOpen = TimeSpan.Zero,
                };
            }

            var workingHours = WorkingHours(start, finish);

            var nonWorkingRanges = GetNonWorkingRanges(start, finish).ToList();
            var pausedRanges = GetPausedRanges(start, finish, pauseRules).ToList();

            // Union drops identical ranges, and merging joins overlapping paused and non-working
            // ranges so their shared time is subtracted once. TotalOpen uses the unmerged
            // non-working ranges.
            var mergedInvalidRanges = pausedRanges.Union(nonWorkingRanges).MergeOverlapping().ToList();
            var nonWorkingTimeTotal = GetTotalTime(nonWorkingRanges, finish);
            var mergedInvalidTimeTotal = GetTotalTime(mergedInvalidRanges, finish);

            return new IssueTimeOpen
            {
                TotalOpen = workingHours - nonWorkingTimeTotal,   //total time issue is open, not including non-working times
                AdjustedOpen = workingHours - mergedInvalidTimeTotal,   //same as above, also not including paused times; overlap with non-working days is counted once
            };
        }

        private IEnumerable<(DateTime Start, DateTime End)> GetNonWorkingRanges(
            DateTime start,
            DateTime end
        )
        {
            // Holidays that fall on a non-working weekday are skipped because
            // GetNonWorkingDaysBetween already supplies those dates. Each remaining date becomes
            // midnight to 23:59, clipped to the issue span.
            return _holidays
                .Where(h => !_nonWorkingDays.Contains(h.DayOfWeek) && h >= start.Date && h <= end.Date)
                .Union(GetNonWorkingDaysBetween(start, end))
                .Select(d =>
                    (
                        Start: AccountForStartOfRange(start, d.Date),
                        End: AccountForEndOfRange(end, d.Date.Add(_endOfDay))
                    )
                );
        }

        private IEnumerable<DateTime> GetNonWorkingDaysBetween(
            DateTime start,
            DateTime end
        )
        {
            if (_nonWorkingDays == null || !_nonWorkingDays.Any()) 
            {
                return [];
            }

            var allDays = _nonWorkingDays.Count == 7;

            // Lists every calendar date from start to end inclusive. Example: Friday to Monday is
            // four dates, and with Saturday and Sunday non-working it yields those two.
            return Enumerable
                .Range(0, 1 + end.Date.Subtract(start.Date).Days)
                .Select((offset) => start.Date.AddDays(offset))
                .Where(d => allDays || _nonWorkingDays.Contains(d.DayOfWeek))
                .ToList();
        }

        /// <summary>
        /// Each pause is floored to the minute and clipped to the issue span.
        /// </summary>
        private static IEnumerable<(DateTime Start, DateTime End)> GetPausedRanges(
            DateTime start,
            DateTime end,
            IEnumerable<SubstatusPauseRule> pauseTimes
) => pauseTimes.Select(d => (
            Start: AccountForStartOfRange(start, Round(d.StartDate)),
            End: AccountForEndOfRange(end, Round(d.EndDate))));

        /// <summary>
        /// Net effect is the later of issueStart and date.
        /// </summary>
        private static DateTime AccountForStartOfRange(DateTime issueStart, DateTime date)
        {
            if (issueStart > date)
            {
                return issueStart;
            }

            if (issueStart.Date == date.Date && issueStart.TimeOfDay > date.TimeOfDay)
            {
                return issueStart;
            }

            return date;
        }

        /// <summary>
        /// Net effect is the earlier of issueEnd and date.
        /// </summary>
        private static DateTime AccountForEndOfRange(DateTime issueEnd, DateTime date)
        {
            if (issueEnd < date)
            {
                return issueEnd;
            }

            if (issueEnd.Date == date.Date && issueEnd.TimeOfDay < date.TimeOfDay)
            {
                return issueEnd;
            }

            return date;
        }

        /// <summary>
        /// Drops seconds and smaller units. Example: 10:15:59.9 becomes 10:15.
        /// </summary>
        private static DateTime Round(DateTime time)
        {
            var baseDate = time.Date;
            return baseDate.AddMinutes(Math.Floor(time.TimeOfDay.TotalMinutes));
        }

        /// <summary>
        /// The flag marks ranges that end on the issue's final day, which stops NonWorkingHours
        /// from adding the end-of-day minute there.
        /// </summary>
        private TimeSpan GetTotalTime(IEnumerable<(DateTime Start, DateTime End)> ranges, DateTime endPeriod) => ranges
    .Aggregate(TimeSpan.Zero, (acc, range) => acc + NonWorkingHours(range.Start, range.End, range.End.Date == endPeriod.Date));

        private TimeSpan NonWorkingHours(DateTime start, DateTime end, bool endsOnFinalDay = false)
        {
            // Uses the same formula as WorkingHours so that, for a 24-hour workday, excluded time
            // cancels exactly against counted time.
            if (_is24HourWorkday)
            {
                return DiffInUtc(start, end) - OneMinutePerDay(start, end);
            }

            // SameDayHours(...) is calculating the portions of that day that was during working hours only.

            // If this is a same day range, calculate, date it is on, and avoid having to calculate middle days later.
            if (start.Date == end.Date)
            {
                var sameDayHours = SameDayHours(start, end);

                // Exception: if this is a non-working day ending at the end-of-day, add the minute between end-of-day and midnight.
                // This will subtract a full day.
                if (_workdays.Count > 1 && end.TimeOfDay == _endOfDay)
                {
                    if (_nonWorkingDays.Contains(end.DayOfWeek) || _holidays.Contains(end.Date))
                    {
                        if (!endsOnFinalDay)
                        {
                            return sameDayHours + TimeSpan.FromMinutes(1);
                        }
                    }
                }

                return sameDayHours;
            }

            // Calculate and sum the portions of the first, middle and last days.
            var addOneMinuteToStart = _workdays.Count > 1;    //count the minute after end-of-day as part of start ONLY if the workday spans midnight.
            // Multi-day ranges are split exactly as in WorkingHours, so each excluded day removes
            // what was counted for it.
            var startOfEffectiveRange = SameDayHours(start, start.Date.Add(_endOfDay)) + TimeSpan.FromMinutes(addOneMinuteToStart ? 1 : 0);
            var endOfEffectiveRange = SameDayHours(end.Date, end);
            var middleHours = CalculateMiddleHours(start.Date.AddDays(1), end.Date);

            return startOfEffectiveRange + middleHours + endOfEffectiveRange;
        }

        /// <summary>
        /// Example: workday 9:00 to 17:00, Monday 16:00 to Wednesday 10:00. Monday gives 1h,
        /// Tuesday 8h and Wednesday 1h, for 10h in total.
        /// </summary>
        private TimeSpan WorkingHours(DateTime start, DateTime end)
        {
            if (_is24HourWorkday)
            {
                // Example: Monday 10:00 to Tuesday 10:00 gives 24h minus 1 minute, which is
                // 23h59m.
                return DiffInUtc(start, end) - OneMinutePerDay(start, end); //because the 12:00 AM marker gets counted twice.
            }

            if (start.Date == end.Date)
            {
                return SameDayHours(start, end);
            }

            var addOneMinuteToStart = _workdays.Count > 1;    //count the minute after end-of-day as part of start ONLY if the workday spans midnight.
            var startOfEffectiveRange = SameDayHours(start, start.Date.Add(_endOfDay)) + TimeSpan.FromMinutes( addOneMinuteToStart ? 1 : 0);
            var endOfEffectiveRange = SameDayHours(end.Date, end);
            var middleHours = CalculateMiddleHours(start.Date.AddDays(1), end.Date);

            return startOfEffectiveRange + middleHours + endOfEffectiveRange;
        }

        private TimeSpan CalculateMiddleHours(
            DateTime startPeriod,
            DateTime endPeriod
        )
        {
            // Covers the dates strictly between the first and last day. Example: Monday to
            // Thursday gives startPeriod Tuesday, endPeriod Thursday and a count of 2, so Tuesday
            // and Wednesday. Adjacent days give none.
            var dates = Enumerable
                .Range(0, 1 + endPeriod.Subtract(startPeriod).Days - 1)
                .Select((offset) => startPeriod.AddDays(offset))
                .ToList();

            // For a split workday, each middle day gets its missing minute back, for example
            // (00:00 to 06:00) + (22:00 to 23:59) + 1 minute = 8h.
            return dates
                .Aggregate(TimeSpan.Zero, (acc, d) => acc + SameDayHours(d, d.Add(_endOfDay)))
                + (_workdays.Count > 1 ? OneMinutePerDay(startPeriod, endPeriod) : TimeSpan.Zero);  //because the midnight/12:00 AM marker counts for both the end of the work day and the next day.
        }

        private TimeSpan DiffInUtc(DateTime startOfWork, DateTime endOfWork)
        {
            // Local times skipped by a daylight-saving jump cannot be converted, so start steps
            // back and end steps forward a minute at a time until valid.
            while (_configuredTimeZone.IsInvalidTime(startOfWork))
            {
                startOfWork = startOfWork.AddMinutes(-1);
            }

            while (_configuredTimeZone.IsInvalidTime(endOfWork))
            {
                endOfWork = endOfWork.AddMinutes(1);
            }

            // Unspecified kind makes ConvertTimeToUtc read the values as times in the configured
            // zone rather than rejecting a mismatched Kind.
            startOfWork = DateTime.SpecifyKind(startOfWork, DateTimeKind.Unspecified);
            endOfWork = DateTime.SpecifyKind(endOfWork, DateTimeKind.Unspecified);
            var startAsUtc = TimeZoneInfo.ConvertTimeToUtc(startOfWork, _configuredTimeZone);
            var finalAsUtc = TimeZoneInfo.ConvertTimeToUtc(endOfWork, _configuredTimeZone);
            return finalAsUtc - startAsUtc;
        }

        /// <summary>
        /// Sums the overlap of each workday segment with one date's window, with each segment
        /// clamped by CalculateStart and CalculateEnd. Segments lying wholly outside the window are
        /// filtered out.
        /// </summary>
        private TimeSpan SameDayHours(DateTime startOfWork, DateTime endOfWork) => _workdays
    .Where(wd => wd.End >= startOfWork.TimeOfDay && wd.Start <= endOfWork.TimeOfDay)
    .Aggregate(TimeSpan.Zero, (ts, wd)
        => ts + DiffInUtc(CalculateStart(wd.Start, startOfWork), CalculateEnd(wd.End, endOfWork)));

        private static DateTime CalculateStart(TimeSpan startOfWork, DateTime date)
        {
            return startOfWork > date.TimeOfDay ? date.Date.Add(startOfWork) : date;
        }

        private static DateTime CalculateEnd(TimeSpan endOfWork, DateTime date)
        {
            return endOfWork < date.TimeOfDay ? date.Date.Add(endOfWork) : date;
        }

        //because the 12:00 AM marker counts for both the end of the work day and the next day.
        private static TimeSpan OneMinutePerDay(DateTime start, DateTime end) => TimeSpan.FromMinutes((end.Date - start.Date).Days);
    }
}
