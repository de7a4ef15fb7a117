using System;
using System.Collections.Generic;
using UnityEngine;

namespace ValdeNor.Database
{
    /// <summary>
    /// シナリオデータのアセット. The tutorial loads it by bundle name ahead of its scenes.
    /// One Param row a line of the script: the command code of ValdeNor.Scenario.CommandId, its
    /// arguments in order, and what to do after it.
    /// </summary>
    public class ScenarioData : ScriptableObject
    {
        [Serializable]
        public class Param
        {
            /// <summary>行のID（チュートリアルのメッセージ参照用、なくてもよい）</summary>
            [SerializeField]
            private string id;
            /// <summary>コマンドコード</summary>
            [SerializeField]
            private int command;
            /// <summary>引数（空文字は既定値）</summary>
            [SerializeField]
            private string[] args;
            /// <summary>実行後の動作（0:次へ進む 1:タップ待ち）</summary>
            [SerializeField]
            private int post;
            /// <summary>実行方法（0:終了を待つ 1:待たずに次へ）</summary>
            [SerializeField]
            private int run;

            #region property

            public string ID { get { return this.id; } set { this.id = value; } }
            public int Command { get { return this.command; } set { this.command = value; } }
            public string[] Args { get { return this.args; } set { this.args = value; } }
            public int Post { get { return this.post; } set { this.post = value; } }
            public int Run { get { return this.run; } set { this.run = value; } }

            #endregion

            /// <summary>index 番目の引数。ないときは空文字</summary>
            public string GetArg(int index)
            {
                return (args != null && index < args.Length && args[index] != null) ? args[index] : string.Empty;
            }
        }

        [SerializeField]
        public List<Param> param = new List<Param>();

        /// <summary>ID の行。ないときは null</summary>
        public Param Find(string id)
        {
            return param.Find(p => p.ID == id);
        }
    }
}
