#pragma warning disable 1591

namespace ValtaNix.Service.Restart {
    
    
    /// <summary>
    /// App
    /// </summary>
    public partial class App : System.Windows.Application {
        
        /// <summary>
        /// アプリケーション リソースから文字列を取得する関数
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns>文字列</returns>
        public static string LoadString(string key) {
            string message = System.Windows.Application.Current.TryFindResource(key) as string;
            return message;
        }
    }
}

#pragma warning restore 1591
