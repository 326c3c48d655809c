/*
 * Process-wide singleton that passes Find Me sound settings and playback through to the platform
 * IFindMeManager obtained from DependencyService. The music list methods read the list, change it
 * and assign it back through the private setter, so the platform side receives every change.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using SyraZo.Native;

namespace SyraZo
{
    public class FindMeManager
    {
        private readonly IFindMeManager mFindMeManager;

        public FindMeInfo FindMeInfo
        {
            get
            {
                return mFindMeManager.FindMeInfo;
            }
            set
            {
                mFindMeManager.FindMeInfo = value;
            }
        }

        public List<FindMeInfo> PresetFindMeInfoList
        {
            get
            {
                return mFindMeManager.PresetFindMeInfoList;
            }
        }

        public List<FindMeInfo> MusicFindMeInfoList
        {
            get
            {
                return mFindMeManager.MusicFindMeInfoList;
            }
            private set
            {
                mFindMeManager.MusicFindMeInfoList = value;
            }
        }

        public double FindMeVolume
        {
            get
            {
                return mFindMeManager.FindMeVolume;
            }
            set
            {
                mFindMeManager.FindMeVolume = value;
            }
        }

        /// <summary>
        /// Created once per process; the private constructor resolves the platform implementation
        /// at that moment.
        /// </summary>
        public static FindMeManager Instance { get; } = new FindMeManager();

        private FindMeManager()
        {
            mFindMeManager = DependencyService.Get<IFindMeManager>();
        }
        
        /// <summary>
        /// Does nothing when the URL is already in the list (compared with string Equals) or when
        /// the platform returns null info for it.
        /// </summary>
        public void AddMusicFindMeInfo(string url)
        {
            List<FindMeInfo> findMeInfoList = MusicFindMeInfoList;

            foreach (FindMeInfo findMeInfo in findMeInfoList)
            {
                if (findMeInfo.URL.Equals(url)) return;
            }

            FindMeInfo newFindMeInfo = mFindMeManager.GetFindMeInfo(url);

            if (newFindMeInfo != null)
            {
                findMeInfoList.Add(newFindMeInfo);
                // Assigned back even though the list was changed in place, so the platform setter
                // runs and takes the update.
                MusicFindMeInfoList = findMeInfoList;
            }
        }

        public void RemoveMusicFindMeInfo(string url)
        {
            List<FindMeInfo> findMeInfoList = MusicFindMeInfoList;

            bool isSuccess = false;

            foreach (FindMeInfo findMeInfo in findMeInfoList)
            {
                if (findMeInfo.URL.Equals(url))
                {
                    // The break is required, because continuing to enumerate a List after Remove
                    // throws InvalidOperationException; only the first matching entry is removed.
                    findMeInfoList.Remove(findMeInfo);
                    isSuccess = true;
                    break;
                }
            }

            // The list is written back only when an entry was actually removed.
            if (isSuccess)
            {
                MusicFindMeInfoList = findMeInfoList;
            }
        }

        public void Play(string url)
        {
            mFindMeManager.Play(url);
        }

        public void Stop()
        {
            mFindMeManager.Stop();
        }
    }
}
