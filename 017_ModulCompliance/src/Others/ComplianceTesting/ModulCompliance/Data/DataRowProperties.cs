/*
 * Produces the planned timestamps of successive data rows for a measurement that repeats cycles of
 * ramp-up, test and rinse phases, each with its own sample rate. Settings are converted to ticks
 * once; after that, elapsed span, cycle number, cycle-relative span and phase are all recomputed
 * from Time and _startTime on every read. Increment uses Phase to pick a step, and each step
 * method hands over to the next phase's rate when a sample would cross a boundary. Skip moves
 * _startTime so that the current wall-clock time lines up with the next phase or cycle boundary.
 */
using System;
using System.Resources;
using SydaTia;

namespace Obbera.Modul.Compliance
{
    internal class DataRowProperties
    {
        private DateTime _startTime;
        private readonly ResourceManager _rm;
        private readonly MeasurementSettings _settings;
        private readonly bool _initialized;

        //In ticks cause it is neccecary for the trending but it would be nicer with accurated doubles
        private readonly long _durationAllCyclesTicks;
        private readonly long _rampUpDurationTicks;
        private readonly long _testDurationTicks;
        private readonly long _oneCycleDurationTicks;
        private readonly long _rampUpRateTicks;
        private readonly long _testRateTicks;
        private readonly long _rinseRateTicks;

        public DataRowProperties(
            MeasurementSettings settings, 
            ResourceManager rm)
        {
            _rm = rm;
            _settings = settings;
            _startTime = DateTime.Now;
            Time = _startTime;
            Index = 1;

            // Durations are read as minutes and rates as seconds, at 10,000,000 ticks per second.
            // Example: a duration of 5 becomes 3,000,000,000 ticks, and a rate of 10 becomes
            // 100,000,000 ticks.
            _durationAllCyclesTicks = _settings.DurationAllCycles * 10000000L * 60L; // = x min in ticks
            _rampUpDurationTicks = _settings.RampUpDuration * 10000000L * 60L;
            _testDurationTicks = _settings.TestDuration * 10000000L * 60L;
            _oneCycleDurationTicks = _settings.OneCycleDuration * 10000000L * 60L;
            _rampUpRateTicks = _settings.RampUpRate * 10000000L;
            _testRateTicks = settings.TestRate * 10000000L;
            _rinseRateTicks = settings.RinseRate * 10000000L;

            _initialized = true;

            // With a zero test duration the object stays uninitialized, so Phase reports Finished.
            // Otherwise one Increment runs, leaving Index at 2 and Time one step after the start.
            if (_testDurationTicks == 0L)
            {
                _initialized = false;
                Time = new DateTime(3000, 1, 1);
            }
            else
            {
                Increment();
            }
        }

        /// <summary>
        /// Creates dummy datarow to initialize dataTable
        /// </summary>
        public DataRowProperties()
        {
            _initialized = false;
            Time = new DateTime(3000, 1, 1);
        }

        public DateTime Time { get; private set; }
        public TimeSpan TimeSpanSinceStart { get { return Time.Subtract(_startTime); } }
        public TimeSpan DurationAllCycles { get { return new TimeSpan(_durationAllCyclesTicks); } }

        /// <summary>
        /// Elapsed time minus the length of all completed cycles. Example: with a 30-minute cycle
        /// and 45 minutes elapsed, CycleIndex is 2 and this returns 15 minutes. At exactly 30
        /// minutes, CycleIndex is still 1 and this returns 30 minutes.
        /// </summary>
        public TimeSpan TimeSpanSinceCycleStart
        {
            get
            {
                long oneLessCycleTime = (CycleIndex - 1) * _oneCycleDurationTicks;
                TimeSpan lessTime;
                if (oneLessCycleTime > 0)
                {
                    lessTime = new TimeSpan(oneLessCycleTime);
                }
                else
                {
                    lessTime = new TimeSpan(0L);
                }
                return TimeSpanSinceStart.Subtract(lessTime);
            }
        }
        /// <summary>
        /// Worked values for a 30-minute cycle: 29 minutes gives 1, 30 gives 1, 31 gives 2 and 60
        /// gives 2. At zero elapsed time the exact-multiple check lowers it to 0, which
        /// TimeSpanSinceCycleStart and Skip treat as no completed cycles.
        /// </summary>
        public int CycleIndex
        {
            get
            {
                //between+1: like a ceiling but when a cycle ends -> next cycle. When phase 5 starts -> next cycle.
                long betweenPlusOne = (TimeSpanSinceStart.Ticks / _oneCycleDurationTicks) + 1L;
                //Cycle ends = phase five etc: next cycle has already begun?: --> take one less
                if (TimeSpanSinceStart.Ticks == (betweenPlusOne - 1L) * _oneCycleDurationTicks)
                {
                    betweenPlusOne = betweenPlusOne - 1L;
                }
                return (int) (betweenPlusOne);
            }
        }

