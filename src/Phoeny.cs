/*
 * Wraps a native playback library in a Player class whose methods call exported C functions and
 * treat a zero return as success. Initialize must succeed before Play, which throws otherwise.
 * Close stops playback twice with short pauses, then calls the native close, swallows any
 * exception and clears the initialized flag in a finally block.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

public class PhoenyCoreWrapper
{
    public class Player
    {
        /// <summary>
        /// Set only by Initialize and cleared by Close, and only Play checks it.
        /// </summary>
        private bool _isInitialized;

        public bool Initialize()
        {
            try
            {
                // Any non-zero result leaves the player uninitialized and returns false.
                _isInitialized = NativeMethods.fnlibphoenycore() == 0;
                return _isInitialized;
            }
            catch (DllNotFoundException)
            {
                // A missing library is rethrown as a plain Exception carrying a readable message.
                throw new Exception("找不到 libphoenycore.dll 文件");
            }
        }

        public bool Play(string filePath)
        {
            if (!_isInitialized)
            {
                throw new InvalidOperationException("请先调用 Initialize() 方法");
            }

            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentException("文件路径不能为空");
            }

            return NativeMethods.startplay(filePath) == 0;
        }


        public bool Stop()
        {
            return NativeMethods.stopplay() == 0;
        }

        public void VolumeUp()
        {
            NativeMethods.upvolume();
        }

        public void VolumeDown()
        {
            NativeMethods.downvolume();
        }

        public void HideDesktop()
        {
            NativeMethods.hidedesktop();
        }

        public void Close()
        {
            try
            {
                // An exception from this first Stop jumps to the outer catch and skips the native
                // close, but one from the second Stop is ignored and close still runs.
                Stop();
                Thread.Sleep(200);

                try
                {
                    Stop();
                }
                catch
                {
                }

                Thread.Sleep(100);
                NativeMethods.close();

                Thread.Sleep(100);
            }
            catch (Exception)
            {
            }
            finally
            {
                _isInitialized = false;
            }
        }
    }

    internal static class NativeMethods
    {
        /// <summary>
        /// Every import uses Cdecl and Unicode marshalling, so the path passed to startplay arrives
        /// as a UTF-16 string.
        /// </summary>
        private const string DllName = "LIBPHOENYCORE.dll";

        [DllImport(DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fnlibphoenycore();

        [DllImport(DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int startplay([MarshalAs(UnmanagedType.LPWStr)] string strpath);

        [DllImport(DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int stopplay();

        [DllImport(DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void downvolume();

        [DllImport(DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void upvolume();

        [DllImport(DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void hidedesktop();

        [DllImport(DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void close();
    }
}
