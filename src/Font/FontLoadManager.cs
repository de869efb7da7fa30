/*
 * Keeps a process-wide cache of loaded fonts keyed by descriptor asset name plus the kerning flag,
 * and tracks which objects demand each entry. Objects register demand first; GetFontInfo then
 * loads a pending entry lazily, or CompleteOutstandingLoads loads all pending entries at once.
 * m_loadList is kept partitioned: entries before m_numSatisfiedLoads have been loaded, though
 * their FontInfo may be null if loading failed, and entries after it are still pending. Each load
 * therefore moves its entry to the boundary by swapping. Releasing demand never frees an entry by
 * itself; UnloadUnusedFontInfo drops entries nobody demands, without keeping their order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoDex.Font
{
    public static class FontLoadManager
    {
        /// <summary>
        /// Throws when AddLoadDemand was never called for this name and flag.
        /// </summary>
        public static FontInfo GetFontInfo(string fontDescriptorAssetName, bool ignoreKerning = false)
        {
            int loadIndex = FindLoadIndex(fontDescriptorAssetName, ignoreKerning);
            if (loadIndex == -1)
                throw new InvalidOperationException("No LoadDemand exists for the given criteria.");
            // For a pending entry, load it and then swap it with the first pending entry so the
            // loaded region stays contiguous. For example, with satisfied count 2 and loadIndex 4,
            // the entry at 2 moves to 4, the result goes to 2, and the count becomes 3.
            if (loadIndex >= m_numSatisfiedLoads)
            {
                LoadDemand loadDemand = m_loadList[loadIndex].demand;
                FontInfo fontInfo = Satisfy(loadDemand);
                m_loadList[loadIndex] = m_loadList[m_numSatisfiedLoads];
                loadIndex = m_numSatisfiedLoads;
                m_loadList[m_numSatisfiedLoads] = new LoadResult(loadDemand, fontInfo);
                ++m_numSatisfiedLoads;
            }
            // May be null when the asset was missing or its data was truncated.
            return m_loadList[loadIndex].fontInfo;
        }

        /// <summary>
        /// Creates a pending entry if none matches; the same object demanding the same entry twice
        /// counts once.
        /// </summary>
        public static void AddLoadDemand(object demandingObject, string assetName, bool ignoreKerning)
        {
            int loadIndex = FindLoadIndex(assetName, ignoreKerning);
            LoadDemand loadDemand;
            if (loadIndex >= 0)
            {
                loadDemand = m_loadList[loadIndex].demand;
            }
            else
            {
                loadDemand = new LoadDemand(assetName, ignoreKerning);
                m_loadList.Add(new LoadResult(loadDemand, null));
            }
            // LoadDemand is a class, so this changes the shared instance even though LoadResult is
            // a struct copy.
            loadDemand.AddDemandingObject(demandingObject);
        }

        /// <summary>
        /// An unknown name or flag is ignored; the entry stays in the list until
        /// UnloadUnusedFontInfo removes it.
        /// </summary>
        public static void ReleaseLoadDemand(object demandingObject, string assetName, bool ignoreKerning)
        {
            int loadIndex = FindLoadIndex(assetName, ignoreKerning);
            if (loadIndex < 0)
                return;
            m_loadList[loadIndex].demand.RemoveDemandingObject(demandingObject);
        }

        /// <summary>
        /// Removes the object from every entry, loaded or pending.
        /// </summary>
        public static void ReleaseLoadDemandsByObject(object demandingObject)
        {
            foreach (LoadResult loadResult in m_loadList)
                loadResult.demand.RemoveDemandingObject(demandingObject);
        }

        /// <summary>
        /// Reloads even an already loaded entry, replacing its FontInfo; a pending entry is moved
        /// into the loaded region as in GetFontInfo.
        /// </summary>
        public static void ForceReload(string fontDecriptorAssetName, bool ignoreKerning = false)
        {
            int loadIndex = FindLoadIndex(fontDecriptorAssetName, ignoreKerning);
            if (loadIndex == -1)
                throw new InvalidOperationException("No LoadDemand exists for the given criteria.");
            LoadDemand loadDemand = m_loadList[loadIndex].demand;
            FontInfo fontInfo = Satisfy(loadDemand);
            if (loadIndex >= m_numSatisfiedLoads)
            {
                m_loadList[loadIndex] = m_loadList[m_numSatisfiedLoads];
                loadIndex = m_numSatisfiedLoads;
                ++m_numSatisfiedLoads;
            }
            m_loadList[loadIndex] = new LoadResult(loadDemand, fontInfo);
        }

        /// <summary>
        /// Swap-removal in two passes, one per region. The index is not advanced after a removal,
        /// so the entry moved into that slot is checked too. Example: for [A loaded and unused, B
        /// loaded, C pending] with count 2, B moves to 0, the count drops to 1, C moves to 1 and
        /// the tail is removed, leaving [B, C].
        /// </summary>
        public static void UnloadUnusedFontInfo()
        {
            int index = 0;
            while (index < m_numSatisfiedLoads)
            {
                if (m_loadList[index].demand.GetDemandCount() > 0)
                {
                    ++index;
                }
                else
                {
                    m_loadList[index] = m_loadList[m_numSatisfiedLoads - 1];
                    --m_numSatisfiedLoads;
                    // Fills the vacated boundary slot with the list's last element so pending
                    // entries stay after the boundary; when nothing is pending this copies the
                    // slot onto itself.
                    m_loadList[m_numSatisfiedLoads] = m_loadList[m_loadList.Count - 1];
                    m_loadList.RemoveAt(m_loadList.Count - 1);
                }
            }
            // In the pending region a plain swap with the last element is enough.
            while (index < m_loadList.Count)
            {
                if (m_loadList[index].demand.GetDemandCount() > 0)
                {
                    ++index;
                }
                else
                {
                    m_loadList[index] = m_loadList[m_loadList.Count - 1];
                    m_loadList.RemoveAt(m_loadList.Count - 1);
                }
            }
        }

        public static void CompleteOutstandingLoads()
        {
            // Prunes first so that entries without demanders are not loaded.
            UnloadUnusedFontInfo();
            // Pending entries are already contiguous at the end, so each is loaded in place and
            // the boundary just advances.
            for (int index = m_numSatisfiedLoads; index < m_loadList.Count; ++index)
            {
                LoadDemand loadDemand = m_loadList[index].demand;
                m_loadList[index] = new LoadResult(loadDemand, Satisfy(loadDemand));
                ++m_numSatisfiedLoads;
            }
        }

        /// <summary>
        /// Logs one line per entry: asset name, kerning flag, loaded or pending, whether a load
        /// gave no FontInfo, and how many objects demand it.
        /// </summary>
        public static void DumpLoadInfo()
        {
            for (int index = 0; index < m_loadList.Count; ++index)
            {
                LoadDemand loadDemand = m_loadList[index].demand;
                bool loaded = index < m_numSatisfiedLoads;
                Debug.Log(string.Format("FontLoadManager: '{0}' ignoreKerning={1} {2}{3}, {4} demanding object(s)",
                    loadDemand.assetName, loadDemand.ignoreKerning, loaded ? "loaded" : "pending",
                    loaded && m_loadList[index].fontInfo == null ? " (no FontInfo)" : "",
                    loadDemand.GetDemandCount()));
            }
        }

        /// <summary>
        /// Linear search; returns -1 when no entry matches both the name and the flag.
        /// </summary>
        private static int FindLoadIndex(string assetName, bool ignoreKerning)
        {
            return m_loadList.FindIndex(x => x.demand.ignoreKerning == ignoreKerning && x.demand.assetName == assetName);
        }

        private static FontInfo Satisfy(LoadDemand demand)
        {
            return FontLoader.LoadBinary(demand.assetName, demand.ignoreKerning);
        }

        private static List<LoadResult> m_loadList = new List<LoadResult>();
        private static int m_numSatisfiedLoads = 0;

        /// <summary>
        /// A font request plus the set of objects keeping it alive.
        /// </summary>
        private class LoadDemand
        {
            public LoadDemand(string assetName, bool ignoreKerning)
            {
                this.assetName = assetName;
                this.ignoreKerning = ignoreKerning;
                m_demanders = new List<object>();
            }

            public string assetName { get; private set; }

            public bool ignoreKerning { get; private set; }

            public void AddDemandingObject(object o)
            {
                // Duplicates are detected by equality through List.Contains.
                if (m_demanders.Contains(o))
                    return;
                m_demanders.Add(o);
            }

            /// <summary>
            /// Swap-with-last removal, so the order of demanders is not kept; an object that is not
            /// present is ignored.
            /// </summary>
            public void RemoveDemandingObject(object o)
            {
                int index = m_demanders.IndexOf(o);
                if (index < 0)
                    return;
                m_demanders[index] = m_demanders[m_demanders.Count - 1];
                m_demanders.RemoveAt(m_demanders.Count - 1);
            }

            public int GetDemandCount()
            {
                return m_demanders.Count;
            }

            private List<object> m_demanders;
        }

        /// <summary>
        /// Immutable pair whose fontInfo is null while the entry is pending.
        /// </summary>
        private struct LoadResult
        {
            private LoadDemand m_demand;
            private FontInfo m_fontInfo;

            public LoadDemand demand
            {
                get
                {
                    return m_demand;
                }
            }

            public FontInfo fontInfo
            {
                get
                {
                    return m_fontInfo;
                }
            }

            public LoadResult(LoadDemand demand, FontInfo fontInfo)
            {
                m_demand = demand;
                m_fontInfo = fontInfo;
            }
        }
    }
}
