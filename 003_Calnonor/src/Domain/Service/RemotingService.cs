using Calnonor.Domain.Models.Configuration;
using System;

namespace Calnonor.Domain.Service
{
    public class RemotingService
    {
        #region Remoting Obj
        
        /// <summary>
        /// Remoting チャンネルポート生成
        /// </summary>
        /// <returns></returns>
        public static string GetChannelPort()
        {
            return string.Format("ipcCalnonor_{0}", Environment.UserName); 
        }

        /// <summary>
        /// Remoting URI取得
        /// </summary>
        /// <returns></returns>
        public static string GetRemotingObjChannelUri()
        {
            // Combines the two names above, so both ends that build their names here get the same
            // URI for the same user.
            return string.Format("ipc://{0}/{1}", GetChannelPort(), GetRemotingObjUniqueURI());
        }

        /// <summary>
        /// Remoting ユニークIDを取得
        /// </summary>
        /// <returns></returns>
        public static string GetRemotingObjUniqueURI()
        {
            return string.Format("pc1stop_{0}", Environment.UserName);
        }

        #endregion

    }
}
