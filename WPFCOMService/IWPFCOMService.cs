using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace WPFCOMService
{
    // This Interface is exposed as OLE accessible.
    [ComVisible(true), Guid("06AD88DA-7BC3-4D3B-98E4-B383C7C55E38")]
   public interface IWPFCOMService
    {
        // Whenever invoking this interface, the first call should be to EmbedWPFWindow(), as it creates the control used by every other method in this interface.
        void EmbedWPFWindow(IntPtr pointer,int width,int height);
        /// <summary>
        /// Width and height are applied to the control on its own dispatcher, so this may be called
        /// from another thread.
        /// </summary>
        void WindowResized(int width, int height);
        /// <summary>
        /// Like every member after EmbedWPFWindow, this acts on the control created there.
        /// </summary>
        void OpenFile(string fileName);
        void Save(string fileName);
        void SaveFile();
        void Formatter();
        void AddAssembly(string fileName);
        void Undo();
        void Redo();
        void Cut();
        void Copy();
        void Paste();
        void SelectAll();
        void ShowAsFind();
        void ShowAsReplace();
        void FindNext();
        void SetCursor(int line, int col);
        void AddComment();
        void RemoveComment();
        
        /// <summary>
        /// Reports the control's own modified flag and reads it on the caller's thread.
        /// </summary>
        bool IsModified();
    }
}
