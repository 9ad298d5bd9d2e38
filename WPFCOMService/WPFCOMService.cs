/*
 * Hosts a WPF EmbeddedUserControl inside a native window handed in over COM, and forwards editor
 * commands from the COM client to that control. EmbedWPFWindow must run first: it builds the
 * control, parents it under the given handle through an HwndSource child window, and records the
 * calling thread's dispatcher. WindowResized routes size changes through that dispatcher, while
 * the other methods call the control directly on the caller's thread.
 */
using System;
using System.Runtime.InteropServices;
using WPFEmbeddedUserControl;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows;

namespace WPFCOMService
{
    // ClassInterfaceType.None tells .Net don't Create a dispinterface, and don't expose public methods over IDispatch.
    // ComVisible(true) tells .Net to expose this class to COM.
    [ClassInterface(ClassInterfaceType.None), Guid("264A4D5A-C680-486A-B1DD-C265EFA1C201"), ComVisible(true)]
    public sealed class WPFCOMService : IWPFCOMService
    {
        /// <summary>
        /// Assigned only in EmbedWPFWindow and held per instance; every forwarding method
        /// dereferences it, so calling one before embedding throws NullReferenceException.
        /// </summary>
        private EmbeddedUserControl UserControl;
        /// <summary>
        /// Static, so shared by all instances; each EmbedWPFWindow call overwrites it.
        /// </summary>
        private static IntPtr UserControlPointer;
        /// <summary>
        /// Static like the handle; it is non-null once any instance has run EmbedWPFWindow.
        /// </summary>
        private static Dispatcher UserInterfaceThread;

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern void ShowWindow(IntPtr hWnd,int nCmdShow);

        /// <summary>
        /// The control's size is set before it becomes the HwndSource root, so the hosting window
        /// starts at width by height.
        /// </summary>
        public void EmbedWPFWindow(IntPtr pointer,int width,int height)
        {
            UserControlPointer = pointer;

            UserControl = new EmbeddedUserControl();
            // Esthetics.
            UserControl.Width = width;
            UserControl.Height = height;

            UserControl.InitializeComponent();

            HwndSourceParameters parameters = new HwndSourceParameters();
            // WS_CHILD | WS_CLIPSIBLINGS | WS_CLIPCHILDREN
            parameters.WindowStyle = 0x40000000 | 0x04000000 | 0x02000000;
            parameters.ParentWindow = UserControlPointer;
            HwndSource userSource = new HwndSource(parameters);

            // Sizing to content makes the native window follow the control's Width and Height,
            // which is how WindowResized resizes it.
            userSource.SizeToContent = SizeToContent.WidthAndHeight;
            userSource.RootVisual = UserControl;


            // Explorer or .net container is not handling the visible status of the control.
            // Therefore we are invoking show here, explicitly.
            ShowWindow(userSource.Handle, 5); //Show Window

            // Aquire UserInterface Thread
            UserInterfaceThread = Dispatcher.CurrentDispatcher;
        }

        public void WindowResized(int width,int height)
        {
            // Resize calls made before embedding are ignored; Invoke blocks until the new size is
            // applied on the dispatcher thread.
            if (UserInterfaceThread != null)
                UserInterfaceThread.Invoke(new Action(() =>
                {
                    UserControl.Width = width;
                    UserControl.Height = height;
                }));
        }

        public void OpenFile(string fileName)
        {
            UserControl.OpenFile(fileName); 
        }

        public void SaveFile()
        {
            UserControl.SaveFile();
        }

        public void Save(string fileName)
        {
            UserControl.Save(fileName);
        }

        public void Formatter()
        {
            UserControl.Formatter();
        }

        public void AddAssembly(string fileName)
        {
            UserControl.AddAssembly(fileName); 
        }

        public void Redo()
        {
            UserControl.Redo();
        }

        public void Undo()
        {
            UserControl.Undo();
        }

        public void Cut()
        {
            UserControl.Cut();
        }

        public void Copy()
        {
            UserControl.Copy();
        }

        public void Paste()
        {
            UserControl.Paste();
        }

        public void SelectAll()
        {
            UserControl.SelectAll();
        }

        public void ShowAsReplace()
        {
            UserControl.ShowAsReplace();
        }

        public void ShowAsFind()
        {
            UserControl.ShowAsFind();
        }

        public void FindNext()
        {
            UserControl.FindNext();
        }

        public void SetCursor(int line, int col)
        {
            UserControl.SetCursor(line, col);
        }

        public void AddComment()
        {
            UserControl.AddComment();
        }

        public void RemoveComment()
        {
            UserControl.RemoveComment();
        }

        public bool IsModified()
        {
            // Reads the control's IsModified property on the caller's thread and returns it
            // unchanged.
            return UserControl.IsModified;
        }
    }
}
