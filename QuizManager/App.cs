/*
 * Keeps the WPF application to a single running instance. On startup it asks for initial ownership
 * of a named system-wide mutex. If another process already holds it, the new process looks up the
 * existing window by its title, brings it to the front, restores it if minimized, and shuts itself
 * down. On exit, only the instance that created the mutex releases it. Main sets MainWindow.xaml
 * as the startup window before running the application.
 */
using System.Windows;
using System.Threading;
using System.Runtime.InteropServices;
using System;
using System.Windows.Media.Animation;

namespace QuizManager
{
    /// <summary>
    /// App
    /// </summary>
    public class App : Application
    {
        // 全局应用互斥量（适配.NET 4.0）
        private Mutex _appMutex;
        // 标记是否成功创建新实例
        private bool _canCreateNew;

        // 原生Win32 API查找窗口
        [DllImport("user32", EntryPoint = "FindWindow", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string cls, string win);

        // 原生Win32 API激活窗口
        [DllImport("user32", EntryPoint = "SetForegroundWindow")]
        private static extern IntPtr SetForegroundWindow(IntPtr hWnd);

        // 原生API判断窗口是否最小化
        [DllImport("user32", EntryPoint = "IsIconic")]
        private static extern bool IsIconic(IntPtr hWnd);

        // 原生API还原最小化窗口
        [DllImport("user32", EntryPoint = "OpenIcon")]
        private static extern bool OpenIcon(IntPtr hWnd);

        // 应用启动时触发的方法
        protected override void OnStartup(StartupEventArgs e)
        {
            // 调用父类方法
            base.OnStartup(e);
            // 创建全局唯一实例互斥量
            _appMutex = new Mutex(true, "GalnoVia", out _canCreateNew);
            // 检查是否已存在实例
            if (!_canCreateNew)
            {
                // 激活已打开的实例
                ActivateOtherWindow();
                // 关闭当前新启动的程序
                Shutdown();
            }
        }

        // 应用退出时释放互斥量
        protected override void OnExit(ExitEventArgs e)
        {
            // 如果成功创建了互斥量，退出时释放（避免互斥量永久锁定）
            if (_appMutex != null && _canCreateNew)
            {
                // Only the owning instance may release the mutex. A second instance got false for
                // created-new and never owned it, so calling ReleaseMutex there would throw.
                _appMutex.ReleaseMutex();
            }
            // 调用父类方法
            base.OnExit(e);
        }

        // 激活已打开的窗口（使用原生API）
        private static void ActivateOtherWindow()
        {
            // 用原生API通过标题查找窗口
            IntPtr windowPtr = FindWindow(null, "反馈器助手");
            // 窗口句柄有效
            if (windowPtr != IntPtr.Zero)
            {
                // 激活窗口
                SetForegroundWindow(windowPtr);
                // 如果窗口最小化，还原
                if (IsIconic(windowPtr))
                {
                    // The window is restored only when IsIconic reports it minimized, so an
                    // already visible window is just brought forward.
                    OpenIcon(windowPtr);
                }
            }
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
        }
        
        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [global::System.STAThreadAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main() {
            // Constructing the App does not start anything yet; the mutex check happens later,
            // inside OnStartup.
            QuizManager.App app = new QuizManager.App();
            // This must come before Run so StartupUri is already set when startup opens the main
            // window.
            app.InitializeComponent();
            // Run starts the message loop, which raises OnStartup. It blocks until shutdown, after
            // OnExit has run.
            app.Run();
        }
    }
}
