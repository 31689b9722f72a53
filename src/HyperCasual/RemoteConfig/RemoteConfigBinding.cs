using System.Collections.Generic;

namespace HyperCasual.RemoteConfig
{
    /// <summary>
    /// Remote Configのキーと、値を関連付ける抽象クラス
    /// </summary>
    public abstract class RemoteConfigBinding
    {
        /// <summary>
        /// Used both to read the value and to register its default.
        /// </summary>
        public string Key; //Remote Configのキーの名前

        /// <summary>
        /// Remote Configから値を取ってきて対応する変数に値を入れる
        /// </summary>
        public abstract void UpdateValue();

        /// <summary>
        /// FireBaseにデフォルトのキーと値のペアを登録する
        /// </summary>
        /// <param name="defaults">Dictionary</param>
        public abstract void RegisterSelfWith(Dictionary<string, object> defaults);
    }
}
