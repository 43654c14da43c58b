/*
 * One callback carries both permission flags, the notice data and the update action type together.
 */
using System.Collections.Generic;

namespace MLLoginForPC
{
    /// <summary>
    /// 公告檢查完成後決定進入遊戲、更新或只顯示公告
    /// </summary>
    public interface JFEnterGameInterface
    {
        void enterGame(bool canEnterGame, bool canShowNoti, Dictionary<string, object> notiDic, string updateActionType);
    }
}
