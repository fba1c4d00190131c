// Stand-in for the SunVote COM library (x86/SunVote.dll), the driver of a SunVote base station and
// its keypads, which can't be had here. It simulates bases and keypads in memory, and, as with the
// real driver, the simulated hardware is shared by the whole process. Only the members that
// Sytazo.Quiz calls are here, plus SimulatedHardware, which plugs in bases and presses keys in place
// of real hardware.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace SunVote
{
    /// <summary>
    /// The hardware side: the plugged bases, the keypads and the one thing that runs.
    /// </summary>
    public static class SimulatedHardware
    {
        // Every simulated base reports these for its model, versions, keypad numbers and RF power.
        internal const int Model = 1, HardwareVersion = 1, SoftwareVersion = 1, KeypadIdMin = 1, KeypadIdMax = 1000, RfPower = 1;

        internal static readonly object Gate = new object();
        /// <summary>
        /// Serial of each plugged base, by its id.
        /// </summary>
        internal static readonly Dictionary<int, string> Bases = new Dictionary<int, string>();
        /// <summary>
        /// The open connections.
        /// </summary>
        internal static readonly List<BaseConnectionClass> Connections = new List<BaseConnectionClass>();
        /// <summary>
        /// Off time of each keypad that has been given one, by its number.
        /// </summary>
        internal static readonly Dictionary<int, int> OffTimes = new Dictionary<int, int>();
        /// <summary>
        /// Time since what runs started.
        /// </summary>
        internal static readonly Stopwatch Clock = new Stopwatch();
        /// <summary>
        /// The running activity, or the connection whose base is matching keypads, or null.
        /// </summary>
        internal static object Running;
        internal static int? LastPaired;

        /// <summary>
        /// Plugs in a base; plugging the same id again replaces its serial.
        /// </summary>
        public static void PlugBase(int baseId, string serial)
        {
            lock (Gate)
            {
                Bases[baseId] = serial;
            }
        }

        /// <summary>
        /// Presses keys on a keypad, such as "A" or "BD". The press goes to what runs; with nothing
        /// running, or an activity running but no base online, it is dropped.
        /// </summary>
        public static void Press(int keypadId, string keys)
        {
            object running;
            BaseConnectionClass[] online;
            int offTime;
            double seconds;
            lock (Gate)
            {
                running = Running;
                online = Connections.Where(c => c.OnlineBase != null).ToArray();
                OffTimes.TryGetValue(keypadId, out offTime);
                seconds = Clock.Elapsed.TotalSeconds;
                if (running is BaseConnectionClass)
                    LastPaired = keypadId;
            }
            if (running is BaseConnectionClass matching)
                matching.RaiseConfig(keypadId, offTime);
            else if (running is ActivityClass activity && online.Length > 0)
                activity.Receive(online, keypadId, keys, seconds);
        }

        /// <summary>
        /// Makes this the one thing that runs, replacing what ran, and restarts the clock.
        /// </summary>
        internal static void Run(object running)
        {
            lock (Gate)
            {
                Running = running;
                Clock.Restart();
            }
        }
    }

    /// <summary>
    /// A connection to the bases.
    /// </summary>
    public class BaseConnectionClass
    {
        internal readonly List<BaseManageClass> Managers = new List<BaseManageClass>();
        internal int? OnlineBase;

        public event Action<int, int> OnBaseOnLine;
        public event Action<string, int, int, string> OnReceiveKeyValue;
        public event Action<string, int, string, double> OnReceiveString;

        /// <summary>
        /// "0" opens the connection to every plugged base for enquiries; a base's id also brings
        /// that base online, if it is plugged.
        /// </summary>
        public void Open(int mode, string baseIds)
        {
            var baseId = int.Parse(baseIds);
            bool online;
            lock (SimulatedHardware.Gate)
            {
                if (!SimulatedHardware.Connections.Contains(this))
                    SimulatedHardware.Connections.Add(this);
                online = SimulatedHardware.Bases.ContainsKey(baseId);
                if (online)
                    OnlineBase = baseId;
            }
            if (online)
                OnBaseOnLine?.Invoke(baseId, 1);
        }

        /// <summary>
        /// Closes the connection and takes its base offline.
        /// </summary>
        public void Close()
        {
            int? baseId;
            lock (SimulatedHardware.Gate)
            {
                SimulatedHardware.Connections.Remove(this);
                baseId = OnlineBase;
                OnlineBase = null;
            }
            if (baseId != null)
                OnBaseOnLine?.Invoke(baseId.Value, 0);
        }

        internal bool IsOpen
        {
            get
            {
                lock (SimulatedHardware.Gate)
                {
                    return SimulatedHardware.Connections.Contains(this);
                }
            }
        }

        /// <summary>
        /// The base reports a keypad's number and off time to the base managers on this connection,
        /// while it is open.
        /// </summary>
        internal void RaiseConfig(int keyId, int offTime)
        {
            BaseManageClass[] managers;
            lock (SimulatedHardware.Gate)
            {
                managers = IsOpen ? Managers.ToArray() : new BaseManageClass[0];
            }
            foreach (var manager in managers)
                manager.RaiseConfig(keyId, offTime);
        }

        internal void RaiseKeyValue(int keyId, int keyValue, double seconds)
        {
            OnReceiveKeyValue?.Invoke(OnlineBase.ToString(), keyId, keyValue, seconds.ToString(CultureInfo.InvariantCulture));
        }

        internal void RaiseString(int keyId, string keyValue, double seconds)
        {
            OnReceiveString?.Invoke(OnlineBase.ToString(), keyId, keyValue, seconds);
        }
    }

    /// <summary>
    /// Enquiries to the bases and keypad matching, over its connection.
    /// </summary>
    public class BaseManageClass
    {
        private BaseConnectionClass _baseConnection;

        public event Action<int, int, int, int, string> OnGetModelInfo;
        public event Action<int, int, int, int, int> OnGetBaseInfo;
        public event Action<int, int> OnGetConfig;

        public BaseConnectionClass BaseConnection
        {
            get { return _baseConnection; }
            set
            {
                lock (SimulatedHardware.Gate)
                {
                    _baseConnection?.Managers.Remove(this);
                    value?.Managers.Add(this);
                    _baseConnection = value;
                }
            }
        }

        /// <summary>
        /// Base 0 asks every plugged base.
        /// </summary>
        public void GetModelInfo(int baseId)
        {
            foreach (var plugged in Enquire(baseId))
                OnGetModelInfo?.Invoke(plugged.Key, SimulatedHardware.Model, SimulatedHardware.HardwareVersion, SimulatedHardware.SoftwareVersion, plugged.Value);
        }

        /// <summary>
        /// Base 0 asks every plugged base; each base's radio channel is its id.
        /// </summary>
        public void GetConfig(int baseId)
        {
            foreach (var plugged in Enquire(baseId))
                OnGetBaseInfo?.Invoke(plugged.Key, plugged.Key, SimulatedHardware.KeypadIdMin, SimulatedHardware.KeypadIdMax, SimulatedHardware.RfPower);
        }

        /// <summary>
        /// The base pairs each keypad that then presses a key, until something else starts.
        /// </summary>
        public void StartMatch(int baseId)
        {
            lock (SimulatedHardware.Gate)
            {
                if (SimulatedHardware.Bases.ContainsKey(baseId) && _baseConnection != null)
                    SimulatedHardware.Run(_baseConnection);
            }
        }

        internal void RaiseConfig(int keyId, int offTime)
        {
            OnGetConfig?.Invoke(keyId, offTime);
        }

        /// <summary>
        /// The bases that answer: none unless the connection is open.
        /// </summary>
        private List<KeyValuePair<int, string>> Enquire(int baseId)
        {
            lock (SimulatedHardware.Gate)
            {
                if (_baseConnection == null || !_baseConnection.IsOpen)
                    return new List<KeyValuePair<int, string>>();
                return SimulatedHardware.Bases.Where(b => baseId == 0 || b.Key == baseId).ToList();
            }
        }
    }

    /// <summary>
    /// Configures keypads through its connection's base.
    /// </summary>
    public class KeypadManageClass
    {
        public BaseConnectionClass BaseConnection { get; set; }

        /// <summary>
        /// The keypad paired last takes the number and off time, and the base reports it. With no
        /// keypad paired, or the connection closed, nothing happens.
        /// </summary>
        public void SetConfig(int keyId, int offTime)
        {
            lock (SimulatedHardware.Gate)
            {
                if (SimulatedHardware.LastPaired == null || BaseConnection == null || !BaseConnection.IsOpen)
                    return;
                SimulatedHardware.OffTimes.Remove(SimulatedHardware.LastPaired.Value);
                SimulatedHardware.OffTimes[keyId] = offTime;
                SimulatedHardware.LastPaired = keyId;
            }
            BaseConnection.RaiseConfig(keyId, offTime);
        }
    }

    /// <summary>
    /// What the activities share: one thing runs at a time, and it needs a base online.
    /// </summary>
    public abstract class ActivityClass
    {
        private protected ActivityClass()
        {
        }

        public int PlateFormRunMode { get; set; }

        /// <summary>
        /// "0" once started; with no base online, "1" and nothing starts.
        /// </summary>
        public string Start()
        {
            lock (SimulatedHardware.Gate)
            {
                if (!SimulatedHardware.Connections.Any(c => c.OnlineBase != null))
                    return "1";
                SimulatedHardware.Run(this);
            }
            return "0";
        }

        public string Stop()
        {
            lock (SimulatedHardware.Gate)
            {
                if (SimulatedHardware.Running == this)
                    SimulatedHardware.Running = null;
            }
            return "0";
        }

        /// <summary>
        /// A quiz hands the keys, as pressed, to each connection with a base online.
        /// </summary>
        internal virtual void Receive(BaseConnectionClass[] online, int keyId, string keys, double seconds)
        {
            foreach (var connection in online)
                connection.RaiseString(keyId, keys, seconds);
        }
    }

    /// <summary>
    /// Sign-in: a press reaches each connection with a base online as the code of its first key.
    /// </summary>
    public class SignInClass : ActivityClass
    {
        internal override void Receive(BaseConnectionClass[] online, int keyId, string keys, double seconds)
        {
            foreach (var connection in online)
                connection.RaiseKeyValue(keyId, keys[0], seconds);
        }
    }

    public class TrueFalseClass : ActivityClass
    {
    }

    public class ChoicesClass : ActivityClass
    {
    }

    /// <summary>
    /// Quick-answer race: presses come to this object alone, tagged with the first online base.
    /// </summary>
    public class RushAnswerClass : ActivityClass
    {
        public event Action<string, int, string, double> OnReceiveString;

        internal override void Receive(BaseConnectionClass[] online, int keyId, string keys, double seconds)
        {
            OnReceiveString?.Invoke(online[0].OnlineBase.ToString(), keyId, keys, seconds);
        }
    }
}