        public int Index { get; private set; }

        public string PhaseText
        {
            get
            {
                string text = "";
                switch (Phase)
                {
                    case TestPhase.RampUp:
                        text = SydaTia.Localize.GetText(_rm, "Label.RampUp.Text");
                        break;
                    case TestPhase.Test:
                        text = SydaTia.Localize.GetText(_rm, "Label.Test.Text");
                        break;
                    case TestPhase.Rinse:
                        text = SydaTia.Localize.GetText(_rm, "Label.Rinse.Text");
                        break;
                    case TestPhase.Waiting:
                        break;
                    case TestPhase.Finished:
                        break;
                }
                return text;
            }
        }

        /// <summary>
        /// Each range is open at its start and closed at its end. Example with ramp-up 5, test 20
        /// and a 30-minute cycle: 5 minutes is RampUp, 5 minutes plus one tick is Test, 26 is Rinse
        /// and 30 is still Rinse. Past the total duration the result is Finished; a time outside
        /// every range stays Waiting.
        /// </summary>
        public TestPhase Phase
        {
            get {
                if (!_initialized) return TestPhase.Finished;

                TestPhase testPhase = TestPhase.Waiting;
                // Despite its name, this local holds the cycle-relative time.
                long timeSinceStart = TimeSpanSinceCycleStart.Ticks;

                if (TimeSpanSinceStart.Ticks > _durationAllCyclesTicks)
                {
                    testPhase = TestPhase.Finished;
                }
                else if (timeSinceStart == 0L)
                {
                    // A cycle-relative time of exactly zero happens only at zero elapsed time; it
                    // counts as ramp-up only when a ramp-up duration is set.
                    if (_settings.RampUpDuration > 0)
                        testPhase = TestPhase.RampUp;
                    else
                        testPhase = TestPhase.Test;
                }
                else if (timeSinceStart > 0L && timeSinceStart <= _rampUpDurationTicks)
                {
                    testPhase = TestPhase.RampUp;
                }
                else if (timeSinceStart > _rampUpDurationTicks && timeSinceStart <= _rampUpDurationTicks + _testDurationTicks)
                {
                    testPhase = TestPhase.Test;
                }
                else if (timeSinceStart > _rampUpDurationTicks + _testDurationTicks && timeSinceStart <= _oneCycleDurationTicks)
                {
                    testPhase = TestPhase.Rinse;
                }
                return testPhase;   
            }
        }

        /// <summary>
        /// In Waiting or Finished the step is zero, so Time stops while Index keeps growing. A step
        /// is the full rate even when it crosses a boundary, so samples do not land exactly on
        /// phase ends.
        /// </summary>
        public void Increment()
        {
            Index += 1;
            TimeSpan lastSampleRate = new TimeSpan(0L);

            switch (Phase)
            {
                case TestPhase.RampUp:
                    lastSampleRate = RampUpStep();
                    break;
                case TestPhase.Test:
                    lastSampleRate = TestStep();
                    break;
                case TestPhase.Rinse:
                    lastSampleRate = RinseStep();
                    break;
                case TestPhase.Waiting:
                    break;
                case TestPhase.Finished:
                    break;
            }
            Time = Time + lastSampleRate;
        }

        /// <summary>
        /// If the next sample would pass the ramp-up end, TestStep's rate is used instead, or the
        /// rinse rate through TestStep. Example: with a 5-minute ramp-up and a 60-second rate, at
        /// 4.5 minutes the sum of 5.5 exceeds 5, so the test rate applies.
        /// </summary>
        private TimeSpan RampUpStep()
        {
            TimeSpan sampleRate = new TimeSpan(_rampUpRateTicks);
            if ((TimeSpanSinceCycleStart + sampleRate).Ticks > _rampUpDurationTicks)
            {
                sampleRate = TestStep();
            }
            return sampleRate;
        }

        private TimeSpan TestStep()
        {
            TimeSpan sampleRate = new TimeSpan(_testRateTicks);
            // A sample that would pass ramp-up plus test duration takes RinseStep's rate instead.
            if ((TimeSpanSinceCycleStart + sampleRate).Ticks > _testDurationTicks + _rampUpDurationTicks)
            {
                sampleRate = RinseStep();
            }
            return sampleRate;
        }

