/*
 * Finds SunVote receiver bases and keypads, and stores class lists through the inherited file
 * storage. One connection object is shared by a base manager and a keypad manager. StartBaseDetect
 * and StartKeypadMatch open the connection and send a request. The answers come back through the
 * base manager's callbacks, which update BaseList or raise OnBaseDetected and OnKeypadIdChanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SunVote;

namespace Sytazo.Quiz.SunVote
{
    public partial class SunVoteQuizManager : QuizManagerBase, ISunVoteQuizManager
    {
        private readonly BaseConnectionClass _baseConnection;
        private KeypadManageClass _keypadManageClass;
        private BaseManageClass _baseManageClass;

        /// <summary>
        /// 键盘号有变化
        /// </summary>
        public event Action<int> OnKeypadIdChanged;
        public event Action OnBaseDetected;

        public List<string> BaseList { get; set; }

        public SunVoteQuizManager()
        {
            BaseList = new List<string>();
            try
            {
                _baseConnection = new BaseConnectionClass();

                InitBaseManageClass();
                InitKeypadManageClass();
            }
            catch (Exception)
            {
                // If creating the COM object fails, the bundled x86 SunVote.dll is registered
                // silently with regsvr32, elevated through the RunAs verb, and creation is tried
                // again after it exits. If that also fails, the constructor returns with the
                // connection and both managers unset, which Close checks for.
                try
                {
                    var path = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "x86/SunVote.dll");
                    using (var process = new Process())
                    {
                        process.StartInfo.Verb = "RunAs";
                        process.StartInfo.FileName = "regsvr32";
                        process.StartInfo.Arguments = "/s \"" + path + "\"";
                        process.Start();
                        process.WaitForExit();
                    }
                    _baseConnection = new BaseConnectionClass();

                    InitBaseManageClass();
                    InitKeypadManageClass();
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Creates the base manager on this manager's connection and attaches its three handlers.
        /// </summary>
        private void InitBaseManageClass()
        {
            _baseManageClass = new BaseManageClass { BaseConnection = _baseConnection };
            _baseManageClass.OnGetModelInfo += BaseManageClass_OnGetModelInfo;
            _baseManageClass.OnGetBaseInfo += BaseManageClass_OnGetBaseInfo;
            _baseManageClass.OnGetConfig += BaseManageClass_OnGetConfig;
        }

        /// <summary>
        /// Creates the keypad manager on this manager's connection.
        /// </summary>
        private void InitKeypadManageClass()
        {
            _keypadManageClass = new KeypadManageClass { BaseConnection = _baseConnection };
        }

        /// <summary>
        /// Reports 64 when pointers are 8 bytes, as in a 64-bit process, and 32 otherwise.
        /// </summary>
        public int PlateFormRunMode => IntPtr.Size == 8 ? 64 : 32;

        public void StartBaseDetect()
        {
            // Opens with base id "0" and asks base 0 for its model info. The reply arrives in
            // BaseManageClass_OnGetModelInfo.
            _baseManageClass.BaseConnection.Open(1, "0");
            _baseManageClass.GetModelInfo(0);
        }

        public void ChangeKeypadId(int keyId)
        {
            // The keypad manager is pointed at the shared connection again before the new id is
            // written with an off-time value of 10.
            _keypadManageClass.BaseConnection = _baseConnection;
            var offCount = 10;
            _keypadManageClass.SetConfig(keyId, offCount);
        }

        public void StartKeypadMatch()
        {
            _baseManageClass.BaseConnection.Open(1, "0");
            // The reply to this config request reaches BaseManageClass_OnGetConfig, which passes
            // on only the keypad id.
            _baseManageClass.GetConfig(0);
        }

        public void Close()
        {
            if (_baseManageClass != null)
            {
                _baseConnection.Close();
            }
        }

        void BaseManageClass_OnGetConfig(int id, int offTime)
        {
            OnKeypadIdChanged?.Invoke(id);
        }

        void BaseManageClass_OnGetBaseInfo(int baseId, int baseChannel, int keyIDMin, int keyIDMax, int rfPower)
        {
            // Opening the reported base and starting the match run on a new thread, so this
            // callback returns at once.
            var thread = new System.Threading.Thread(() =>
            {
                _baseManageClass.BaseConnection.Open(1, baseId.ToString());
                _baseManageClass.StartMatch(baseId);
            });
            thread.Start();
        }

        void BaseManageClass_OnGetModelInfo(int baseId, int hModel, int hVer, int sVer, string hSerial)
        {
            // Each serial number is kept only once, but OnBaseDetected fires on every reply,
            // repeats included.
            if (!BaseList.Contains(hSerial))
            {
                BaseList.Add(hSerial);
            }

            OnBaseDetected?.Invoke();
        }
    }
}
