/*
 * Supplies a fixed list of video modes, read once from VideoModeList.xml in the executing
 * assembly's directory. The shared lock guards both the one-time load and each read. Every caller
 * gets a new read-only wrapper over the cached array.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Garvevik.Types;
using Matrox.Utilities;
using SimpleXmlSerializer = ValtaNix.Core.SimpleXmlSerializer;


namespace ValtaNix.Service
{
    public static class FixedVideoModeList
    {
        private static readonly object syncLock = new object();
        private static bool isLoadDone = false;

        private static VideoParameters[] modes = new VideoParameters[0];

        public static ReadOnlyCollection<VideoParameters> VideoModes
        {
            get
            {
                lock (syncLock)
                {
                    EnsureListIsLoaded();
                    return new ReadOnlyCollection<VideoParameters>(modes);
                }
            }
        }

        private static void EnsureListIsLoaded()
        {
            if (!isLoadDone)
            {
                var codebase = Assembly.GetExecutingAssembly().Location;
                var fullPath = Path.GetDirectoryName(codebase);
                var filePath = Path.Combine(fullPath, "VideoModeList.xml");
                // When the file yields no ModeList, the empty array stays and isLoadDone is still
                // set, so the load is never tried again. If Load throws instead, isLoadDone stays
                // false and the next access retries.
                var loaded = SimpleXmlSerializer.Load(filePath, typeof(ModeList)) as ModeList;
                if (loaded != null)
                {
                    modes = new VideoParameters[loaded.Modes.Length];
                    Array.Copy(loaded.Modes, modes, loaded.Modes.Length);
                }
                isLoadDone = true;
            }
        }

        [Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public class ModeList
        {
            public VideoParameters[] Modes { get; set; }
        }
    }
}
