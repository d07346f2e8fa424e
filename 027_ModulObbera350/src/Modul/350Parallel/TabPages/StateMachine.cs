/*
 * Runs a fixed cycle of named states that switches two measuring boxes between zeroing and
 * measurement, so one box keeps measuring while the other zeroes. Start builds the state table
 * from the configured times, selects the start state and pushes both box settings to the device.
 * After that the caller must poll Check, which moves to the state's NextState once its time has
 * run out or the zeroing box has left CompareZeroing. Every change goes through HandleNewState,
 * which writes the device settings, restarts the timer and raises StateChanged.
 */
using System;
using System.Collections.Generic;
using ElnoRex.Obbera350;

namespace Obbera.Modul.Obbera350.TabPages350Parallel
{
    internal class StateMachine
    {
        List<ParallelState> m_states;
        ParallelState m_lastState;
        ParallelState m_actualState;
        /// <summary>
        /// Entry time of the current state, back-dated by 4 seconds in HandleNewState; Duration
        /// states are timed from here.
        /// </summary>
        DateTime m_dateLastChange;

        ConfigObbera350Parallel m_configObbera350Parallel;

        ElnoRex.Obbera350.Obbera350 m_device;

        public event EventHandler StateChanged;
        
        public StateMachine(ConfigObbera350Parallel configObbera350Parallel)
        {
            m_configObbera350Parallel = configObbera350Parallel;
            m_dateLastChange = DateTime.Now;

            m_states = new List<ParallelState>();
            m_lastState = null;
            m_actualState = null;
        }

        /// <summary>
        /// These properties read the current state and throw a NullReferenceException before Start
        /// has set it.
        /// </summary>
        public string StateName { get { return m_actualState.Name; } }

        public bool IsBox1Measuring { get { return m_actualState.StatusBox1 == StatusBox.Measurement; } }
        public bool IsBox2Measuring { get { return m_actualState.StatusBox2 == StatusBox.Measurement; } }

        /// <summary>
        /// 0 in the three Initial states, 1 in the Normal1 states and 2 in the Normal2 states.
        /// </summary>
        public int TakeMeasureValue { get { return m_actualState.TakeMeasureValue; } }
       

        public void Start(string strStartState, ElnoRex.Obbera350.Obbera350 device)
        {
            m_device = device;

            // Clearing first lets Start run again without duplicate names, since FindState returns
            // the first match.
            m_states.Clear();
            // Arguments are name, box 1 status, box 2 status, seconds, end condition, next state
            // and TakeMeasureValue; after the Initial states the Normal1 and Normal2 states loop
            // without end, Normal2Compare leading back to Normal1Freshair.
            m_states.Add(new ParallelState("InitialFreshair", StatusBox.DiffZeroing, StatusBox.DiffZeroing, 540, FinishCondition.Duration, "InitialZeroing", 0));            
            // Zeroing states have no duration because they end on the box status, not on a timer.
            m_states.Add(new ParallelState("InitialZeroing" , StatusBox.CompareZeroing, StatusBox.DiffZeroing, 0, FinishCondition.Zeroing1Finished, "InitialStart", 0));
            m_states.Add(new ParallelState("InitialStart", StatusBox.Measurement, StatusBox.DiffZeroing, 120, FinishCondition.Duration, "Normal1Freshair", 0));
            m_states.Add(new ParallelState("Normal1Freshair", StatusBox.Measurement, StatusBox.DiffZeroing, m_configObbera350Parallel.TimeFreshAir, FinishCondition.Duration, "Normal1Zeroing", 1));
            m_states.Add(new ParallelState("Normal1Zeroing", StatusBox.Measurement, StatusBox.CompareZeroing, 0, FinishCondition.Zeroing2Finished, "Normal1Start", 1));
            m_states.Add(new ParallelState("Normal1Start", StatusBox.Measurement, StatusBox.Measurement, m_configObbera350Parallel.TimeRestartPump, FinishCondition.Duration, "Normal1Compare", 1));
            m_states.Add(new ParallelState("Normal1Compare", StatusBox.Measurement, StatusBox.Measurement, m_configObbera350Parallel.TimeCompare, FinishCondition.Duration, "Normal2Freshair", 1));           
            m_states.Add(new ParallelState("Normal2Freshair", StatusBox.DiffZeroing, StatusBox.Measurement, m_configObbera350Parallel.TimeFreshAir, FinishCondition.Duration, "Normal2Zeroing", 2));
            m_states.Add(new ParallelState("Normal2Zeroing", StatusBox.CompareZeroing, StatusBox.Measurement, 0, FinishCondition.Zeroing1Finished, "Normal2Start", 2));
            m_states.Add(new ParallelState("Normal2Start", StatusBox.Measurement, StatusBox.Measurement, m_configObbera350Parallel.TimeRestartPump, FinishCondition.Duration, "Normal2Compare", 2));
            m_states.Add(new ParallelState("Normal2Compare", StatusBox.Measurement, StatusBox.Measurement, m_configObbera350Parallel.TimeCompare, FinishCondition.Duration, "Normal1Freshair", 2));           
           
            m_actualState = FindState(strStartState);
            // A null last state makes HandleNewState start the device online and write both boxes.
            m_lastState = null;

            HandleNewState();
        }

