/*
 * Builds the list of media components at load time: for each media name that SettingManager
 * returns, it reads a DLL path and a class name, loads that assembly and instantiates the class.
 * Each instance is cast to IMainFrame, initialized with its media name and wrapped in a
 * MediaMainWrapper. Load must run before MediaMainInfoList holds anything.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Sony.MemoryCardManagementUtility.Common;

namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// Consoleツリーコンポーネントファンクションのコレクションクラスです
    /// </summary>
    public class MediaMainManager
    {
        /// <summary>
        /// MediaMainアセンブリ情報格納インデックス：MediaMainアセンブリ格納dll
        /// </summary>
        private const int INDEX_MEDIAMAIN_DLL = 0;
        /// <summary>
        /// MediaMainアセンブリ情報格納インデックス：MediaMainクラスタイプ
        /// </summary>
        private const int INDEX_MEDIAMAIN_CLASS = 1;

        /// <summary>
        /// MediaMain部品情報ラッパーリスト
        /// </summary>
        private List<MediaMainWrapper> mediaMainList;

        /// <summary>
        /// マネージャ内の保持しているメディアメイン情報リスト 取得専用プロパティ
        /// </summary>
        public List<MediaMainWrapper> MediaMainInfoList
        {
            get
            {
                // Before Load runs, each read returns a new empty list, so items added to it are
                // not kept.
                if (this.mediaMainList != null)
                    return this.mediaMainList;

                return new List<MediaMainWrapper>();
            }
            private set
            {
            }
        }

        /// <summary>
        /// メディア部品情報を読み込む
        /// </summary>
        public void Load()
        {
            //メディア部品情報を別アセンブリファイルのインスタンスから取得
            this.mediaMainList = this.GetMediaMainInfomationList();
        }

        /// <summary>
        /// メディア部品情報を別アセンブリから取得する
        /// </summary>
        /// <returns></returns>
        private List<MediaMainWrapper> GetMediaMainInfomationList()
        {
            List<MediaMainWrapper> mediaMainResultList = new List<MediaMainWrapper>();

            //SettingManagerで登録しているメディア名列
            string[] mediaNames = SettingManager.GetMediaNameArray();
            //SettingManagerで登録しているメディア名と対となる、
            //外部MediaMainのアセンブリ情報（dllと、そこに作られたクラス型）が格納されているリスト
            foreach (string mediaName in mediaNames)
            {
                //外部MediaMainのdllとMediaMainクラスを含む、[0]:dll [1]:class型
                string[] mediaMainInfos = SettingManager.GetMainInfoArray(mediaName);
                // GetMainInfoArray must return at least two entries per name, the DLL path first
                // and the class name second; a shorter array throws IndexOutOfRangeException.
                string dllFilePath = mediaMainInfos[INDEX_MEDIAMAIN_DLL];
                string mediaMainClassType = mediaMainInfos[INDEX_MEDIAMAIN_CLASS];

                //引数で指定されたクラス文字列型から、外部MediaMainアセンブリクラスのインスタンスを作成する
                IMainFrame mediaMain = (IMainFrame)(dynamic)this.GetControl(dllFilePath, mediaMainClassType);

                // Initialize runs before wrapping because the wrapper copies the component's Name
                // once in its constructor, so the wrapper keeps any Name that Initialize sets.
                mediaMain.Initialize(mediaName);

                //MediaMainWrapper型へ変換して、Mainへ返す
                mediaMainResultList.Add(new MediaMainWrapper(mediaMain));
            }
            // An exception while loading, casting or initializing any component propagates out of
            // Load, so mediaMainList keeps its previous value.
            return mediaMainResultList;
        }

        /// <summary>
        /// 動的ディープリンク
        /// クラス文字列型からインスタンスを作成し、返す
        /// </summary>
        /// <param name="loadDllFileName">部品アセンブリファイル</param>
        /// <param name="loadClassType">部品クラス文字列</param>
        /// <returns>※Objectで返すので、Main側で対応する部品型に変換して使用する</returns>
        private object GetControl(string loadDllFileName, string loadClassType)
        {
            AssemblyName asmName = new AssemblyName();
            // The assembly is located by file path through CodeBase rather than by a display name.
            asmName.CodeBase = loadDllFileName;

            //アセンブリ（.EXEや.DLLのこと）をメモリにロードしてインスタンス化し、そのタイプを渡す
            Assembly asm = Assembly.Load(asmName);
            //string 変数に格納したクラスの情報（Console以下に定義したもの）を指定して、そのアセンブリを動的に作成
            object component = asm.GetType(loadClassType);

            // If the class name isn't found, GetType yields null and CreateInstance throws
            // ArgumentNullException; the class also needs a public parameterless constructor.
            return Activator.CreateInstance(
                //クラスインターフェイス
                (Type)component
                );
        }
    }
}