        private TimeSpan RinseStep()
        {
            TimeSpan sampleRate = new TimeSpan(_rinseRateTicks);
            TimeSpan nextStepSinceCycleStart = (TimeSpanSinceCycleStart + sampleRate);
 
            // When the next rinse sample would pass the cycle end and the cycle-relative sum stays
            // within the total duration, the first rate of the next cycle is used. Otherwise the
            // rinse rate is kept.
            if (nextStepSinceCycleStart.Ticks > _oneCycleDurationTicks)
            {
                //No new Cycle ?
                if ((TimeSpanSinceCycleStart + sampleRate).Ticks <= _durationAllCyclesTicks)
                {
                    if (_settings.RampUpDuration > 0)
                    {
                        sampleRate = new TimeSpan(_rampUpRateTicks);
                    }
                    else
                    {
                        sampleRate = new TimeSpan(_testRateTicks);
                    }
                }
                //else -> finished Next Step finished the measurement, this needs no adaptions
                    
            }
            return sampleRate;
        }

        // Pause Measurement and continue with skip of phase
        private void ManipulateStartTime(DateTime newStartTime)
        {
            // All derived spans subtract _startTime from Time, so changing it shifts the elapsed
            // time, cycle number and phase of every later read.
            _startTime = newStartTime;
        }

        /// <summary>
        /// If measuremtn settings changed, this has an affect by realtime measurements
        /// This method keeps the Measuretime of the datarows constant and 
        /// updates the realtime time span since start by adaption of following 
        /// time spans: 
        /// Expample:
        /// 1.) ...
        /// 2.) Pause is pressed. RampUp = 5 min, Test = 20 min, Rinse = 5min
        /// 3.) RampUp = 10 min changed
        /// 4.) Continue is pressed
        /// 5.) With this method the TimeSpanSinceStart is recaluted with the same Time 
        ///     but the result of TimeSpanSinceStart - same time as before - is restored
        /// </summary>
        public DateTime Skip()
        {
            DateTime now = DateTime.Now;
            DateTime oldStartTime = _startTime;

            TimeSpan durationToLastHundretsA;
            // The length of the completed cycles, i.e. where the current cycle starts relative to
            // _startTime.
            durationToLastHundretsA = TimeSpanSinceStart.Subtract(TimeSpanSinceCycleStart);

            TimeSpan runtime = new TimeSpan((now.Subtract(_startTime)).Ticks);
            long oneLessCycleTime = 0L;
            // This is a count of completed cycles, not ticks, and it is multiplied by the cycle
            // length below.
            if (CycleIndex > 0) oneLessCycleTime = CycleIndex - 1;

            // Only RampUp and Rinse are handled. In Test, Waiting and Finished nothing changes and
            // the current start time is returned.
            switch (Phase)
            {
                case TestPhase.RampUp:
                    TimeSpan skipDuration = durationToLastHundretsA.Add
                                        (new TimeSpan(
                                                    _rampUpDurationTicks));
                    // The start moves back so that now minus the new start equals the ramp-up end
                    // of this cycle. Example: first cycle, 5-minute ramp-up, 2 minutes of runtime
                    // gives a skipDuration of 5 minutes. The start moves back 3 minutes, and Time
                    // becomes new start plus 5 minutes plus one test interval.
                    TimeSpan newPhase0Dur = skipDuration - runtime;
                    oldStartTime = _startTime.Subtract(newPhase0Dur);
                    long newTime = oldStartTime.Ticks + (oneLessCycleTime * _oneCycleDurationTicks) + _rampUpDurationTicks + _testRateTicks;
                    Time = new DateTime(newTime);
                    ManipulateStartTime(oldStartTime);
                    break;
                case TestPhase.Rinse:
                    TimeSpan skipDurationN = durationToLastHundretsA.Add(
                                            new TimeSpan((_oneCycleDurationTicks)));
                    // The same shift, aimed at the end of the current cycle, so that wall-clock
                    // now becomes the start of the next cycle.
                    TimeSpan newPhase0DurN = skipDurationN - runtime;
                    oldStartTime = _startTime.Subtract(newPhase0DurN);
                    long newTimeN = oldStartTime.Ticks + ((oneLessCycleTime + 1L) * _oneCycleDurationTicks);
                    // Time is placed one interval past that boundary: the ramp-up rate when it is
                    // non-zero, else the test rate.
                    if (_rampUpRateTicks > 0L) 
                        newTimeN += _rampUpRateTicks;
                    else 
                        newTimeN += _testRateTicks;

                    Time = new DateTime(newTimeN);
                    ManipulateStartTime(oldStartTime);
                    break;
                case TestPhase.Waiting:
                    //stays
                    break;
                case TestPhase.Finished:
                    //stays
                    break;
            }
            return oldStartTime;
        }
    }
}