        /// <summary>
        /// Each call advances at most one state; other FinishCondition values do nothing.
        /// </summary>
        public void Check()
        {
            switch (m_actualState.FinishCondition)
            {
                case FinishCondition.Duration:

                    // With Duration 120 and the 4 second back-dating, this is true once about 116
                    // seconds have passed since the state was entered.
                    if (m_dateLastChange.AddSeconds(m_actualState.Duration) <= DateTime.Now)
                    {
                        m_lastState = m_actualState;
                        m_actualState = FindState(m_lastState.NextState);
                        HandleNewState();
                    }

                    break;


                case FinishCondition.Zeroing1Finished:

                    // Box 1 was set to CompareZeroing on entry; any other status read back from
                    // the device ends the state.
                    StatusBox sb1 = m_device.GetStatusBox(m_configObbera350Parallel.Messbox1.CanID);
                    if( sb1 != StatusBox.CompareZeroing )
                    {
                        m_lastState = m_actualState;
                        m_actualState = FindState(m_lastState.NextState);
                        HandleNewState();
                    }
                    break;


                case FinishCondition.Zeroing2Finished:

                    // Same check as above, for box 2.
                    StatusBox sb2 = m_device.GetStatusBox(m_configObbera350Parallel.Messbox2.CanID);
                    if (sb2 != StatusBox.CompareZeroing)
                    {
                        m_lastState = m_actualState;
                        m_actualState = FindState(m_lastState.NextState);
                        HandleNewState();
                    }
                    break;

            }
        }

        ParallelState FindState(string strStateName)
        {
            for (int i = 0; i < m_states.Count; i++)
                if (m_states[i].Name == strStateName)
                    return m_states[i];

            // An unknown name, for example a bad strStartState passed to Start, throws here.
            throw new Exception("State not found: " + strStateName);
        }

        void HandleNewState()
        {
            if (m_lastState == null)
            {
                m_device.StartOnline();

                // Each box is addressed by assigning its CanID first, then its dilution and
                // status; dilution is the configured value only while measuring, otherwise 1.
                m_device.CanID = m_configObbera350Parallel.Messbox1.CanID; 
                m_device.DilutionFactor = m_actualState.StatusBox1 == StatusBox.Measurement ? m_configObbera350Parallel.Dilution : 1;
                m_device.StatusBox = m_actualState.StatusBox1;

                m_device.CanID = m_configObbera350Parallel.Messbox2.CanID;
                m_device.DilutionFactor = m_actualState.StatusBox2 == StatusBox.Measurement ? m_configObbera350Parallel.Dilution : 1;
                m_device.StatusBox = m_actualState.StatusBox2;
            }
            else
            {
                // Only boxes whose status differs from the previous state are written, so
                // Normal1Start to Normal1Compare sends nothing to the device.
                if (m_lastState.StatusBox1 != m_actualState.StatusBox1)
                {
                    m_device.CanID = m_configObbera350Parallel.Messbox1.CanID;
                    if (m_actualState.StatusBox1 == StatusBox.Measurement)
                        m_device.DilutionFactor = m_configObbera350Parallel.Dilution;
                    else
                        m_device.DilutionFactor = 1;
                    m_device.StatusBox = m_actualState.StatusBox1;
                }

                if (m_lastState.StatusBox2 != m_actualState.StatusBox2)
                {
                    m_device.CanID = m_configObbera350Parallel.Messbox2.CanID;
                    if (m_actualState.StatusBox2 == StatusBox.Measurement)
                        m_device.DilutionFactor = m_configObbera350Parallel.Dilution;
                    else
                        m_device.DilutionFactor = 1;
                    m_device.StatusBox = m_actualState.StatusBox2;
                }
            }

            //-4 Sekunden damit es sofort weiter geht
            m_dateLastChange = DateTime.Now.AddSeconds(-4);

            // Raised on Start as well, after the device has been set up.
            if( StateChanged != null )
                StateChanged(this, EventArgs.Empty);
        }

    }
}
