/*
 * Remembers which first-transit pages the player has seen, keyed by scene name and id and tagged
 * with a version, and persists them through the JsonSaveData base. The list is loaded lazily on
 * first access. Update writes one entry per scene and id and saves at once. Release drops the
 * in-memory list, so the next access loads again.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace ValdeNor.SaveData
{
    public class FirstTransitSaveData : VELBEVEX.JsonSaveData<FirstTransitSaveData>
    {
        [SerializeField]
        private List<ReadData> readDataList;
        /// <summary>
        /// Each read assigns back into the field. The first access therefore caches the loaded
        /// list, or a new empty list when neither the field nor the loaded data has one.
        /// </summary>
        private List<ReadData> ReadDataList => readDataList
            = readDataList
            ?? Load().readDataList
            ?? new List<ReadData>();

        /// <summary>既に読んだか否か</summary>
        public bool IsAlreadyRead(string sceneName, int id, int version)
        {
            // The version must also match, so raising a page's version makes it unread again.
            // Example: a stored entry (scene, 3, version 1) fails a check for version 2.
            var readData = ReadDataList.FirstOrDefault(d => d != null && d.SceneName == sceneName && d.ID == id && d.Version == version);
            return readData != null;
        }

        /// <summary>データを更新して読んだとする</summary>
        public void Update(string sceneName, int id, int version)
        {
            // Version is ignored when matching, so a newer version overwrites the existing entry
            // instead of adding a second one for the same scene and id.
            var readData = ReadDataList.FirstOrDefault(d => d != null && d.SceneName == sceneName && d.ID == id);
            if(readData == null)
            {
                readData = new ReadData();
                ReadDataList.Add(readData);
            }
            readData.Set(sceneName, id, version);
            Save();
        }

        public void Release()
        {
            // When the list was never loaded, nothing happens.
            if(readDataList != null)
            {
                for(int i = 0; i < readDataList.Count; i++)
                {
                    readDataList[i] = null;
                }

                readDataList.Clear();
                // クラス変数readDataListをクリア
                readDataList = null;
            }
        }

        [System.Serializable]
        public class ReadData
        {
            [SerializeField]
            private string sceneName;
            [SerializeField]
            private int id;
            [SerializeField]
            private int pageID;
            [SerializeField]
            private int version;

            public string SceneName { get { return sceneName; } }
            public int ID { get { return id; } }
            public int PageID { get { return pageID; } }
            public int Version { get { return version; } }

            /// <summary>
            /// Leaves pageID untouched, so entries created through Update keep its default.
            /// </summary>
            public void Set(string sceneName, int id, int version)
            {
                this.sceneName = sceneName;
                this.id = id;
                this.version = version;
            }
        }
    }
}
